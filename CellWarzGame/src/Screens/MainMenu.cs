/*
 * Sets up a play screen: it joins the screen manager, offers itself as the IPlayScreenService, and
 * spawns one AI cell for each of six sides plus a player-controlled virus. It draws a gameplay
 * backdrop before the base screen draws.
 */
using System;
using ValleRa.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CellWarzGame.Screens
{
    class MainMenu : GameScreen
    {
        private Texture2D backdrop;

        public MainMenu(Game game) : base(game) {
            transitionOnTime = TimeSpan.FromSeconds(1.0);
            transitionMask = game.Content.Load<Texture2D>("Test\\organic_fade");
            game.Services.GetService<ScreenManager>().AddScreen(this, 0);
            // Registered before the cells are built, so anything they look up through
            // IPlayScreenService during construction finds this screen.
            game.Services.AddService(typeof(IPlayScreenService), this);

            // Seven cells sit in a row along y = 300, 10 pixels apart: two Monks, two Punks, two
            // Skunks, then the virus.
            new Actors.Cell(base.Game, Actors.Cell.Side.blue, Actors.Cell.Controler.AI, new Vector2(400, 300), Actors.Cell.CellType.Monk);
            new Actors.Cell(base.Game, Actors.Cell.Side.green, Actors.Cell.Controler.AI, new Vector2(410, 300), Actors.Cell.CellType.Monk);
            new Actors.Cell(base.Game, Actors.Cell.Side.orange, Actors.Cell.Controler.AI, new Vector2(420, 300), Actors.Cell.CellType.Punk);
            new Actors.Cell(base.Game, Actors.Cell.Side.red, Actors.Cell.Controler.AI, new Vector2(430, 300), Actors.Cell.CellType.Punk);
            new Actors.Cell(base.Game, Actors.Cell.Side.violet, Actors.Cell.Controler.AI, new Vector2(440, 300), Actors.Cell.CellType.Skunk);
            new Actors.Cell(base.Game, Actors.Cell.Side.yellow, Actors.Cell.Controler.AI, new Vector2(450, 300), Actors.Cell.CellType.Skunk);
            new Actors.Cell(base.Game, Actors.Cell.Side.virus, Actors.Cell.Controler.player, new Vector2(460, 300), Actors.Cell.CellType.Virus);

            backdrop = game.Content.Load<Texture2D>("Background\\CWZ_GamePlay_BG");
        }

        public override void Draw(GameTime gameTime)
        {
            base.Game.GraphicsDevice.Clear(Color.White);
            // The backdrop is centred on the viewport by using its own centre as the origin.
            spriteBatch.Draw(backdrop, new Vector2(Game.GraphicsDevice.Viewport.Width / 2, Game.GraphicsDevice.Viewport.Height / 2), null, Color.White, 0, new Vector2(backdrop.Width / 2, backdrop.Height / 2), 1, SpriteEffects.None, 0);
            base.Draw(gameTime);
        }
    }
}
