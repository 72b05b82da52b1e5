// Stand-in for the XNA Framework 3.1, written from the project's calls: the gamepad. Player one's
// pad plays the script that XNA_GAMEPAD names; drivers may set any pad's state directly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    /// <summary>
    /// The bit values differ from XNA's Buttons, and XNA's trigger and thumbstick-direction members
    /// are missing, so a raw value does not carry over between the two.
    /// </summary>
    [Flags]
    public enum Buttons
    {
        None = 0,
        A = 1 << 0,
        B = 1 << 1,
        X = 1 << 2,
        Y = 1 << 3,
        Back = 1 << 4,
        Start = 1 << 5,
        BigButton = 1 << 6,
        LeftShoulder = 1 << 7,
        RightShoulder = 1 << 8,
        LeftStick = 1 << 9,
        RightStick = 1 << 10,
        DPadUp = 1 << 11,
        DPadDown = 1 << 12,
        DPadLeft = 1 << 13,
        DPadRight = 1 << 14
    }

    public struct GamePadButtons
    {
        private Buttons pressed;

        internal GamePadButtons(Buttons pressed)
        {
            this.pressed = pressed;
        }

        public ButtonState A { get { return State(pressed, Buttons.A); } }
        public ButtonState B { get { return State(pressed, Buttons.B); } }
        public ButtonState X { get { return State(pressed, Buttons.X); } }
        public ButtonState Y { get { return State(pressed, Buttons.Y); } }
        public ButtonState Back { get { return State(pressed, Buttons.Back); } }
        public ButtonState Start { get { return State(pressed, Buttons.Start); } }
        public ButtonState BigButton { get { return State(pressed, Buttons.BigButton); } }
        public ButtonState LeftShoulder { get { return State(pressed, Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return State(pressed, Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return State(pressed, Buttons.LeftStick); } }
        public ButtonState RightStick { get { return State(pressed, Buttons.RightStick); } }

        internal static ButtonState State(Buttons pressed, Buttons button)
        {
            return (pressed & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadDPad
    {
        private Buttons pressed;

        internal GamePadDPad(Buttons pressed)
        {
            this.pressed = pressed;
        }

        public ButtonState Up { get { return GamePadButtons.State(pressed, Buttons.DPadUp); } }
        public ButtonState Down { get { return GamePadButtons.State(pressed, Buttons.DPadDown); } }
        public ButtonState Left { get { return GamePadButtons.State(pressed, Buttons.DPadLeft); } }
        public ButtonState Right { get { return GamePadButtons.State(pressed, Buttons.DPadRight); } }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; internal set; }
        public Vector2 Right { get; internal set; }
    }

    public struct GamePadTriggers
    {
        public float Left { get; internal set; }
        public float Right { get; internal set; }
    }

    /// <summary>
    /// The default state is a disconnected pad with nothing pressed; a constructed one is
    /// connected.
    /// </summary>
    public struct GamePadState
    {
        private Buttons pressed;
        private GamePadThumbSticks thumbSticks;
        private GamePadTriggers triggers;
        private bool isConnected;

        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            pressed = Input.Buttons.None;
            foreach (Buttons button in buttons)
                pressed |= button;
            thumbSticks = new GamePadThumbSticks { Left = leftThumbStick, Right = rightThumbStick };
            triggers = new GamePadTriggers { Left = leftTrigger, Right = rightTrigger };
            isConnected = true;
        }

        public GamePadButtons Buttons { get { return new GamePadButtons(pressed); } }
        public GamePadDPad DPad { get { return new GamePadDPad(pressed); } }
        public GamePadThumbSticks ThumbSticks { get { return thumbSticks; } }
        public GamePadTriggers Triggers { get { return triggers; } }
        public bool IsConnected { get { return isConnected; } }
    }

    public static class GamePad
    {
        private static GamePadState?[] setStates = new GamePadState?[4];
        private static List<KeyValuePair<int, GamePadState>> script = ReadScript(Environment.GetEnvironmentVariable("XNA_GAMEPAD"));

        /// <summary>
        /// A set state wins; otherwise player one follows the script by frame number, and stays
        /// connected with nothing pressed after its last step.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // A set or scripted state comes back exactly as given; XNA's GetState applies a dead
            // zone to the thumbsticks.
            GamePadState? set = setStates[(int)playerIndex];
            if (set.HasValue)
                return set.Value;
            if (playerIndex != PlayerIndex.One || script == null)
                return new GamePadState();
            // Frame 0 counts as frame 1, and each step's frame count is subtracted in turn: with
            // steps 30 A and 10, frames 1 to 30 press A, 31 to 40 press nothing, and from 41 on
            // the pad gives the end state, also with nothing pressed.
            int frame = Math.Max(XnaTrace.Frame, 1);
            foreach (KeyValuePair<int, GamePadState> step in script)
            {
                if (frame <= step.Key)
                    return step.Value;
                frame -= step.Key;
            }
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0);
        }

        /// <summary>
        /// Sets the state that the pad reports from now on; null gives it back to its script.
        /// </summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState? state)
        {
            // SetState has no counterpart in XNA.
            setStates[(int)playerIndex] = state;
        }

        /// <summary>
        /// One step a line: "&lt;frames&gt; &lt;control&gt;...", where a control is a button name,
        /// ThumbLeft=x,y, ThumbRight=x,y, TriggerLeft=v or TriggerRight=v. Blank lines and lines
        /// starting with # are skipped.
        /// </summary>
        private static List<KeyValuePair<int, GamePadState>> ReadScript(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            List<KeyValuePair<int, GamePadState>> steps = new List<KeyValuePair<int, GamePadState>>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                    continue;
                Vector2[] thumbs = new Vector2[2];
                float[] triggers = new float[2];
                List<Buttons> buttons = new List<Buttons>();
                foreach (string control in words[1..])
                {
                    string[] setting = control.Split('=');
                    float[] values = setting.Length > 1 ? Array.ConvertAll(setting[1].Split(','), v => float.Parse(v, CultureInfo.InvariantCulture)) : null;
                    int side = setting[0].EndsWith("Right") ? 1 : 0;
                    if (setting[0].StartsWith("Thumb"))
                        thumbs[side] = new Vector2(values[0], values[1]);
                    else if (setting[0].StartsWith("Trigger"))
                        triggers[side] = values[0];
                    else
                        buttons.Add(Enum.Parse<Buttons>(setting[0]));
                }
                steps.Add(new KeyValuePair<int, GamePadState>(int.Parse(words[0]),
                    new GamePadState(thumbs[0], thumbs[1], triggers[0], triggers[1], buttons.ToArray())));
            }
            return steps;
        }
    }
}
