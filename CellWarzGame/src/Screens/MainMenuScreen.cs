/*
 * Runs the title menu from the first gamepad: the left stick chooses among four items and A or
 * Start confirms. One item opens a volume panel where the stick sets a level from 0 to 8, which is
 * pushed into SoundEffect.MasterVolume. Update takes one of three paths in order of priority: an
 * initial half-second input lockout, the volume panel while changeSound is set, and otherwise item
 * navigation. A shared selectTimer limits how often the stick is read in both modes and counts
 * down at the end of each update. Draw layers full-screen textures and reads the same selectedItem
 * and volumeLevel.
 */
using System;
using ValleRa.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using ValleRa.Framework.Input;

namespace CellWarzGame.Screens
{
    class MainMenuScreen : GameScreen
    {
        private Texture2D backdrop, mainMenuCell, title;
        private Texture2D[] hilites;
        private Texture2D volumeCell, volumeOn, volumeOff;

        // Shared by every menu, so the level shown is the one in force after a round too.
        private static int volumeLevel = 5;

        /// <summary>
        /// Seconds since the screen started updating; input is ignored until this reaches 0.5.
        /// </summary>
        private double cooldown = .0;

        public MainMenuScreen(Game game) : base(game) {
            State = ScreenState.TransitionOn;
            game.Services.GetService<ScreenManager>().AddScreen(this, 0);
            backdrop     = game.Content.Load<Texture2D>("Background\\CWZ_MENU_BG");
            mainMenuCell = game.Content.Load<Texture2D>("Menu\\GUI_MAIN_MENU_CELL");
            title        = game.Content.Load<Texture2D>("Menu\\GUI_TITLE");
            hilites      = new Texture2D[4];
                hilites[0] = game.Content.Load<Texture2D>("Menu\\GUI_HILITE_1");
                hilites[1] = game.Content.Load<Texture2D>("Menu\\GUI_HILITE_2");
                hilites[2] = game.Content.Load<Texture2D>("Menu\\GUI_HILITE_3");
                hilites[3] = game.Content.Load<Texture2D>("Menu\\GUI_HILITE_4");

            volumeCell = game.Content.Load<Texture2D>("Menu\\GUI_VOLUME_CELL");
            volumeOn   = game.Content.Load<Texture2D>("Menu\\VOLUME_CELL_ON");
            volumeOff  = game.Content.Load<Texture2D>("Menu\\VOLUME_CELL_OFF");
        }


        /// <summary>
        /// Index 0–3 into hilites and into the switch below; it wraps at both ends.
        /// </summary>
        int selectedItem = 0;
        TimeSpan selectCooldown = TimeSpan.FromSeconds(0.2);
        /// <summary>
        /// Seconds left before input is read again; input is accepted once this falls below 0.1.
        /// </summary>
        double selectTimer = 0;
        bool changeSound = false;

        public override void Update(GameTime gameTime) {
            // The game's sounds play at level/8 of full volume.
            SoundEffect.MasterVolume = volumeLevel / 8f;
            if (cooldown < 0.5) {
                cooldown += gameTime.ElapsedGameTime.TotalSeconds;
            } else if (changeSound) {
                // Confirming closes the panel and sets selectTimer to 0.4 s, so item selection
                // resumes only after 0.3 s, once the timer falls under 0.1.
                if (GamePadManager.IsButtonPressed(PlayerIndex.One, GamePadButtons.A) || GamePadManager.IsButtonPressed(PlayerIndex.One, GamePadButtons.Start)) {
                    changeSound = false;
                    selectTimer = selectCooldown.TotalSeconds * 2;
                } else {
                    if (selectTimer < 0.1) {
                        Vector2 Dir = GamePadManager.GetThumbstick(PlayerIndex.One, GamePadThumbSticks.Left);
                        if (Dir.Y > 0.1) {
                            // The level stays within 0–8. Each step arms a 0.3 s delay, so holding
                            // the stick moves one step about every 0.2 s.
                            if (volumeLevel < 8) {
                                volumeLevel ++;
                                selectTimer = 0.3;
                            }
                        } else if (Dir.Y < -0.1) {
                            if (volumeLevel > 0) {
                                volumeLevel --;
                                selectTimer = 0.3;
                            }
                        }
                    }
                }
            } else {
                if (selectTimer < 0.1) {
                    // The timer is armed to 0.3 s on every check, even with the stick centred, so
                    // stick moves and button checks each happen at most about every 0.2 s.
                    selectTimer = selectCooldown.TotalSeconds * 1.5;
                    Vector2 Dir = GamePadManager.GetThumbstick(PlayerIndex.One, GamePadThumbSticks.Left);
                    if (Dir.Y > 0.1) {
                        // Stick up moves toward item 0, wrapping from 0 to 3; stick down wraps
                        // from 3 to 0.
                        selectedItem --;
                        if (selectedItem < 0) {
                            selectedItem = 3;
                        }
                    } else if (Dir.Y < -0.1) {
                        selectedItem ++;
                        if (selectedItem > 3) {
                            selectedItem = 0;
                        }
                    } else {
                        switch (selectedItem) {
                            case 0: //"Story mode"
                                // Buttons are only read with the stick near centre. The new screen
                                // is created before this one is removed from the manager.
                                if (GamePadManager.IsButtonDown(PlayerIndex.One, GamePadButtons.A) || GamePadManager.IsButtonDown(PlayerIndex.One, GamePadButtons.Start)) {
                                    // select story mode

                                    new TestScreen(base.Game);
                                    this.Game.Services.GetService<ScreenManager>().RemoveScreen(this);
                                }
                                break;

                            case 1: //"Change sound level"
                                // Opens the volume panel; from the next update the stick changes
                                // volumeLevel instead of selectedItem.
                                if (GamePadManager.IsButtonDown(PlayerIndex.One, GamePadButtons.A) || GamePadManager.IsButtonDown(PlayerIndex.One, GamePadButtons.Start)) {
                                    // change sound level
                                    changeSound = true;
                                }
                                    break;

                            // This item has no action.
                            case 2: //"How to Play"
                                break;

                            case 3: //"Exit Game"
                                if (GamePadManager.IsButtonDown(PlayerIndex.One, GamePadButtons.A) || GamePadManager.IsButtonDown(PlayerIndex.One, GamePadButtons.Start)) {
                                    // quit game
                                    this.Game.Exit();
                                }
                                break;

                        }
                    }
                }
            }

            // Counts down in real seconds and stops at zero.
            if (selectTimer > 0) {
                selectTimer = Math.Max(selectTimer - gameTime.ElapsedGameTime.TotalSeconds, 0);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the backdrop, the menu cell, the title and the selected item's highlight, all
        /// full-screen at the origin. When the volume panel is open it is drawn on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Game.GraphicsDevice.Clear(Color.White);
            spriteBatch.Draw(backdrop, Vector2.Zero, Color.White);
            spriteBatch.Draw(mainMenuCell, Vector2.Zero, Color.White);
            spriteBatch.Draw(title, Vector2.Zero, Color.White);

            //wyświetlanie aktualnej opcji jasnym kolorem
            spriteBatch.Draw(hilites[selectedItem], Vector2.Zero, Color.White);

            //wyświetlanie dodatkowego ekranku z głośnością
            if (changeSound) {
                spriteBatch.Draw(volumeCell, Vector2.Zero, Color.White);

                //wybieranie koloru w zależności od poziomu głośności
                spriteBatch.Draw(volumeOn, new Vector2(215, 205), getVolumeColor(8));
                spriteBatch.Draw(volumeOn, new Vector2(215, 230), getVolumeColor(7));
                spriteBatch.Draw(volumeOn, new Vector2(215, 255), getVolumeColor(6));
                spriteBatch.Draw(volumeOn, new Vector2(215, 280), getVolumeColor(5));
                spriteBatch.Draw(volumeOn, new Vector2(215, 305), getVolumeColor(4));
                spriteBatch.Draw(volumeOn, new Vector2(215, 330), getVolumeColor(3));
                spriteBatch.Draw(volumeOn, new Vector2(215, 355), getVolumeColor(2));
                spriteBatch.Draw(volumeOn, new Vector2(215, 380), getVolumeColor(1));
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Bars at or below the current level are white and those above are black, so level 0 shows
        /// every bar black.
        /// </summary>
        private Color getVolumeColor(int level) {
            if (level <= volumeLevel) {
                return Color.White;
            } return Color.Black;
        }
    }
}
