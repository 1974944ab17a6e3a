/*
 * Declares a marker attribute with two flag fields and no behaviour, allowed once per assembly,
 * type, member, constructor or event.
 */
using System;

namespace SolmeTix.Extended.Core
{
	[AttributeUsage (
		AttributeTargets.Assembly |
		AttributeTargets.Class |
        AttributeTargets.Field |
        AttributeTargets.Property |
        AttributeTargets.Enum |
        AttributeTargets.Method |
		AttributeTargets.Struct |
		AttributeTargets.Constructor |
		AttributeTargets.Event,
		
		AllowMultiple = false
	)]
	public sealed class PreserveAttribute : Attribute
	{
		/// <summary>
		/// Both flags default to false and are set by name in usage, e.g. [Preserve (AllMembers =
		/// true)].
		/// </summary>
		public bool AllMembers;
		public bool Conditional;

		public PreserveAttribute ()
		{
		}
	}
}
