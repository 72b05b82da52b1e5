/*
 * Sets up the game host. The constructor creates the screen manager and the cell list before
 * anything loads, and Initialize tunes the gamepad triggers and sizes the back buffer. LoadContent
 * opens the main menu, and each Update polls the gamepad before the base loop runs the registered
 * components.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using ValleRa.Framework;
using ValleRa.Framework.Input;
using CellWarzGame.Screens;
using CellWarzGame.Collections;

namespace CellWarzGame
{
    public class CellGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        public Random rand;

        public CellGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // Neither instance is kept here. CellList registers itself as ICellListService, so
            // later code reaches it through Game.Services.
            new ScreenManager(this);
            new CellList(this);
        }

        protected override void Initialize()
        {
            GamePadManager.TriggerThreshold = .3f;
            FullScreen();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            new MainMenuScreen(this);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Polled before the exit check so the release test sees this frame's pad state.
            GamePadManager.Update();

            if (GamePadManager.IsButtonReleased(PlayerIndex.One, GamePadButtons.Back))
            {
                this.Exit();
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            base.Draw(gameTime);
        }

        public void FullScreen()
        {
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            graphics.ApplyChanges();
        }
    }
}
