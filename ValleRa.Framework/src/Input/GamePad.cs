using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ValleRa.Framework.Input
{
    /// <summary>
    /// GamePad buttons
    /// </summary>
    public enum GamePadButtons
    {
        /// <summary>
        /// Members take their default values from 0 in the order listed, so adding or reordering
        /// them changes the numbers of any stored or cast values.
        /// </summary>
        A,
        B,
        Back,
        BigButton,
        LeftShoulder,
        LeftStick,
        RightShoulder,
        RightStick,
        Start,
        X,
        Y
    }

    /// <summary>
    /// GamePad dpads
    /// </summary>
    public enum GamePadDPads
    {
        /// <summary>
        /// The order here is alphabetical, not clockwise, so a direction cannot be worked out from
        /// the number.
        /// </summary>
        Down,
        Left,
        Right,
        Up
    }

    /// <summary>
    /// GamePad thumb sticks
    /// </summary>
    public enum GamePadThumbSticks
    {
        Left,
        Right
    }

    /// <summary>
    /// GamePad triggers
    /// </summary>
    public enum GamePadTriggers
    {
        Left,
        Right
    }
}
