/*
 * Keeps two snapshots of the four gamepads, the one read by the latest Update and the one before
 * it, and answers every query from them. The static constructor fills the current snapshot, and
 * each Update moves current into previous before reading all four pads again. Level queries such
 * as IsButtonDown, IsConnected, GetThumbstick and IsTriggerDown read only the current snapshot,
 * while edge queries such as IsButtonPressed, WasConnected and the Change methods compare the two.
 * Update must therefore run once per frame before the queries, because a second call in the same
 * frame can make previous match current and hide an edge the first call found.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ValleRa.Framework.Input {
    public static class GamePadManager {
        /// <summary>
        /// Snapshot from the Update before the latest, one slot per player, indexed by the
        /// PlayerIndex value (One is 0, Four is 3). Until the first Update it holds default
        /// structs, so edge queries made before then compare against those.
        /// </summary>
        private static GamePadState[] previousStates;
        /// <summary>
        /// Snapshot from the latest Update, or from the static constructor before any Update; the
        /// slot layout matches previousStates.
        /// </summary>
        private static GamePadState[] currentStates;
        /// <summary>
        /// Not set anywhere in this class, so it starts at 0; with 0, every trigger reading, a
        /// trigger at rest included, counts as down.
        /// </summary>
        private static float triggerThreshold;
        
        /// <summary>
        /// The threshold of a gamepad left or right trigger, where any reading
        /// equal to or above this threshold, the trigger is considered pressed.
        /// </summary>
        public static float TriggerThreshold {
            get { return triggerThreshold; }
            set { triggerThreshold = value; }
        }

        /// <summary>
        /// Runs before the first use of the class and reads all four pads, so current queries work
        /// before any Update and the first Update has a real reading to move into previous.
        /// </summary>
        static GamePadManager() {
            previousStates = new GamePadState[4];
            currentStates = new GamePadState[4];
            currentStates[0] = GamePad.GetState(PlayerIndex.One);
            currentStates[1] = GamePad.GetState(PlayerIndex.Two);
            currentStates[2] = GamePad.GetState(PlayerIndex.Three);
            currentStates[3] = GamePad.GetState(PlayerIndex.Four);
        }


        public static void Update() {
            // Must come before the reads, since the current values become previous and are then
            // overwritten. GamePadState is a struct, so CopyTo copies the values and later writes
            // to currentStates leave previousStates unchanged.
            currentStates.CopyTo(previousStates, 0);
            currentStates[0] = GamePad.GetState(PlayerIndex.One);
            currentStates[1] = GamePad.GetState(PlayerIndex.Two);
            currentStates[2] = GamePad.GetState(PlayerIndex.Three);
            currentStates[3] = GamePad.GetState(PlayerIndex.Four);
        }


        /// <summary>
        /// Maps the button value onto the matching field of the current Buttons state; a value not
        /// listed in the switch returns false.
        /// </summary>
        public static bool IsButtonDown(PlayerIndex playerIndex, GamePadButtons gamePadButton) {
            // The cast relies on PlayerIndex values 0 to 3 to pick the slot; any other value falls
            // outside the four-element arrays and the indexer throws.
            int idx = (int)playerIndex;
            switch (gamePadButton) {
                case GamePadButtons.A:
                    return (currentStates[idx].Buttons.A == ButtonState.Pressed);
                case GamePadButtons.B:
                    return (currentStates[idx].Buttons.B == ButtonState.Pressed);
                case GamePadButtons.Back:
                    return (currentStates[idx].Buttons.Back == ButtonState.Pressed);
                case GamePadButtons.BigButton:
                    return (currentStates[idx].Buttons.BigButton == ButtonState.Pressed);
                case GamePadButtons.LeftShoulder:
                    return (currentStates[idx].Buttons.LeftShoulder == ButtonState.Pressed);
                case GamePadButtons.LeftStick:
                    return (currentStates[idx].Buttons.LeftStick == ButtonState.Pressed);
                case GamePadButtons.RightShoulder:
                    return (currentStates[idx].Buttons.RightShoulder == ButtonState.Pressed);
                case GamePadButtons.RightStick:
                    return (currentStates[idx].Buttons.RightStick == ButtonState.Pressed);
                case GamePadButtons.Start:
                    return (currentStates[idx].Buttons.Start == ButtonState.Pressed);
                case GamePadButtons.X:
                    return (currentStates[idx].Buttons.X == ButtonState.Pressed);
                case GamePadButtons.Y:
                    return (currentStates[idx].Buttons.Y == ButtonState.Pressed);
            }
            return false;
        }

        /// <summary>
        /// Plain negation of IsButtonDown, so a value that IsButtonDown does not handle reads as
        /// up.
        /// </summary>
        public static bool IsButtonUp(PlayerIndex playerIndex, GamePadButtons gamePadButtons) {
            return (!IsButtonDown(playerIndex, gamePadButtons));
        }

        /// <summary>
        /// True only when the button was released in the earlier snapshot and pressed in the
        /// latest, that is, on the one Update where the press began. Example: a button held over
        /// three Updates gives true, false, false.
        /// </summary>
        public static bool IsButtonPressed(PlayerIndex playerIndex, GamePadButtons gamePadButtons) {
            int idx = (int)playerIndex;
            switch (gamePadButtons) {
                case GamePadButtons.A:
                    return (previousStates[idx].Buttons.A == ButtonState.Released &&
                        currentStates[idx].Buttons.A == ButtonState.Pressed);
                case GamePadButtons.B:
                    return (previousStates[idx].Buttons.B == ButtonState.Released &&
                        currentStates[idx].Buttons.B == ButtonState.Pressed);
                case GamePadButtons.Back:
                    return (previousStates[idx].Buttons.Back == ButtonState.Released &&
                        currentStates[idx].Buttons.Back == ButtonState.Pressed);
                case GamePadButtons.BigButton:
                    return (previousStates[idx].Buttons.BigButton == ButtonState.Released &&
                        currentStates[idx].Buttons.BigButton == ButtonState.Pressed);
                case GamePadButtons.LeftShoulder:
                    return (previousStates[idx].Buttons.LeftShoulder == ButtonState.Released &&
                        currentStates[idx].Buttons.LeftShoulder == ButtonState.Pressed);
                case GamePadButtons.LeftStick:
                    return (previousStates[idx].Buttons.LeftStick == ButtonState.Released &&
                        currentStates[idx].Buttons.LeftStick == ButtonState.Pressed);
                case GamePadButtons.RightShoulder:
                    return (previousStates[idx].Buttons.RightShoulder == ButtonState.Released &&
                        currentStates[idx].Buttons.RightShoulder == ButtonState.Pressed);
                case GamePadButtons.RightStick:
                    return (previousStates[idx].Buttons.RightStick == ButtonState.Released &&
                        currentStates[idx].Buttons.RightStick == ButtonState.Pressed);
                case GamePadButtons.Start:
                    return (previousStates[idx].Buttons.Start == ButtonState.Released &&
                        currentStates[idx].Buttons.Start == ButtonState.Pressed);
                case GamePadButtons.X:
                    return (previousStates[idx].Buttons.X == ButtonState.Released &&
                        currentStates[idx].Buttons.X == ButtonState.Pressed);
                case GamePadButtons.Y:
                    return (previousStates[idx].Buttons.Y == ButtonState.Released &&
                        currentStates[idx].Buttons.Y == ButtonState.Pressed);
            }
            return false;
        }

        /// <summary>
        /// Mirror of IsButtonPressed: pressed in the earlier snapshot, released in the latest.
        /// </summary>
        public static bool IsButtonReleased(PlayerIndex playerIndex, GamePadButtons gamePadButtons) {
            int idx = (int)playerIndex;
            switch (gamePadButtons) {
                case GamePadButtons.A:
                    return (previousStates[idx].Buttons.A == ButtonState.Pressed &&
                        currentStates[idx].Buttons.A == ButtonState.Released);
                case GamePadButtons.B:
                    return (previousStates[idx].Buttons.B == ButtonState.Pressed &&
                        currentStates[idx].Buttons.B == ButtonState.Released);
                case GamePadButtons.Back:
                    return (previousStates[idx].Buttons.Back == ButtonState.Pressed &&
                        currentStates[idx].Buttons.Back == ButtonState.Released);
                case GamePadButtons.BigButton:
                    return (previousStates[idx].Buttons.BigButton == ButtonState.Pressed &&
                        currentStates[idx].Buttons.BigButton == ButtonState.Released);
                case GamePadButtons.LeftShoulder:
                    return (previousStates[idx].Buttons.LeftShoulder == ButtonState.Pressed &&
                        currentStates[idx].Buttons.LeftShoulder == ButtonState.Released);
                case GamePadButtons.LeftStick:
                    return (previousStates[idx].Buttons.LeftStick == ButtonState.Pressed &&
                        currentStates[idx].Buttons.LeftStick == ButtonState.Released);
                case GamePadButtons.RightShoulder:
                    return (previousStates[idx].Buttons.RightShoulder == ButtonState.Pressed &&
                        currentStates[idx].Buttons.RightShoulder == ButtonState.Released);
                case GamePadButtons.RightStick:
                    return (previousStates[idx].Buttons.RightStick == ButtonState.Pressed &&
                        currentStates[idx].Buttons.RightStick == ButtonState.Released);
                case GamePadButtons.Start:
                    return (previousStates[idx].Buttons.Start == ButtonState.Pressed &&
                        currentStates[idx].Buttons.Start == ButtonState.Released);
                case GamePadButtons.X:
                    return (previousStates[idx].Buttons.X == ButtonState.Pressed &&
                        currentStates[idx].Buttons.X == ButtonState.Released);
                case GamePadButtons.Y:
                    return (previousStates[idx].Buttons.Y == ButtonState.Pressed &&
                        currentStates[idx].Buttons.Y == ButtonState.Released);
            }
            return false;
        }

        /// <summary>
        /// Reads only the latest snapshot.
        /// </summary>
        public static bool IsConnected(PlayerIndex playerIndex) {
            return (currentStates[(int)playerIndex].IsConnected);
        }

        /// <summary>
        /// True only on the Update where the pad went from disconnected to connected. Before the
        /// first Update, previous holds a default struct whose IsConnected is false, so a pad
        /// already connected at startup reports true here until Update runs.
        /// </summary>
        public static bool WasConnected(PlayerIndex playerIndex) {
            return (previousStates[(int)playerIndex].IsConnected == false &&
                currentStates[(int)playerIndex].IsConnected == true);
        }

        /// <summary>
        /// Mirror of WasConnected: connected in the earlier snapshot, disconnected in the latest.
        /// </summary>
        public static bool WasDisconnected(PlayerIndex playerIndex) {
            return (previousStates[(int)playerIndex].IsConnected == true &&
                currentStates[(int)playerIndex].IsConnected == false);
        }

        /// <summary>
        /// Unlike the button methods, the base test here is "is released", and IsDPadDown negates
        /// it; a direction not in the switch returns false here, so IsDPadDown returns true for it.
        /// </summary>
        public static bool IsDPadUp(PlayerIndex playerIndex, GamePadDPads dPad) {
            int idx = (int)playerIndex;
            switch (dPad) {
                case GamePadDPads.Down:
                    return (currentStates[idx].DPad.Down == ButtonState.Released);
                case GamePadDPads.Left:
                    return (currentStates[idx].DPad.Left == ButtonState.Released);
                case GamePadDPads.Right:
                    return (currentStates[idx].DPad.Right == ButtonState.Released);
                case GamePadDPads.Up:
                    return (currentStates[idx].DPad.Up == ButtonState.Released);
            }
            return false;
        }

        public static bool IsDPadDown(PlayerIndex playerIndex, GamePadDPads dPad) {
            return (!IsDPadUp(playerIndex, dPad));
        }

        /// <summary>
        /// Edge test on the D-pad, following the same pattern as IsButtonPressed.
        /// </summary>
        public static bool IsDPadPressed(PlayerIndex playerIndex, GamePadDPads dPad) {
            int idx = (int)playerIndex;
            switch (dPad) {
                case GamePadDPads.Down:
                    return (previousStates[idx].DPad.Down == ButtonState.Released &&
                        currentStates[idx].DPad.Down == ButtonState.Pressed);
                case GamePadDPads.Left:
                    return (previousStates[idx].DPad.Left == ButtonState.Released &&
                        currentStates[idx].DPad.Left == ButtonState.Pressed);
                case GamePadDPads.Right:
                    return (previousStates[idx].DPad.Right == ButtonState.Released &&
                        currentStates[idx].DPad.Right == ButtonState.Pressed);
                case GamePadDPads.Up:
                    return (previousStates[idx].DPad.Up == ButtonState.Released &&
                        currentStates[idx].DPad.Up == ButtonState.Pressed);
            }
            return false;
        }

        /// <summary>
        /// Pressed in the earlier snapshot, released in the latest.
        /// </summary>
        public static bool IsDPadReleased(PlayerIndex playerIndex, GamePadDPads dPad) {
            int idx = (int)playerIndex;
            switch (dPad) {
                case GamePadDPads.Down:
                    return (previousStates[idx].DPad.Down == ButtonState.Pressed &&
                        currentStates[idx].DPad.Down == ButtonState.Released);
                case GamePadDPads.Left:
                    return (previousStates[idx].DPad.Left == ButtonState.Pressed &&
                        currentStates[idx].DPad.Left == ButtonState.Released);
                case GamePadDPads.Right:
                    return (previousStates[idx].DPad.Right == ButtonState.Pressed &&
                        currentStates[idx].DPad.Right == ButtonState.Released);
                case GamePadDPads.Up:
                    return (previousStates[idx].DPad.Up == ButtonState.Pressed &&
                        currentStates[idx].DPad.Up == ButtonState.Released);
            }
            return false;
        }

        /// <summary>
        /// Stick position from the latest snapshot; an unlisted stick value gives Vector2.Zero,
        /// which looks the same as a centred stick.
        /// </summary>
        public static Vector2 GetThumbstick(PlayerIndex playerIndex, GamePadThumbSticks thumbStick) {
            int idx = (int)playerIndex;
            switch (thumbStick) {
                case GamePadThumbSticks.Left:
                    return currentStates[idx].ThumbSticks.Left;
                case GamePadThumbSticks.Right:
                    return currentStates[idx].ThumbSticks.Right;
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// Movement between the two snapshots, current minus previous. Example: previous (0.2, 0)
        /// and current (0.5, -0.1) give (0.3, -0.1). A stick held still gives zero even when it is
        /// off centre.
        /// </summary>
        public static Vector2 GetThumbstickChange(PlayerIndex playerIndex, GamePadThumbSticks thumbStick) {
            int idx = (int)playerIndex;
            switch (thumbStick) {
                case GamePadThumbSticks.Left:
                    return (currentStates[idx].ThumbSticks.Left - 
                        previousStates[idx].ThumbSticks.Left);
                case GamePadThumbSticks.Right:
                    return (currentStates[idx].ThumbSticks.Right -
                        previousStates[idx].ThumbSticks.Right);
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// Raw analog value from the latest snapshot, not compared with TriggerThreshold.
        /// </summary>
        public static float GetTrigger(PlayerIndex playerIndex, GamePadTriggers trigger) {
            int idx = (int)playerIndex;
            switch (trigger) {
                case GamePadTriggers.Left:
                    return currentStates[idx].Triggers.Left;
                case GamePadTriggers.Right:
                    return currentStates[idx].Triggers.Right;
            }
            return 0;
        }

        /// <summary>
        /// Example: previous 0.25 and current 0.75 give 0.5; a trigger being let go gives a
        /// negative value.
        /// </summary>
        public static float GetTriggerChange(PlayerIndex playerIndex, GamePadTriggers trigger) {
            int idx = (int)playerIndex;
            switch (trigger) {
                case GamePadTriggers.Left:
                    return (currentStates[idx].Triggers.Left - 
                        previousStates[idx].Triggers.Left);
                case GamePadTriggers.Right:
                    return (currentStates[idx].Triggers.Right -
                        previousStates[idx].Triggers.Right);
            }
            return 0;
        }

        /// <summary>
        /// Below the threshold counts as up. Up and Down are opposites for Left and Right, but both
        /// return false for any other value.
        /// </summary>
        public static bool IsTriggerUp(PlayerIndex playerIndex, GamePadTriggers trigger) {
            int idx = (int)playerIndex;
            switch (trigger) {
                case GamePadTriggers.Left:
                    return (currentStates[idx].Triggers.Left < TriggerThreshold);
                case GamePadTriggers.Right:
                    return (currentStates[idx].Triggers.Right < TriggerThreshold);
            }
            return false;
        }

        /// <summary>
        /// At or above the threshold counts as down, which matches the TriggerThreshold summary.
        /// </summary>
        public static bool IsTriggerDown(PlayerIndex playerIndex, GamePadTriggers trigger) {
            int idx = (int)playerIndex;
            switch (trigger) {
                case GamePadTriggers.Left:
                    return (currentStates[idx].Triggers.Left >= TriggerThreshold);
                case GamePadTriggers.Right:
                    return (currentStates[idx].Triggers.Right >= TriggerThreshold);
            }
            return false;
        }

        /// <summary>
        /// Crossing upward through the threshold between the snapshots. Example with threshold 0.5:
        /// previous 0.3 and current 0.6 give true; if the reading stays at 0.6 on the next Update,
        /// previous becomes 0.6 and the result is false while IsTriggerDown stays true.
        /// </summary>
        public static bool IsTriggerPressed(PlayerIndex playerIndex, GamePadTriggers trigger) {
            int idx = (int)playerIndex;
            switch (trigger) {
                case GamePadTriggers.Left:
                    return (currentStates[idx].Triggers.Left >= TriggerThreshold &&
                        previousStates[idx].Triggers.Left < TriggerThreshold);
                case GamePadTriggers.Right:
                    return (currentStates[idx].Triggers.Right >= TriggerThreshold &&
                        previousStates[idx].Triggers.Right < TriggerThreshold);
            }
            return false;
        }

        /// <summary>
        /// Crossing downward: at or above the threshold before, below it now. Both snapshots are
        /// compared with the threshold as it stands at call time, so changing TriggerThreshold
        /// between Updates shifts the test for the earlier reading too.
        /// </summary>
        public static bool IsTriggerReleased(PlayerIndex playerIndex, GamePadTriggers trigger) {
            int idx = (int)playerIndex;
            switch (trigger) {
                case GamePadTriggers.Left:
                    return (currentStates[idx].Triggers.Left < TriggerThreshold &&
                        previousStates[idx].Triggers.Left >= TriggerThreshold);
                case GamePadTriggers.Right:
                    return (currentStates[idx].Triggers.Right < TriggerThreshold &&
                        previousStates[idx].Triggers.Right >= TriggerThreshold);
            }
            return false;
        }

    }
}
