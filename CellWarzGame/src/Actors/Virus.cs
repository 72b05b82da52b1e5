/*
 * Turns a cell into the player's gamepad-driven virus: it steers by thumbstick through a damped
 * force model, attacks with the triggers, mimics other cell types with the D-pad and changes color
 * with face and shoulder buttons. Each Update first reads input in UpdateMimicState, which sets
 * the action state and picks one of nine sheets by state and mimic form. It then runs the base
 * update, which calls the overridden UpdateMovement and advances the animation. Movement adds a
 * fixed force along the stick direction, turns force into displacement per elapsed millisecond,
 * damps it and wraps at the screen edges. Contact combat matches the base but plays kill sounds,
 * and a dead virus cannot leave Death.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ValleRa.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using ValleRa.Framework.Collision;
using ValleRa.Framework.Input;
using Microsoft.Xna.Framework.Audio;
 

namespace CellWarzGame.Actors
{
    class Virus : Cell
    {
        /// <summary>
        /// Below this magnitude a force component is snapped to zero in Move so drift stops instead
        /// of decaying forever.
        /// </summary>
        const float MinForce = 0.0001f;
        /// <summary>
        /// Force added each frame the stick is off-center, whatever its deflection, since
        /// ApplyForce uses only the stick's angle.
        /// </summary>
        const float MoveForce = 0.005f;

        /// <summary>
        /// Which cell type the virus currently looks like; together with actionState it selects the
        /// sprite sheet in UpdateMimicState.
        /// </summary>
        Cell.CellType mimicState;
        /// <summary>
        /// Counts down by elapsed time; once it is no longer positive the virus falls back to its
        /// own form.
        /// </summary>
        TimeSpan mimicTimeLeft;
        TimeSpan attackTimer;
        List<SoundEffect> killSounds;
        List<SoundEffect> attackSounds;
        /// <summary>
        /// Separate from the base class's position-seeded generator; picks which attack and kill
        /// sound to play.
        /// </summary>
        Random rand = new Random();
        /// <summary>
        /// True while a trigger is held, so the attack sound plays once per press rather than every
        /// frame.
        /// </summary>
        bool attacking;

        /// <summary>
        /// Fraction of force removed per elapsed millisecond in Move.
        /// </summary>
        protected float linearDamping;
        public float LinearDamping
        {
            get { return linearDamping; }
            set { linearDamping = value; }
        }

        /// <summary>
        /// Accumulated force in pixels per millisecond; Move turns it into displacement.
        /// </summary>
        protected Vector2 directionalForce;
        public Vector2 DirectionalForce
        {
            get { return directionalForce; }
            set { directionalForce = value; }
        }

        /// <summary>
        /// The attack circle is centered 75 units along the local x axis with radius 75, so it
        /// reaches from the virus's center out to 150 units on that side; the hit circle matches
        /// the base.
        /// </summary>
        protected override void InitCollision()
        {
            this.hitZones = new BoundingCircle[1];
            this.hitZones[0] = new BoundingCircle(Vector2.Zero, 20);
            this.attackZones = new BoundingCircle[1];
            this.attackZones[0] = new BoundingCircle(new Vector2(75, 0), 75);
            this.bounds = new BoundingRect(75, 75);
        }

        /// <summary>
        /// The base constructor has already run the overridden InitCollision and InitSpriteSheets;
        /// actionState is written directly, skipping SetActionState and its sheet switch.
        /// </summary>
        public Virus(Game game, Cell.Side _side, Cell.Controler _controler, Vector2 position, Cell.CellType _cellType)
            : base(game, _side, _controler, position, _cellType)
        {
            actionState = Cell.ActionState.Chase;
            mimicTimeLeft = TimeSpan.FromMilliseconds(0);
            attackTimer = TimeSpan.FromMilliseconds(0);
            mimicState = CellType.Virus;
            attacking = false;
            InitPhysics();
            LoadSounds();
        }
        
        private void InitPhysics()
        {
            // At 0.001 per millisecond, a 16 ms frame removes 1.6% of the force.
            LinearDamping = 0.001f;
            // helps stop acceleration build up
            directionalForce = new Vector2(0, 0);
        }

        /// <summary>
        /// Sounds are picked with rand.Next(0, Count), so adding one to either list needs no other
        /// change.
        /// </summary>
        private void LoadSounds()
        {
            killSounds = new List<SoundEffect>();
            killSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\burp"));
            killSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\piggy"));
            killSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\pop"));
            killSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\slap"));
            killSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\Death1"));
            killSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\Death2"));

            attackSounds = new List<SoundEffect>();
            attackSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\Attack1"));
            attackSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\Attack2"));
            attackSounds.Add(Game.Content.Load<SoundEffect>(@"Sounds\Attack3"));
        }

        /// <summary>
        /// Input and sheet choice come before base.Update so the dispose check and animation see
        /// this frame's sheet.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.UpdateMimicState(gameTime);
            base.Update(gameTime);
        }

        private void UpdateMimicState(GameTime gameTime)
        {
            //code below is to reset virus mimic state back to normal
            if (mimicTimeLeft.TotalSeconds > 0)
            {
                // Can go below zero; the next frame then takes the else branch and clamps it to
                // zero.
                mimicTimeLeft -= gameTime.ElapsedGameTime;
            }
            else
            {
                mimicState = CellType.Virus;
                mimicTimeLeft = TimeSpan.FromSeconds(0);
                maxSpeed = 80;
            }

            // Either trigger past 0.75 means attack; the sound plays only on the frame the press
            // starts.
            if (GamePadManager.GetTrigger(PlayerIndex.One, GamePadTriggers.Left) > 0.75 ||
                GamePadManager.GetTrigger(PlayerIndex.One, GamePadTriggers.Right) > 0.75)
            {
                if (!attacking)
                {
                    attacking = true;
                    attackSounds[rand.Next(0, attackSounds.Count)].Play();
                }
                Action = Cell.ActionState.Attack;

            }
            else
            {
                attacking = false;
                // Releasing the triggers always requests Chase; a dead virus stays in Death
                // because its SetActionState ignores changes out of Death.
                Action = Cell.ActionState.Chase;
                maxSpeed = 80;
            }

            // Each D-pad direction sets a form for 5 seconds; if several are pressed in one frame
            // the last check wins, in the order left, up, right, down. Down sets the own form but
            // still starts the timer.
            if (GamePadManager.IsDPadPressed(PlayerIndex.One, GamePadDPads.Left))
            {
                mimicState = Cell.CellType.Skunk;
                mimicTimeLeft = TimeSpan.FromSeconds(5);
                maxSpeed = 80;
            }
            if (GamePadManager.IsDPadPressed(PlayerIndex.One, GamePadDPads.Up))
            {
                mimicState = Cell.CellType.Monk;
                mimicTimeLeft = TimeSpan.FromSeconds(5);
                maxSpeed = 80;
            }
            if (GamePadManager.IsDPadPressed(PlayerIndex.One, GamePadDPads.Right))
            {
                mimicState = Cell.CellType.Punk;
                mimicTimeLeft = TimeSpan.FromSeconds(5);
                maxSpeed = 80;
            }
            if (GamePadManager.IsDPadPressed(PlayerIndex.One, GamePadDPads.Down))
            {
                mimicState = Cell.CellType.Virus;
                mimicTimeLeft = TimeSpan.FromSeconds(5);
                maxSpeed = 80;
            }
            // Face and shoulder buttons recolor the virus by changing side, which Draw uses for
            // the tint; later checks win.
            if (GamePadManager.IsButtonPressed(PlayerIndex.One, GamePadButtons.A))
            {
                side = Cell.Side.green;
            }
            if (GamePadManager.IsButtonPressed(PlayerIndex.One, GamePadButtons.B))
            {
                side = Cell.Side.red;
            }
            if (GamePadManager.IsButtonPressed(PlayerIndex.One, GamePadButtons.RightShoulder))
            {
                side = Cell.Side.blue;
            }
            if (GamePadManager.IsButtonPressed(PlayerIndex.One, GamePadButtons.LeftShoulder))
            {
                side = Cell.Side.yellow;
            }
            // Indices follow the order InitSpriteSheets appends: 0 idle, 1 attack and 2 death for
            // the own form, then idle and attack pairs for Monk (3, 4), Punk (5, 6) and Skunk (7,
            // 8). They assume the base added no sheets first, which holds when the cell type is
            // Virus.
            switch (actionState)
            {
                case Cell.ActionState.Attack:
                    switch (mimicState)
                    {
                        case CellType.Monk:
                            currentSheet = 4;
                            break;
                        case CellType.Punk:
                            currentSheet = 6;
                            // Attacking as Punk triples maxSpeed; the trigger branch resets it to
                            // 80 on every frame without an attack.
                            maxSpeed = 240;
                            break;
                        case CellType.Skunk:
                            currentSheet = 8;
                            break;
                        case CellType.Virus:
                            currentSheet = 1;
                            break;
                    }
                    break;
                case ActionState.Death:
                    currentSheet = 2;
                    break;
                default:
                    switch (mimicState)
                    {
                        case CellType.Monk:
                            currentSheet = 3;
                            break;
                        case CellType.Punk:
                            currentSheet = 5;
                            break;
                        case CellType.Skunk:
                            currentSheet = 7;
                            break;
                        case CellType.Virus:
                                currentSheet = 0;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Attack sheets use 400-pixel frames and the rest 150-pixel frames, so attack animations
        /// draw larger around the same center.
        /// </summary>
        protected override void InitSpriteSheets()
       {
            base.InitSpriteSheets();
            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 150, 150));
            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusDefaultShortAttackSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 400, 400));
            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusDeathSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 150, 150));

            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusMimicMunkIdleSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 150, 150));
            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusMimicMunkAttackSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 400, 400));
            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusMimicPunkIdleSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 150, 150));
            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusMimicPunkAttackSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 400, 400));
            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusMimicSkunkIdleSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 150, 150));
            spriteSheets.Add(Game.Content.Load<Texture2D>(@"Images\VirusMimicSkunkAttackSheet"));
            spriteSheetRects.Add(Cell.GetSpriteSheetRects(spriteSheets.Last(), 400, 400));
        }

        /// <summary>
        /// The stick is skipped only when both axes are zero. Y is negated because the stick
        /// reports up as positive while screen Y grows downward. The virus turns a sixteenth of the
        /// remaining angle each frame, easing toward the stick, and Move runs every frame so
        /// earlier force keeps carrying it after release.
        /// </summary>
        protected override void UpdateMovement(GameTime gameTime)
        {
            Vector2 dir = GamePadManager.GetThumbstick(PlayerIndex.One, GamePadThumbSticks.Left);
            if (!(dir.Y == 0 && dir.X == dir.Y))
            {
                dir.Y *= -1;
                float angleDiff = AI.AI.AngleDiff(rotation, (float)Math.Atan2(dir.Y, dir.X));
                this.ApplyForce(dir, MoveForce);
                this.Rotate(angleDiff / 16f);
            }
            Move(gameTime.ElapsedGameTime.Milliseconds);
        }

        
        /// <summary>
        /// A dead virus stays dead, so UpdateMimicState can't take it out of Death before its
        /// death sheet has played and it is disposed.
        /// </summary>
        protected override void SetActionState(ActionState actionStateParam)
        {
            if (actionState != ActionState.Death)
                base.SetActionState(actionStateParam);
        }

        /// <summary>
        /// Same two-way contact damage as the base, in place of it. A kill sound plays only on the
        /// first transition of the other cell into Death.
        /// </summary>
        public override void CollideWith(CollidableGameNode other)
        {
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
                    if (actionState == Cell.ActionState.Attack)
                    {
                        if (otherCell.hp < 0)
                        {
                            // Checked before the setter runs, since afterwards the other cell is
                            // already in Death and repeat contacts would replay the sound.
                            if (otherCell.Action != ActionState.Death)
                                killSounds[rand.Next(0, killSounds.Count)].Play();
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

        /// <summary>
        /// Only the angle of dir is used, so each call adds exactly force to the vector's length:
        /// (0.3, 0) and (1, 0) both add 0.005 to X at MoveForce. A zero dir gives angle 0 and
        /// pushes along +X, which UpdateMovement avoids by skipping a centered stick.
        /// </summary>
        public void ApplyForce(Vector2 dir, float force)
        {
            float addAngle = (float)Math.Atan2(dir.Y, dir.X);
            directionalForce.X += force * (float)Math.Cos(addAngle);
            directionalForce.Y += force * (float)Math.Sin(addAngle);
        }

        /// <summary>
        /// time is in milliseconds. Each axis moves by force times time, then loses linearDamping
        /// times time of its value. Holding the stick one way at 16 ms per frame settles where the
        /// 0.005 added equals the damping loss, about 0.3125 before damping, which moves 5 pixels
        /// per frame.
        /// </summary>
        private void Move(float time)
        {
            float addX = 0, addY = 0;
            if (Math.Abs(directionalForce.X) > MinForce)
            {
                // displacement = dirForce * time
                addX = directionalForce.X * time;
                // reduce dirForce over time
                directionalForce.X -= directionalForce.X*linearDamping*time;
            }
            else
            {
                directionalForce.X = 0;
            }

            // same w/ Y
            if (Math.Abs(directionalForce.Y) > MinForce)
            {
                addY = directionalForce.Y * time;
                directionalForce.Y -= directionalForce.Y *linearDamping*time;
            }
            else
            {
                directionalForce.Y = 0;
            }

            // No translation when both components are zero, so the wrap logic runs only for an
            // actual step.
            if (!(addX == 0 && addY == 0))
            {
                Vector2 target = new Vector2(addX + position.X, addY + position.Y);
                // if we are aproaching the edge 
                if (moveArea.Contains((int)target.X, (int)target.Y))
                {
                    this.Translate(new Vector2(addX, addY));
                }
                else
                {
                    // Wrap by one full width or height, then translate by the difference from the
                    // current position. With a width of 1280, position.X 1278 and addX 5, target.X
                    // 1283 becomes 3 and the virus moves by -1275.
                    if (target.X > moveArea.Width)
                        target.X -= moveArea.Width;
                    if (target.Y > moveArea.Height)
                        target.Y -= moveArea.Height;
                    if (target.X < 0)
                        target.X += moveArea.Width;
                    if (target.Y < 0)
                        target.Y += moveArea.Height;
                    this.Translate(new Vector2(target.X - position.X, target.Y - position.Y));
                }
            }
        }
    }
}
