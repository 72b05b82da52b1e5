/*
 * Defines a colored cell actor that moves, fights by contact, animates from sprite sheets and
 * removes itself after its death animation. The constructor seeds per-cell randomness from the
 * spawn position and lets the virtual InitCollision and InitSpriteSheets build zones and sheets.
 * It then registers the cell with the play-screen and cell-list services. Each frame Update moves
 * the cell (AI steering with screen wrap, or tail following), disposes a dying cell on its last
 * death frame and advances the animation. CollideWith trades one hit point per contact with
 * attacking cells, and the Action setter keeps idle, attack and death sheets at indices 0, 1 and
 * 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ValleRa.Framework;
using ValleRa.Framework.Collision;
using CellWarzGame.AI;
using CellWarzGame.Collections;
using CellWarzGame.Screens;

namespace CellWarzGame.Actors
{
    public class Cell : CollidableGameNode
    {
        /// <summary>
        /// Monk, Punk and Skunk load three sheets each and Tail one in InitSpriteSheets; Virus gets
        /// no sheets here and relies on the Virus override.
        /// </summary>
        public enum CellType
        {
            Monk,
            Punk,
            Skunk,
            Virus,
            Tail
        }
        public enum Controler
        {
            player,
            AI,
            Tail
        }
        public enum Side
        {
            red,
            green,
            blue,
            yellow,
            orange,
            violet,
            virus
        }
        /// <summary>
        /// Only Attack and Death pick their own sheets in SetActionState; Chase, Flee and Wander
        /// share the idle sheet, and Flee also makes Draw flicker.
        /// </summary>
        public enum ActionState
        {
            Attack,
            Chase,
            Flee,
            Wander,
            Death
        }

        protected bool markedForDeath;

        /// <summary>
        /// Tint per side, indexed by (int)side in Draw, so its order must match the Side enum:
        /// seven colors for seven sides, with virus drawn gray.
        /// </summary>
        public static Color[] SideColor = {
            Color.Red,
            Color.Green,
            Color.Blue,
            Color.Yellow,
            Color.Orange,
            Color.Violet,
            Color.Gray              
                                          };


        public Side side;
        public float maxhp;//max healt point
        public float hp;//healt point
        public float maxSpeed;
        public float angle; // direction vector
        /// <summary>
        /// For tail-controlled cells this must be set, because UpdateMovement copies its side every
        /// frame.
        /// </summary>
        public Cell enemy;
        public float enemyChangeCooldown;//how long till we can change the target enemy we are chasing and how long before we can chnage our path
        public float sensorDistance;
        public float attackPower;
        public int kills;//number of enemies killed
        public Controler controler; // contorled by player or the AI
        private Random rand;
        public CellType cellType;
        /// <summary>
        /// Update lowers it by elapsed seconds every frame with no floor, so it keeps going
        /// negative once it has run out.
        /// </summary>
        public float invunlerableTime = 0; // after taking damage for x amount of time becomes invulnerable

        /// <summary>
        /// Written through SetActionState so the sprite sheet follows the state; the Virus
        /// constructor sets it directly.
        /// </summary>
        protected ActionState actionState;
        public ActionState Action
        {
            get { return actionState; }
            set { SetActionState(value); }
        }

        public float toClose;//if the distance between us and our target is closer then this then we sill consider it too close and we will not move in that direction
        public float toFar;//if the distance between us and our target is further then this then we cannot attack our target unless we are a ranged attacker

        public float PunkCooldown;//the time left till we can attack again
        public float SkunkCooldown;//the time left trill we can attack again
        public float MonkCooldown;//the time left trill we can attack again

        public int score;

        /// <summary>
        /// Integer division, so a frame lasts 33 ms rather than 33.33; UpdateCellAnimation advances
        /// only once the accumulated time exceeds it.
        /// </summary>
        const int CellAnimationFrameTime = 100 / 3;

        /// <summary>
        /// Parallel lists: spriteSheetRects[i] holds the frame rectangles cut from spriteSheets[i],
        /// and currentSheet indexes both.
        /// </summary>
        protected List<Texture2D> spriteSheets;
        protected List<Rectangle[]> spriteSheetRects;
        protected int currentSprite;
        protected int currentSheet;
        protected int cellAnimationTime = 0;

        /// <summary>
        /// Screen region used for wrap-around; the wrap code compares against its Width and Height
        /// with 0 as the low edge.
        /// </summary>
        protected Rectangle moveArea;

        public Cell(Game game, Side _side, Controler _controler, Vector2 position, CellType _cellType)
            : base(game, position, 0, Vector2.One)
        {
            markedForDeath = false;
            // Seed is the integer sum of the spawn coordinates, so cells spawned at (100, 50) and
            // (50, 100) get the same random sequence, including the same start angle and flicker
            // pattern.
            rand = new Random((int)(position.X + position.Y));
            // random direction vector
            angle = (float)rand.NextDouble() * (float)Math.PI * 2.0f;
            side = _side;
            controler = _controler;
            // cellType is assigned before InitSpriteSheets because its switch reads it; both Init
            // methods are virtual and run before any derived constructor body, so overrides can
            // rely only on fields set up to this point and on field initializers.
            cellType = _cellType;
            cellAnimationTime = 0;
            InitCollision();
            InitSpriteSheets();

            // Only hp starts at 100; death checks fire once hp drops below 0, so a cell survives
            // 100 one-point hits and is marked dead on the 101st.
            hp = 100f;
            //speed
            maxSpeed = 80f;

            // initalize the move area
            moveArea = game.GraphicsDevice.Viewport.TitleSafeArea;

            //register with some services
            game.Services.GetService<IPlayScreenService>().Register(this);
            // Registration comes last, after zones, sheets and stats are in place.
            game.Services.GetService<ICellListService>().Register(this);
        }
        /// <summary>
        /// Base shape: one hit circle and one attack circle, both radius 20 at the cell's center,
        /// and a 75 by 75 bounding rectangle; Virus overrides this with a larger offset attack
        /// circle.
        /// </summary>
        protected virtual void InitCollision()
        {
            this.hitZones = new BoundingCircle[1];
            this.hitZones[0] = new BoundingCircle(Vector2.Zero, 20);
            this.attackZones = new BoundingCircle[1];
            this.attackZones[0] = new BoundingCircle(Vector2.Zero, 20);
            this.bounds = new BoundingRect(75, 75);
        }
        /// <summary>
        /// Sheets are appended in idle, attack, death order so SetActionState's indices 0, 1 and 2
        /// line up; Tail gets a single sheet of 150-pixel frames.
        /// </summary>
        protected virtual void InitSpriteSheets()
        {
            this.spriteSheets = new List<Texture2D>();
            this.spriteSheetRects = new List<Rectangle[]>();

            switch (cellType)
            {
                case CellType.Monk:
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\MunkIdleSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\MunkAttackSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\MunkDeathSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    break;
                case CellType.Punk:
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\PunkIdleSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\PunkAttackSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\PunkDeathSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    break;
                case CellType.Skunk:
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\SkunkIdleSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\SkunkAttackSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\SkunkDeathSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 200, 200));
                    break;
                case CellType.Tail:
                    spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\SegmentCycleSheet"));
                    spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 150, 150));
                    break;
            }

            // Both start on the first frame of the first sheet.
            this.currentSprite = 0;
            this.currentSheet = 0;
        }

        /// <summary>
        /// Cuts the texture into a row-major grid, left to right then top to bottom. For a 600 by
        /// 400 texture with 200-pixel frames, x takes 0, 200, 400 and y takes 0, 200, giving six
        /// rectangles. Sizes that do not divide evenly give a last column or row reaching past the
        /// texture edge.
        /// </summary>
        protected static Rectangle[] GetSpriteSheetRects(Texture2D texture, int spriteWidth, int spriteHeight)
        {
            List<Rectangle> rects = new List<Rectangle>();
            for (int y = 0; y < texture.Height; y += spriteHeight)
            {
                for (int x = 0; x < texture.Width; x += spriteWidth)
                {
                    rects.Add(new Rectangle(x, y,
                        spriteWidth, spriteHeight));
                }
            }
            return rects.ToArray();
        }

        /// <summary>
        /// Each call moves one hit point in each direction where a side is attacking, so damage
        /// scales with how many frames the cells overlap. Contacts with a tail segment are ignored
        /// in both directions.
        /// </summary>
        public override void CollideWith(CollidableGameNode other)
        {
            base.CollideWith(other);
            if (other is Cell)
            {
                Cell otherCell = (Cell)other;
                if (otherCell.cellType != Cell.CellType.Tail)
                {
                    if (otherCell.Action == Cell.ActionState.Attack)
                    {
                        hp--;

                        if (hp < 0)
                        {
                            Action = Cell.ActionState.Death;
                        }
                    }
                    // Here the other cell's hp is lowered without a death check; its own Update
                    // sets Death once its hp is below 0, or a later contact does so here.
                    if (actionState == Cell.ActionState.Attack)
                    {
                        if (otherCell.hp < 0)
                        {
                            otherCell.Action = Cell.ActionState.Death;
                        }
                        else
                        {
                            otherCell.hp--;
                        }
                    }
                }
            }
        }
        public override void Update(GameTime gameTime)
        {
            invunlerableTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            //UpdateMovement
            this.UpdateMovement(gameTime);
            // With currentSprite inside the sheet this is currentSprite + 1, which equals the
            // frame count exactly on the last frame: for a six-frame sheet, frame 5 gives 6. A
            // dying cell is disposed at that point.
            int nextSprite = currentSprite % spriteSheetRects[currentSheet].Count() + 1;
            if (nextSprite == spriteSheetRects[currentSheet].Count())
            {
                if (actionState == ActionState.Death)
                {
                    this.Dispose();
                }
            }
            // This runs after the dispose check, so a cell that just went below 0 hp starts its
            // death sheet and plays it before being disposed.
            if (hp < 0)
            {
                // The Action setter switches to the death sheet, as in CollideWith.
                Action = ActionState.Death;
            }
            UpdateCellAnimation(gameTime);
        }

        /// <summary>
        /// Returns the first cell GetNearest yields for this position, or null when it yields
        /// nothing; the loop returns on its first pass.
        /// </summary>
        private Cell GetClosestEnemy()
        {
            foreach (var cell in Game.Services.GetService<ICellListService>().GetNearest(position)) 
            {
                return (Cell)cell;
            }

            // return null as fallback
            return null;
        }

        /// <summary>
        /// Only AI and Tail cells move here; a player-controlled cell does nothing in this method
        /// unless a subclass overrides it, as Virus does.
        /// </summary>
        protected virtual void UpdateMovement(GameTime gameTime)
        {
            Vector2 direction = new Vector2(0, 0);
            if (controler == Controler.AI)
            {
               direction = AI.AI.Decide(this);

                // The look-ahead point adds the raw direction, not the scaled step, so wrapping
                // triggers when position plus direction leaves moveArea.
                Vector2 target = position + direction;
                // if we are aproaching the edge then we will teliport to the other side
                if (moveArea.Contains((int)target.X, (int)target.Y))
                    Translate((direction) * (float)gameTime.ElapsedGameTime.TotalSeconds * maxSpeed);
                else
                {
                    // Wrap-around adds a full width or height to the normal step. With a width of
                    // 1280 and a look-ahead X of 1285, extra.X is -1280 and the cell jumps to the
                    // left side.
                    Vector2 extra = new Vector2(0, 0);
                    if (target.X > moveArea.Width)
                        extra.X -= moveArea.Width;
                    if (target.Y > moveArea.Height)
                        extra.Y -= moveArea.Height;
                    if (target.X < 0)
                        extra.X += moveArea.Width;
                    if (target.Y < 0)
                        extra.Y += moveArea.Height;
                    Translate((direction) * (float)gameTime.ElapsedGameTime.TotalSeconds * maxSpeed + extra);
                }
            }
            else if (controler == Controler.Tail)
            {
                AI.AI.TailSegmentAct(this);
                // Tail segments take the side, and so the tint, of the cell held in enemy every
                // frame.
                side = enemy.side;
            }
            
        }

        /// <summary>
        /// At a steady 16 ms per frame the counter reads 16, 32, 48 at successive checks, so the
        /// sprite advances every third frame, about every 48 ms; resetting to 0 drops the leftover
        /// time.
        /// </summary>
        protected void UpdateCellAnimation(GameTime gameTime)
        {
            if (cellAnimationTime > CellAnimationFrameTime)
            {
                currentSprite++;
                currentSprite %= spriteSheetRects[currentSheet].Count();
                cellAnimationTime = 0;
            }
            cellAnimationTime += gameTime.ElapsedGameTime.Milliseconds;
        }
        /// <summary>
        /// While fleeing, each call skips drawing with 50% chance, which makes the cell flicker.
        /// The sprite is rotated 61 degrees beyond rotation, centered on the frame's middle, and
        /// tinted with its side's color.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Texture2D texture = spriteSheets[currentSheet];
            Rectangle sourceRect = spriteSheetRects[currentSheet][currentSprite];
            //here we draw the cell
            if (!(rand.NextDouble() <= 0.5 && actionState == Cell.ActionState.Flee)) // spazz out
                    spriteBatch.Draw(texture, position, sourceRect, SideColor[(int)side], rotation + (float)Math.PI * 61f / 180f, new Vector2(sourceRect.Width / 2, sourceRect.Height / 2), size, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Setting the same state again does nothing, so the animation is not restarted every
        /// frame. For types other than Virus and Tail it picks sheet 1 for Attack, 2 for Death and
        /// 0 otherwise and restarts at frame 0; Virus and Tail keep their sheet, which Virus picks
        /// itself.
        /// </summary>
        protected virtual void SetActionState(ActionState actionState)
        {
            if (this.actionState != actionState)//is the action state already the same then don't do anything
            {
                this.actionState = actionState;
                if (cellType != CellType.Virus && cellType != CellType.Tail)
                {
                    switch (actionState)
                    {
                        case ActionState.Attack:
                            currentSheet = 1;
                            break;
                        case ActionState.Death:
                            currentSheet = 2;
                            break;
                        default:
                            currentSheet = 0;
                            break;
                    }
                    currentSprite = 0;
                }
            }
        }
    }
}
