using System;

namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// Navigation manager types.
    /// </summary>
    [Serializable]
    public enum NavigationManagerType
    {
        /// <summary>
        /// Default PageVM instance navigation manager type for scenario result handling.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Global navigation manager type for scenario result handling in global.
        /// </summary>
        Global = 1,
    }
}
