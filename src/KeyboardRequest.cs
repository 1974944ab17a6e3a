namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// Keyboard focus request ways
    /// </summary>
    public enum KeyboardRequest
    {
        /// <summary>
        /// Default request method
        /// </summary>
        FrameDefault,

        /// <summary>
        /// Change focus to next view
        /// </summary>
        NextFocus,

        /// <summary>
        /// Close all views (exit from frame)
        /// </summary>
        ActionFinish
    }
}
