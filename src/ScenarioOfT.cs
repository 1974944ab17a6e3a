/*
 * A Scenario whose start action takes the page as T: Start casts the page it gets and hands it,
 * with this scenario, to the stored action.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// Scenario with generic PageVM type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    internal class Scenario<T> : Scenario where T : ExtendedPageVM
    {
        private Action<T, Scenario> _genericStart;

        internal Scenario(Dictionary<string, object> data, Action<T, Scenario> start = null) : base(data, null)
        {
            _genericStart = start;
        }

        internal Scenario(T pageVM, Scenario parent, Action<T, Scenario> start)
            : base(pageVM, parent, null)
        {
            _genericStart = start;
        }

        internal override void Start(ExtendedPageVM pageVM)
        {
            // A page that is not a T makes the cast throw; with no start action nothing runs.
            _genericStart?.Invoke((T)pageVM, this);
        }
    }
}
