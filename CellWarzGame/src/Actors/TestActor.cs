/*
 * Runs a gamepad-driven test actor: the left stick's vertical axis adds a linear force and its
 * horizontal axis adds torque. Each Update applies both over the elapsed milliseconds, then damps
 * them. Forces build up across frames in directionalForce and torque and decay toward zero,
 * snapping to zero below MinForce. The constructor registers the actor with the play screen
 * service, so that service must already exist.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ValleRa.Framework;
using ValleRa.Framework.Input;
using CellWarzGame.Screens;

namespace CellWarzGame.Actors {
    public class TestActor : DrawableGameNode {
        const float MinForce = 0.0001f;
        const float MoveForce = 0.005f;
        const float TorqueForce = 0.005f;

        private float speed = 80.0f;
        private Texture2D spriteSheet;
        protected float angularDamping;
        protected float linearDamping;
        protected Vector2 directionalForce;
        protected float torque;

        public float AngularDamping { get { return angularDamping; } set { angularDamping = value; } }
        public float LinearDamping { get { return linearDamping; } set { linearDamping = value; } }
        public Vector2 DirectionalForce { get { return directionalForce; } set { directionalForce = value; } }
        public float Torque { get { return torque; } set { torque = value; } }

        public TestActor(Game game) : base(game, new Vector2(400, 300), 0, Vector2.One) {
            this.Game.Services.GetService<IPlayScreenService>().Register(this);
            spriteSheet = base.Game.Content.Load<Texture2D>("Test\\test_ship");
            LinearDamping = 0.001f;
            AngularDamping = 0.005f;
            directionalForce = new Vector2(0, 0);
            torque = 0;
        }


        public override void Update(GameTime gameTime) {
            Vector2 Dir = GamePadManager.GetThumbstick(PlayerIndex.One, GamePadThumbSticks.Left);

            if (Dir.Y != 0) {
                // Only the sign of Dir.Y matters: ApplyForce adds MoveForce along the unit
                // direction, so a light tilt pushes as hard as a full one.
                ApplyForce(new Vector2(0, Dir.Y), MoveForce);
            }

            if (Dir.X != 0) {
                ApplyTorque(Dir.X * TorqueForce);
            }

            // Time is passed in milliseconds, so the damping rates are per millisecond.
            Move(gameTime.ElapsedGameTime.Milliseconds);
        }


        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            // The origin is at the sprite centre, so position marks the centre and rotation pivots
            // there.
            spriteBatch.Draw(spriteSheet, position, null, Color.White, rotation, new Vector2(spriteSheet.Width / 2, spriteSheet.Height / 2), size, SpriteEffects.None, 0);
        }


        public void ApplyForce(Vector2 dir, float force) {
            float nextAngle = (float)Math.Atan2(dir.Y, dir.X);

            // Adds force along the unit direction of dir regardless of its length.
            directionalForce.X += force * (float)Math.Cos(nextAngle);
            directionalForce.Y += force * (float)Math.Sin(nextAngle);
        }


        public void ApplyTorque(float torque) {
            this.torque += torque;
        }

        /// <summary>
        /// Torque is applied as a per-call rotation amount, while torque and force both decay by
        /// the factor (1 − damping × time). With torque 0.005, angularDamping 0.005 and 16 ms,
        /// torque becomes 0.005 × 0.92 = 0.0046.
        /// </summary>
        private void Move(float time) {
            float x = 0;
            float y = 0;

            if (Math.Abs(torque) > MinForce) {
                Rotate(torque);
                torque = torque - torque * angularDamping * time;
            } else {
                torque = 0;
            }

            if (Math.Abs(directionalForce.X) > MinForce) {
                x = directionalForce.X * time;
                directionalForce.X = directionalForce.X - directionalForce.X * linearDamping * time;
            } else {
                directionalForce.X = 0;
            }

            if (Math.Abs(directionalForce.Y) > MinForce) {
                y = directionalForce.Y * time;
                directionalForce.Y = directionalForce.Y - directionalForce.Y * linearDamping * time;
            } else {
                directionalForce.Y = 0;
            }

            // The displacement is transformed by World, and Translate receives Position minus the
            // result. The step is skipped when both axes are zero.
            if (x != 0 || y != 0) {
                Translate(Position - Vector2.Transform(new Vector2(x, y), World));
            }
        }
    }
}
