/*
 * Runs one round of play. The constructor spawns four AI teams of five cells each, a player virus
 * with a five-link tail, the backdrop and the sounds. Each Update counts surviving virus and enemy
 * cells and returns to the main menu when either side reaches zero. Ambient sounds play at random
 * intervals, and disposing the screen unregisters its play service and disposes its nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using CellWarzGame.Actors;
using ValleRa.Framework;
using ValleRa.Framework.Input;
using CellWarzGame.Collections;

namespace CellWarzGame.Screens
{
    public interface IPlayScreenService
    {
        void Register(GameNode node);
        void Register(DrawableGameNode node);
        void Register(CollidableGameNode node);
    }

    public class TestScreen : GameScreen, IPlayScreenService
    {
        Random rand = new Random();

        /// <summary>
        /// Upper bound, in milliseconds, of the random gap between ambient sounds. The lower bound
        /// is 3000.
        /// </summary>
        const int SoundWaitTime = 6000;
        private Texture2D backdrop;
        private List<SoundEffect> sounds;
        private int playNextSoundTime;

        public TestScreen(Game game)
            : base(game)
        {
            this.transitionOnTime = new TimeSpan(0, 0, 1);
            this.transitionMask = game.Content.Load<Texture2D>("Test\\organic_fade");
            game.Services.GetService<ScreenManager>().AddScreen(this, 0);
 
            // GameServiceContainer.AddService throws if IPlayScreenService is already present, so
            // onDispose must remove it before another TestScreen is built.
            game.Services.AddService(typeof(IPlayScreenService),this);

            CellFactory.game = game;
            CellFactory.CreateCells(5, Cell.Side.blue, Cell.Controler.AI, new Rectangle(0, 0, 200, 200));
            CellFactory.CreateCells(5, Cell.Side.green, Cell.Controler.AI, new Rectangle(300, 0, 200, 200));
            CellFactory.CreateCells(5, Cell.Side.yellow, Cell.Controler.AI, new Rectangle(0, 300, 200, 200));
            CellFactory.CreateCells(5, Cell.Side.red, Cell.Controler.AI, new Rectangle(300, 300, 200, 200));
            
            Cell tail = new Virus(this.Game, Cell.Side.virus, Cell.Controler.player, new Vector2(460, 300), Cell.CellType.Virus);
            // Each pass places a tail cell 50 units below the last one (350, 400 ... 600) and sets
            // its enemy to the previous link, so the chain starts at the virus.
            for (int i = 0; i < 5; i++)
            {
                Cell c = new Cell(this.Game, Cell.Side.virus, Cell.Controler.Tail, new Vector2(460, 300 + (50 + i * 50)), Cell.CellType.Tail);
                c.enemy = tail;
                tail = c;
            }
            


            backdrop = game.Content.Load<Texture2D>(@"Background\CWZ_GamePlay_BG");

            LoadSounds();
        }

        private void LoadSounds()
        {
            sounds = new List<SoundEffect>();
            sounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\bubble1"));
            sounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\bubble2"));
            sounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\bubble3"));
            sounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\bubble4"));
            sounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\bubble5"));
            sounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\bubble6"));
            sounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\owl"));

            playNextSoundTime = rand.Next(3000, SoundWaitTime);
        }

        public override void Update(GameTime gameTime)
        {
            int playerCells = 0;
            int enemyCells = 0;

            // The origin is arbitrary because the list is only counted and its order does not
            // matter. Every entry must be a Cell, or the foreach cast throws.
            IList<DrawableGameNode> cells = Game.Services.GetService<ICellListService>().GetNearest(new Vector2(0, 0));

            foreach (Cell c in cells)
            {
                // Virus instances count as the player. Tail links and Punk and Skunk cells count
                // for neither side.
                if (c is Virus)
                    playerCells++;
                else if (c.cellType != Cell.CellType.Tail
                    && c.cellType != Cell.CellType.Punk
                    && c.cellType != Cell.CellType.Skunk
                    )
                    enemyCells++;
            }

            // Either side wiped out ends the round: the screen removes itself and a new
            // MainMenuScreen takes over.
            if (playerCells == 0 || enemyCells == 0)
            {
                Game.Services.GetService<ScreenManager>().RemoveScreen(this);
                new MainMenuScreen(Game);
            }

            PlayRandomSound(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            this.Game.GraphicsDevice.Clear(Color.White);

            // Position is the viewport centre and origin is the texture centre, so the backdrop is
            // centred at scale 1. On a 1280x720 viewport that point is (640, 360).
            spriteBatch.Draw(backdrop,
                new Vector2(Game.GraphicsDevice.Viewport.Width / 2, Game.GraphicsDevice.Viewport.Height / 2),
                null,
                Color.White,
                0.0f,
                new Vector2(backdrop.Width / 2, backdrop.Height / 2),
                1.0f,
                SpriteEffects.None,
                0);

            base.Draw(gameTime);
        }

        private void PlayRandomSound(GameTime gameTime)
        {
            // This is a countdown in milliseconds. rand.Next(3000, 6000) yields 3000 to 5999, so
            // at about 16 ms per frame a draw of 4000 lasts roughly 250 frames.
            if (playNextSoundTime <= 0)
            {
                SoundEffect soundEffect = sounds[rand.Next(0, sounds.Count)];
                soundEffect.Play();

                playNextSoundTime = rand.Next(3000, SoundWaitTime);
            }

            playNextSoundTime -= gameTime.ElapsedGameTime.Milliseconds;
        }

        /// <summary>
        /// The removed screen takes its service registration and its cells with it, so the next
        /// round starts afresh.
        /// </summary>
        protected override void onDispose()
        {
            Game.Services.RemoveService<IPlayScreenService>();
            // Iterates a snapshot so the loop never enumerates nodesToUpdate itself while nodes
            // are disposed.
            foreach (GameNode node in nodesToUpdate.ToArray())
                node.Dispose();
            base.onDispose();
        }

        /// <summary>
        /// These explicit implementations are reachable only through IPlayScreenService and pass
        /// the node to the base screen's overload of the same type.
        /// </summary>
        void IPlayScreenService.Register(GameNode node)
        {
 	        base.Register(node);
        }

        void IPlayScreenService.Register(DrawableGameNode node)
        {
 	        base.Register(node);
        }

        void IPlayScreenService.Register(CollidableGameNode node)
        {
 	         base.Register(node);
        }
    }
}
