using System;

namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// How a shown page joins the navigation stack.
    /// </summary>
    [Flags]
    public enum NavParams
    {
        /// <summary>
        /// The shown page replaces the top page.
        /// </summary>
        None = 0,

        /// <summary>
        /// The shown page goes on top, so going back returns to the page below.
        /// </summary>
        AddToBackStack = 1,
    }
}
