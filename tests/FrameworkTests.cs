/*
 * Runs the library's Game, ScreenManager, node lists, collision, gamepad manager, services and
 * particle system frame by frame, and checks them through two records. The first record is the
 * shared trace writer, whose lines carry frame numbers. The second is a log that the test's own
 * Screen and Node classes fill with each update, draw and dispose they receive. xUnit builds a new
 * instance for each test, so every test gets a fresh Game that has already run one frame.
 * XnaTrace.Writer is static: the constructor points it at this test's writer and Dispose clears
 * it. GamePadManager is used through static calls, so its test primes it with known states before
 * checking any edge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ValleRa.Framework;
using ValleRa.Framework.Collections;
using ValleRa.Framework.Collision;
using ValleRa.Framework.Input;
using ValleRa.Framework.Particle;
using Xunit;
using GamePadButtons = ValleRa.Framework.Input.GamePadButtons;
using GamePadThumbSticks = ValleRa.Framework.Input.GamePadThumbSticks;
using GamePadTriggers = ValleRa.Framework.Input.GamePadTriggers;

namespace Tests
{
    /// <summary>
    /// The library joined as the game joins it: a Game with a ScreenManager, screens added to it
    /// and nodes registered on a screen, run frame by frame through the stand-in.
    /// </summary>
    public class FrameworkTests : IDisposable
    {
        /// <summary>
        /// Holds every traced call; each line begins with its frame number and a space, which is
        /// the form Driver.Lines splits on.
        /// </summary>
        private readonly StringWriter trace = new StringWriter();
        /// <summary>
        /// Shared by every Screen and Node of this test, so the order of entries shows the order in
        /// which the manager and the lists call them.
        /// </summary>
        private readonly List<string> log = new List<string>();
        private readonly Game game = new Game();
        private readonly ScreenManager screens;

        public FrameworkTests()
        {
            XnaTrace.Writer = trace;
            new GraphicsDeviceManager(game);
            game.Content.RootDirectory = "Content";
            screens = new ScreenManager(game);
            // One frame is run before any test body, so the game has started and XnaTrace.Frame
            // already names a frame that tests can read lines from.
            game.RunOneFrame();
        }

        public void Dispose()
        {
            XnaTrace.Writer = null;
        }

        private void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                game.RunOneFrame();
        }

        /// <summary>
        /// Returns only that frame's lines, with the frame number removed.
        /// </summary>
        private List<string> Lines(int frame)
        {
            return Driver.Lines(trace, frame, frame);
        }

        /// <summary>
        /// Logs each call it receives and then passes it on to GameScreen. It adds itself to the
        /// manager with the given starting state, so creating one is enough to put it on top of the
        /// stack.
        /// </summary>
        private sealed class Screen : GameScreen
        {
            private readonly List<string> log;
            private readonly string name;

            public Screen(FrameworkTests test, string name, ScreenState state) : base(test.game)
            {
                log = test.log;
                this.name = name;
                State = state;
                test.screens.AddScreen(this);
            }

            public override void Update(GameTime gameTime)
            {
                log.Add("update " + name);
                base.Update(gameTime);
            }

            public override void Draw(GameTime gameTime)
            {
                log.Add("draw " + name);
                base.Draw(gameTime);
            }

            protected override void onDispose()
            {
                log.Add("dispose " + name);
                base.onDispose();
            }
        }

        /// <summary>
        /// Logs its update and draw without calling the base class, so only the list order is being
        /// checked. It is not registered here; each test registers it on a screen or list itself.
        /// </summary>
        private sealed class Node : DrawableGameNode
        {
            private readonly List<string> log;
            private readonly string name;

            public Node(FrameworkTests test, string name, int updateOrder, int drawOrder) : base(test.game, Vector2.Zero, 0, Vector2.One)
            {
                log = test.log;
                this.name = name;
                UpdateOrder = updateOrder;
                DrawOrder = drawOrder;
            }

            public override void Update(GameTime gameTime)
            {
                log.Add("update " + name);
            }

            public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
            {
                log.Add("draw " + name);
            }
        }

        /// <summary>
        /// A collidable node with one circle of the given radius centred on it. It registers itself
        /// on the screen, and it records each CollideWith call so a test can count how many
        /// contacts were reported.
        /// </summary>
        private sealed class Body : CollidableGameNode
        {
            public readonly List<CollidableGameNode> Hits = new List<CollidableGameNode>();

            public Body(Screen screen, float x, float y, float radius) : base(screen.Game, new Vector2(x, y), 0, Vector2.One)
            {
                attackZones = new[] { new BoundingCircle(Vector2.Zero, radius) };
                // The same array serves as both attack and hit zones, so two bodies meet when
                // their centres are closer than the sum of their radii.
                hitZones = attackZones;
                bounds = new BoundingRect(radius, radius);
                screen.Register(this);
            }

            public override void CollideWith(CollidableGameNode other)
            {
                Hits.Add(other);
            }
        }

        /// <summary>
        /// Copies the log and then empties it, so each assertion sees only the calls made since the
        /// previous one.
        /// </summary>
        private List<string> TakeLog()
        {
            List<string> taken = log.ToList();
            log.Clear();
            return taken;
        }

        [Fact]
        public void ScreenManagerUpdatesFromTheTopDrawsFromTheBottomAndRemovesAtTheNextUpdate()
        {
            Screen bottom = new Screen(this, "bottom", ScreenState.Active);
            Screen top = new Screen(this, "top", ScreenState.Active);
            Frames(1);
            // Updates run from the top screen down and draws from the bottom up.
            Assert.Equal(new[] { "update top", "update bottom", "draw bottom", "draw top" }, TakeLog());

            // With both flags set on the top screen, the manager goes no further down the stack,
            // so the bottom screen gets neither an update nor a draw.
            top.BlocksUpdate = true;
            top.BlocksDraw = true;
            Frames(1);
            Assert.Equal(new[] { "update top", "draw top" }, TakeLog());

            // Removal is queued: the screen is disposed at the start of the next frame, before any
            // screen updates.
            screens.RemoveScreen(top);
            Assert.Empty(log);
            Frames(1);
            Assert.Equal(new[] { "dispose top", "update bottom", "draw bottom" }, TakeLog());

            new Screen(this, "fading", ScreenState.TransitionOn);
            Frames(1);
            // The fading screen is drawn before the bottom one, because its draw goes to its own
            // target first; the trace shows that target cleared to opaque black, the back buffer
            // restored, and the frame's last draw being that target at 0,0. TransitionPosition
            // 0.008 is 1/125, one frame's step.
            Assert.Equal(new[] { "update fading", "update bottom", "draw fading", "draw bottom" }, TakeLog());
            List<string> lines = Lines(XnaTrace.Frame);
            Assert.Equal(new[] { "target -", "clear 0,0,0,255", "target back", "param TransitionPosition 0.008" },
                lines.Where(line => line.StartsWith("target") || line.StartsWith("clear") || line.StartsWith("param")));
            Assert.StartsWith("draw - pos 0,0 ", lines.Last());
        }

        [Fact]
        public void ScreenTransitionsOnToActiveAndOffToHidden()
        {
            Screen screen = new Screen(this, "screen", ScreenState.TransitionOn);
            // The transition takes 125 frames: after 124 the screen is still in TransitionOn, and
            // the 125th brings the position to exactly 1 and the state to Active.
            Frames(124);
            Assert.Equal(ScreenState.TransitionOn, screen.State);
            Frames(1);
            Assert.Equal(ScreenState.Active, screen.State);
            Assert.Equal(1f, screen.TransitionPosition);

            // Turning off goes the other way in the same 125 frames, ending in Hidden at position
            // 0.
            screen.State = ScreenState.TransitionOff;
            Frames(124);
            Assert.Equal(ScreenState.TransitionOff, screen.State);
            Frames(1);
            Assert.Equal(ScreenState.Hidden, screen.State);
            Assert.Equal(0f, screen.TransitionPosition);
        }

        [Fact]
        public void NodeListsFollowTheirOrdersAndApplyChangesAtTheNextUpdate()
        {
            Screen screen = new Screen(this, "screen", ScreenState.Active);
            Node first = new Node(this, "first", 2, 1);
            Node second = new Node(this, "second", 1, 2);
            screen.Register(first);
            screen.Register(second);
            Frames(1);
            // The screen's own update and draw come before its nodes'. Nodes update in rising
            // UpdateOrder (second is 1, first is 2) and draw in rising DrawOrder (first is 1,
            // second is 2).
            Assert.Equal(new[] { "update screen", "update second", "update first", "draw screen", "draw first", "draw second" }, TakeLog());

            // A disabled node leaves the update list but is still drawn; lowering second's
            // DrawOrder to 0 moves it ahead of first by the next frame.
            first.Enabled = false;
            second.DrawOrder = 0;
            Frames(1);
            Assert.Equal(new[] { "update screen", "update second", "draw screen", "draw second", "draw first" }, TakeLog());

            first.Enabled = true;
            // A disposed node leaves both lists.
            second.Dispose();
            Frames(1);
            Assert.Equal(new[] { "update screen", "update first", "draw screen", "draw first" }, TakeLog());

            UpdateList list = new UpdateList();
            GameTime time = new GameTime(TimeSpan.Zero);
            Node late = new Node(this, "late", 0, 0);
            // A node registered while disabled is held back until it is enabled, and the change
            // shows at the following Update.
            late.Enabled = false;
            list.Register(late);
            list.Update(time);
            Assert.Empty(TakeLog());
            late.Enabled = true;
            list.Update(time);
            Assert.Equal(new[] { "update late" }, TakeLog());
            // The toggle queued before UnRegister must not bring the node back, and neither must
            // toggles made after it, so the final Update calls nothing.
            late.Enabled = false;
            late.Enabled = true;
            list.UnRegister(late);
            late.Enabled = false;
            late.Enabled = true;
            list.Update(time);
            Assert.Empty(TakeLog());
        }

        [Fact]
        public void DrawListFollowsVisibility()
        {
            Screen screen = new Screen(this, "screen", ScreenState.Active);
            Node node = new Node(this, "node", 0, 0);
            screen.Register(node);
            // Toggling Enabled on a drawable node must not add it to the draw list a second time,
            // so it is drawn once per frame.
            node.Enabled = false;
            node.Enabled = true;
            Frames(1);
            Assert.Single(TakeLog(), line => line == "draw node");

            node.Visible = false;
            Frames(1);
            Assert.DoesNotContain("draw node", TakeLog());
            node.Visible = true;
            Frames(1);
            Assert.Single(TakeLog(), line => line == "draw node");

            // A node that is hidden when registered is not drawn until it becomes visible.
            Node hidden = new Node(this, "hidden", 0, 0);
            hidden.Visible = false;
            screen.Register(hidden);
            Frames(1);
            Assert.DoesNotContain("draw hidden", TakeLog());
            hidden.Visible = true;
            Frames(1);
            Assert.Single(TakeLog(), line => line == "draw hidden");
        }

        [Fact]
        public void NodesWhoseAttackZonesMeetCollideOnceEach()
        {
            Screen screen = new Screen(this, "screen", ScreenState.Active);
            // Left and right are 30 apart, under their summed radii of 40, so they meet; apart is
            // 70 from right, so it meets neither.
            Body left = new Body(screen, 100, 100, 20);
            Body right = new Body(screen, 130, 100, 20);
            Body apart = new Body(screen, 200, 100, 20);
            // A plain node placed exactly on apart, without the zones a Body sets, must not
            // produce a collision.
            screen.Register(new CollidableGameNode(game, new Vector2(200, 100), 0, Vector2.One));
            Frames(1);
            Assert.True(left.Collided);
            Assert.True(right.Collided);
            Assert.False(apart.Collided);
            // Each body gets exactly one call for the pair, although both of them take part in it.
            Assert.Equal(new[] { right }, left.Hits);
            Assert.Equal(new[] { left }, right.Hits);
            Assert.Empty(apart.Hits);
        }

        /// <summary>
        /// The world reaches from -100 to 900 and -100 to 700, so the tree splits at (400, 300),
        /// and its bottom right quarter, once full, at (650, 500).
        /// </summary>
        private Screen SplitWorld(out Body bottomRightLeaf)
        {
            // Five of the eight bodies lie in the bottom right quarter (x over 400, y over 300).
            // The returned body at (600, 450) falls in that quarter's top left part, left of 650
            // and above 500.
            Screen screen = new Screen(this, "screen", ScreenState.Active);
            new Body(screen, 150, 100, 10);
            new Body(screen, 600, 100, 10);
            new Body(screen, 150, 500, 10);
            bottomRightLeaf = new Body(screen, 600, 450, 10);
            new Body(screen, 800, 450, 10);
            new Body(screen, 600, 650, 10);
            new Body(screen, 800, 650, 10);
            new Body(screen, 500, 350, 10);
            return screen;
        }

        [Fact]
        public void NodeThatMovedIsRefiledAndItsContactSeen()
        {
            Body leaf;
            Screen screen = SplitWorld(out leaf);
            // The mover starts in the top left quarter, far from every other body.
            Body mover = new Body(screen, 150, 250, 30);
            Frames(1);
            Assert.Empty(mover.Hits);

            // The move brings it to (635, 450), 35 from the leaf at (600, 450), which is under 30
            // + 10, so they must meet once the mover has been moved to its new place in the tree.
            mover.Translate(new Vector2(485, 200));
            Frames(1);
            Assert.Equal(new[] { leaf }, mover.Hits);
            Assert.Equal(new[] { mover }, leaf.Hits);
        }

        [Fact]
        public void NodeWhoseOwnQueryFindsTheCollisionIsFlagged()
        {
            Body leaf;
            Screen screen = SplitWorld(out leaf);
            // At (635, 450) with radius 30 it spans x 605 to 665 and crosses the split at 650, yet
            // it is 35 from the leaf and must still find and report the contact.
            Body straddling = new Body(screen, 635, 450, 30);
            Frames(1);
            Assert.True(straddling.Collided);
            Assert.True(leaf.Collided);
            Assert.Equal(new[] { straddling }, leaf.Hits);
        }

        [Fact]
        public void GamePadManagerReportsEdgesOfEachPad()
        {
            // With the threshold at 0.5, the left trigger counts as up at 0.4 and as down at 0.6.
            GamePadManager.TriggerThreshold = 0.5f;
            GamePad.SetState(PlayerIndex.Two, null);
            // A default GamePadState counts as a disconnected pad here. The first Update records
            // it as the previous state, so the second Update's edges are measured against a known
            // state.
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            GamePadManager.Update();
            GamePad.SetState(PlayerIndex.One, new GamePadState(new Vector2(0.2f, 0), Vector2.Zero, 0.4f, 0, Buttons.A, Buttons.DPadUp));
            GamePadManager.Update();
            // WasConnected reports the change from the default state to a connected one on this
            // update.
            Assert.True(GamePadManager.WasConnected(PlayerIndex.One));
            Assert.False(GamePadManager.IsConnected(PlayerIndex.Two));
            Assert.True(GamePadManager.IsButtonPressed(PlayerIndex.One, GamePadButtons.A));
            Assert.True(GamePadManager.IsDPadPressed(PlayerIndex.One, GamePadDPads.Up));
            Assert.True(GamePadManager.IsDPadUp(PlayerIndex.One, GamePadDPads.Down));
            Assert.True(GamePadManager.IsTriggerUp(PlayerIndex.One, GamePadTriggers.Left));

            // A is still held, so it is down but not newly pressed. The stick moved from 0.2 to
            // 0.5 on X, a change of 0.3, and the trigger went from 0.4 to 0.6 across the
            // threshold, a change of 0.2.
            GamePad.SetState(PlayerIndex.One, new GamePadState(new Vector2(0.5f, 0.1f), Vector2.Zero, 0.6f, 0, Buttons.A));
            GamePadManager.Update();
            Assert.False(GamePadManager.IsButtonPressed(PlayerIndex.One, GamePadButtons.A));
            Assert.True(GamePadManager.IsButtonDown(PlayerIndex.One, GamePadButtons.A));
            Assert.True(GamePadManager.IsDPadReleased(PlayerIndex.One, GamePadDPads.Up));
            Assert.Equal(new Vector2(0.5f, 0.1f), GamePadManager.GetThumbstick(PlayerIndex.One, GamePadThumbSticks.Left));
            Assert.Equal(0.3f, GamePadManager.GetThumbstickChange(PlayerIndex.One, GamePadThumbSticks.Left).X, 5);
            Assert.True(GamePadManager.IsTriggerPressed(PlayerIndex.One, GamePadTriggers.Left));
            Assert.True(GamePadManager.IsTriggerDown(PlayerIndex.One, GamePadTriggers.Left));
            Assert.Equal(0.2f, GamePadManager.GetTriggerChange(PlayerIndex.One, GamePadTriggers.Left), 5);

            // Going back to the default state gives the release edges and the disconnect edge on
            // one update.
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            GamePadManager.Update();
            Assert.True(GamePadManager.IsButtonReleased(PlayerIndex.One, GamePadButtons.A));
            Assert.True(GamePadManager.IsButtonUp(PlayerIndex.One, GamePadButtons.A));
            Assert.True(GamePadManager.IsTriggerReleased(PlayerIndex.One, GamePadTriggers.Left));
            Assert.True(GamePadManager.WasDisconnected(PlayerIndex.One));
        }

        [Fact]
        public void ServicesAreAddedFetchedAndRemovedByType()
        {
            Assert.Same(screens, game.Services.GetService<ScreenManager>());
            // Services are keyed by type, so adding a second ScreenManager throws.
            Assert.Throws<ArgumentException>(() => game.Services.AddService(screens));
            game.Services.RemoveService<ScreenManager>();
            Assert.Null(game.Services.GetService<ScreenManager>());
        }

        [Fact]
        public void ParticlesAreDrawnUntilTheyRetireAndTheRingWraps()
        {
            ParticleSystemManager particles = new ParticleSystemManager(game, 4);
            game.Components.Add(particles);
            for (int i = 0; i < 4; i++)
                particles.AddParticle(Vector3.Zero, Vector3.UnitY);
            Frames(1);
            Assert.Contains("primitives PointList 0 3", Lines(XnaTrace.Frame));
            Assert.Contains("param ViewportHeight 600", Lines(XnaTrace.Frame));

            int start = XnaTrace.Frame;
            // Stops at the first frame that draws no primitives, or after 400 frames, so a
            // particle that never retires fails InRange instead of looping without end.
            while (Lines(XnaTrace.Frame).Any(line => line.StartsWith("primitives")) && XnaTrace.Frame < start + 400)
                Frames(1);
            Assert.InRange(XnaTrace.Frame - start, 299, 301);

            Frames(3);
            for (int i = 0; i < 4; i++)
                particles.AddParticle(Vector3.Zero, Vector3.UnitY);
            Frames(1);
            // After wrapping, the draw is split in two: one point from vertex 3, then two from
            // vertex 0.
            Assert.Equal(new[] { "primitives PointList 3 1", "primitives PointList 0 2" },
                Lines(XnaTrace.Frame).Where(line => line.StartsWith("primitives")));
        }

        [Fact]
        public void ParticleEffectGetsTheCamera()
        {
            game.Components.Add(new ParticleSystemManager(game, 4));
            // The effect parameters are read from the current frame's lines with no frame run
            // after Add, and they are compared through each matrix's text: a look-at from (0, 0,
            // -10) toward the origin with Y up, and an 800 by 600 perspective from 0.1 to 100.
            Assert.Contains("param View " + Matrix.CreateLookAt(Vector3.UnitZ * -10, Vector3.Zero, Vector3.UnitY), Lines(XnaTrace.Frame));
            Assert.Contains("param Projection " + Matrix.CreatePerspective(800, 600, 0.1f, 100), Lines(XnaTrace.Frame));
        }
    }
}
