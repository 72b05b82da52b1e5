namespace ValleRa.Framework
{
    /// <summary>
    /// Describes the screen states
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// The screen is turning on ie. transitioning
        /// </summary>
        TransitionOn,

        /// <summary>
        /// The screen is active
        /// </summary>
        Active,

        /// <summary>
        /// The screen is turning off
        /// </summary>
        TransitionOff,

        /// <summary>
        /// The screen is hidden
        /// </summary>
        Hidden,
    }
}
