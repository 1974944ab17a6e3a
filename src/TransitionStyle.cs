using System;

namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// How a page change is animated. Serializable, because Scenario stores it for its steps.
    /// </summary>
    [Serializable]
    public class TransitionStyle
    {
    }
}
