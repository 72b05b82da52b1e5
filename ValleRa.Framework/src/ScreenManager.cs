/*
 * Keeps an ordered stack of screens, with index 0 at the bottom and the last one on top, and
 * drives their updates and drawing each frame. Update first applies the removals queued by
 * RemoveScreen, then updates screens from the top down until one that blocks updates. Draw
 * collects screens from the top down until one that blocks drawing, then draws them from the
 * bottom up, so the top screen is painted last.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleRa.Framework {
    public sealed class ScreenManager : DrawableGameComponent {
        private List<GameScreen> screens;
        private Queue<GameScreen> screensToUpdate;
        private List<GameScreen> screensToDraw;
        private HashSet<GameScreen> screensToRemove;

        /// <summary>
        /// Adds itself to the game's components and services, so the caller must not add it again,
        /// and other code can look it up as a service.
        /// </summary>
        public ScreenManager(Game game) : base(game) {
            screens = new List<GameScreen>();
            screensToDraw = new List<GameScreen>();
            screensToUpdate = new Queue<GameScreen>();
            screensToRemove = new HashSet<GameScreen>();
            game.Components.Add(this);
            game.Services.AddService(this);
        }

        public override void Update(GameTime gameTime) {
            // Removals wait until this point, so a RemoveScreen call made during a screen's Update
            // or Draw never changes the list mid-pass.
            foreach (GameScreen screenRemove in screensToRemove) {
                screenRemove.Dispose();
                screens.Remove(screenRemove);
            }
            screensToRemove.Clear();
            screensToUpdate.Clear();
            bool blockUpdate = false;
            // The blocking screen itself is queued, because the check follows the enqueue.
            // Example: screens [A, B, C] with B blocking give updates C then B, and A is skipped.
            for (int i = screens.Count - 1; i >= 0; i--) {
                if (!blockUpdate) {
                    screensToUpdate.Enqueue(screens[i]);
                }
                if (screens[i].BlocksUpdate) {
                    blockUpdate = true;
                }
            }
            while (screensToUpdate.Count > 0) {
                screensToUpdate.Dequeue().Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime) {
            screensToDraw.Clear();
            bool blockDraw = false;
            for (int i = screens.Count - 1; i >= 0; i--) {
                if (!blockDraw) {
                    screensToDraw.Add(screens[i]);
                }
                if (screens[i].BlocksDraw) {
                    blockDraw = true;
                }
            }
            if (screensToDraw.Count == 0) {
                return;
            }
            if (screensToDraw.First().State == ScreenState.TransitionOn) {
                screensToDraw.First().TransitionStore(gameTime);
            }
            // screensToDraw holds the top screen first, so taking from the end draws the lowest
            // visible screen first and leaves only the top one at index 0. Example: [A, B, C]
            // draws A, B, C.
            while (screensToDraw.Count > 1) {
                screensToDraw.Last().Begin();
                screensToDraw.Last().Draw(gameTime);
                screensToDraw.Last().End();
                screensToDraw.RemoveAt(screensToDraw.Count - 1);
            }
            if (screensToDraw[0].State == ScreenState.TransitionOn) {
                screensToDraw[0].TransitionDraw(gameTime);
            } else {
                screensToDraw[0].Begin();
                screensToDraw[0].Draw(gameTime);
                screensToDraw[0].End();
            }
        }

        /// <summary>
        /// An index at or past Count is ignored without any notice.
        /// </summary>
        public void Register(GameNode node, int screenIndex) {
            if (screenIndex < screens.Count) {
                screens[screenIndex].Register(node);
            }
        }

        public void Register(DrawableGameNode node, int screenIndex) {
            if (screenIndex < screens.Count) {
                screens[screenIndex].Register(node);
            }
        }

        public void Register(CollidableGameNode node, int screenIndex) {
            if (screenIndex < screens.Count) {
                screens[screenIndex].Register(node);
            }
        }

        public void AddScreen(GameScreen screen) {
            screens.Add(screen);
        }

        /// <summary>
        /// The index counts from the bottom and is capped at Count, so index 9 with three screens
        /// puts the screen on top.
        /// </summary>
        public void AddScreen(GameScreen screen, int screenIndex) {
            screens.Insert(Math.Min(screenIndex, screens.Count), screen);
        }

        public void RemoveScreen(GameScreen screen) {
            screensToRemove.Add(screen);
        }

        /// <summary>
        /// The screen is resolved now, so later inserts do not change which screen goes.
        /// </summary>
        public void RemoveScreen(int screenIndex) {
            if (screenIndex < screens.Count) {
                screensToRemove.Add(screens[screenIndex]);
            }
        }
    }
}
