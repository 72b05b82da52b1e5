/*
 * Plays the whole game from pad one through Driver and checks it by what the trace records:
 * textures drawn, effect parameters, sounds played and exit requests. Menu tests wait out the
 * 30-frame cooldown and then feed one input per 12-frame read. Round tests start story mode and
 * then change cells directly, setting hp, enemy, Action and position, before running frames and
 * reading each cell's new state or the frame's lines. Helper methods find textures by name in the
 * lines, read the menu highlight and volume bars, build AI cells with fixed ranges, and end a
 * round by killing the virus.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CellWarzGame.Actors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    public class GameTests
    {
        /// <summary>
        /// A story round gives each of these four AI sides five cells.
        /// </summary>
        private static readonly Cell.Side[] AiSides = { Cell.Side.blue, Cell.Side.green, Cell.Side.yellow, Cell.Side.red };

        private static bool Drawn(List<string> lines, string texture)
        {
            // The trailing space keeps a texture name from matching a longer name that begins the
            // same way.
            return lines.Any(line => line.StartsWith("draw " + texture + " "));
        }

        private static string Highlight(Driver driver)
        {
            // Exactly one highlight texture is drawn per menu frame; its name is the line's second
            // word.
            return driver.Lines(XnaTrace.Frame).Single(line => line.Contains("GUI_HILITE_")).Split(' ')[1];
        }

        private static int LitVolumeBars(Driver driver)
        {
            List<string> bars = driver.Lines(XnaTrace.Frame).Where(line => line.StartsWith(@"draw Menu\VOLUME_CELL_ON ")).ToList();
            // All eight volume bars are drawn in every frame of the panel; only the lit ones are
            // drawn in opaque white.
            Assert.Equal(8, bars.Count);
            return bars.Count(line => line.Contains(" color 255,255,255,255 "));
        }

        /// <summary>
        /// Kills the virus and runs until its round has been removed.
        /// </summary>
        private static void EndRoundByVirusDeath(Driver driver)
        {
            // Any hp below zero is enough. The loop is capped at 60 frames, so a round that never
            // ends fails the later asserts instead of hanging.
            driver.Virus.hp = -1;
            for (int i = 0; i < 60 && driver.Cells.Count > 0; i++)
                driver.Hold(Driver.Idle, 1);
        }

        private static Cell AiCell(Driver driver, Cell.Side side, float x, float y)
        {
            Cell cell = new Cell(driver.Game, side, Cell.Controler.AI, new Vector2(x, y), Cell.CellType.Monk);
            // For example, a cell 30 from its enemy is under toClose and moves from Chase to
            // Attack, while one about 1321 away, as in the chase test, is beyond toFar and goes
            // back to Wander.
            cell.toClose = 200;
            cell.toFar = 600;
            cell.Action = Cell.ActionState.Wander;
            return cell;
        }

        [Fact]
        public void StartShowsTheMainMenuFadingIn()
        {
            using (Driver driver = new Driver())
            {
                driver.Hold(Driver.Idle, 125);

                List<string> first = driver.Lines(1);
                foreach (string texture in new[] { @"Background\CWZ_MENU_BG", @"Menu\GUI_MAIN_MENU_CELL", @"Menu\GUI_TITLE", @"Menu\GUI_HILITE_1" })
                    Assert.True(Drawn(first, texture), texture);
                // 0.008 is 1/125 after the first frame, 124/125 is about 0.992 by frame 124, and
                // at frame 125 the screen is Active, so no transition parameter is set any more.
                Assert.Contains("param TransitionPosition 0.008", first);
                Assert.Contains(driver.Lines(124), line => line.StartsWith("param TransitionPosition 0.99"));
                Assert.DoesNotContain(driver.Lines(125), line => line.StartsWith("param"));
            }
        }

        [Fact]
        public void StickMovesTheHighlightAndWrapsAtBothEnds()
        {
            using (Driver driver = new Driver())
            {
                driver.Hold(Driver.Idle, 30);
                // Stick up moves to the previous item and wraps from item 1 to item 4; stick down
                // then goes 4 to 1 and 1 to 2.
                driver.MenuInput(Driver.Stick(0, 1));
                Assert.Equal(@"Menu\GUI_HILITE_4", Highlight(driver));
                driver.MenuInput(Driver.Stick(0, -1));
                Assert.Equal(@"Menu\GUI_HILITE_1", Highlight(driver));
                driver.MenuInput(Driver.Stick(0, -1));
                Assert.Equal(@"Menu\GUI_HILITE_2", Highlight(driver));
            }
        }

        [Fact]
        public void VolumePanelSetsTheLevelThatSoundsPlayAt()
        {
            using (Driver driver = new Driver())
            {
                driver.Hold(Driver.Idle, 30);
                driver.MenuInput(Driver.Stick(0, -1));
                driver.MenuInput(Driver.Press(Buttons.A));
                Assert.True(Drawn(driver.Lines(XnaTrace.Frame), @"Menu\GUI_VOLUME_CELL"));
                // The panel opens with 5 of its 8 bars lit, and one read of stick up raises the
                // level to 6.
                Assert.Equal(5, LitVolumeBars(driver));

                driver.MenuInput(Driver.Stick(0, 1));
                Assert.Equal(6, LitVolumeBars(driver));
                // Start closes the panel on the very next frame, without waiting for a 12-frame
                // menu read.
                driver.Hold(Driver.Press(Buttons.Start), 1);
                Assert.False(Drawn(driver.Lines(XnaTrace.Frame), @"Menu\GUI_VOLUME_CELL"));

                // Up held for 24 frames brings the highlight back to story mode, so the A that
                // follows starts a round.
                driver.Hold(Driver.Stick(0, 1), 24);
                driver.MenuInput(Driver.Press(Buttons.A));
                int pull = XnaTrace.Frame + 1;
                driver.Hold(Driver.Stick(0, 0, 1), 2);
                // The attack sound plays on the first frame of the pull at 6/8 = 0.75, the level
                // set in the panel.
                Assert.Contains(driver.Lines(pull), line => line.StartsWith(@"sound Sounds\Attack") && line.EndsWith(" volume 0.75"));

                EndRoundByVirusDeath(driver);
                driver.Hold(Driver.Idle, 30);
                driver.MenuInput(Driver.Stick(0, -1));
                driver.MenuInput(Driver.Press(Buttons.A));
                // The level outlives the round: the panel reopens with 6 bars lit.
                Assert.Equal(6, LitVolumeBars(driver));
                driver.MenuInput(Driver.Stick(0, -1));
                Assert.Equal(5, LitVolumeBars(driver));
            }
        }

        [Fact]
        public void StoryModeStartsARoundOfTwentyCellsAgainstTheVirus()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();

                List<Cell> cells = driver.Cells;
                // 26 = four AI sides times five cells, plus the virus and its five tail cells.
                Assert.Equal(26, cells.Count);
                foreach (Cell.Side side in AiSides)
                    Assert.Equal(5, cells.Count(c => c.side == side && c.controler == Cell.Controler.AI));
                Assert.Equal(new Vector2(460, 300), driver.Virus.Position);
                Assert.Equal(Cell.Side.virus, driver.Virus.side);
                Assert.Equal(5, cells.Count(c => c.cellType == Cell.CellType.Tail && c.side == Cell.Side.virus));
                Assert.True(Drawn(driver.Lines(XnaTrace.Frame), @"Background\CWZ_GamePlay_BG"));

                // The round began at frame 31; its first sound comes 3 to 6 s (188 to 376 frames) later.
                foreach (Cell cell in cells)
                    cell.hp = 1e6f;
                // The count is taken from the current frame, so the run ends exactly at frame 31 +
                // 376 = 407.
                driver.Hold(Driver.Idle, 31 + 376 - XnaTrace.Frame);
                List<string> sounds = driver.Lines(1, XnaTrace.Frame).Where(line => line.StartsWith("sound ")).ToList();
                Assert.NotEmpty(sounds);
                Assert.All(sounds, line => Assert.Matches(@"^sound Sounds\\(bubble[1-6]|owl) ", line));
                Assert.DoesNotContain(driver.Lines(1, 31 + 188), line => line.StartsWith("sound "));
            }
        }

        [Fact]
        public void VirusMovesAttacksMimicsAndChangesSideWithItsTailFollowing()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                Cell virus = driver.Virus;
                virus.hp = 1e6f;
                // Tail cells refer to the virus through enemy, which is how this one is found.
                Cell tail = driver.Cells.Single(c => c.controler == Cell.Controler.Tail && c.enemy == virus);

                // Each side of a contact takes one hit point off the other cell; a kill plays a
                // sound.
                driver.Hold(Driver.Stick(0, 0, 1), 1);
                // A point 75 units ahead along the virus's own x axis, carried into the world by
                // its transform, puts the victim right in front of it.
                Vector2 front = Vector2.Transform(new Vector2(75, 0), virus.World);
                Cell victim = AiCell(driver, Cell.Side.red, front.X, front.Y);
                victim.hp = 10;
                driver.Hold(Driver.Stick(0, 0, 1), 1);
                Assert.Equal(8, victim.hp);
                victim.hp = -1;
                // A victim whose hp is below zero goes into Death and plays one of the kill
                // sounds.
                driver.Hold(Driver.Stick(0, 0, 1), 1);
                Assert.Equal(Cell.ActionState.Death, victim.Action);
                Assert.Contains(driver.Lines(XnaTrace.Frame), line => Regex.IsMatch(line, @"^sound Sounds\\(burp|piggy|pop|slap|Death[12]) "));

                // From rotation 0, a stick down and right (π/4) turns the virus π/4/16 the short
                // way.
                driver.Hold(Driver.Stick(1, -1), 1);
                Assert.Equal(System.Math.PI / 64, virus.Rotation, 4);
                // Stick up lowers Y, which grows downward from 300; after the stick is released
                // the virus keeps drifting up for 10 more frames, and its tail stays 40 to 60
                // away.
                driver.Hold(Driver.Stick(0, 1), 30);
                Assert.True(virus.Position.Y < 299);
                Assert.True(virus.Rotation != 0);
                float y = virus.Position.Y;
                driver.Hold(Driver.Idle, 10);
                Assert.True(virus.Position.Y < y);
                Assert.InRange(Vector2.Distance(tail.Position, virus.Position), 40, 60);

                // The virus is placed at y = 0.5; moving on up past the top edge brings it back in
                // at the bottom, below 600.
                virus.Translate(new Vector2(0, 0.5f - virus.Position.Y));
                driver.Hold(Driver.Stick(0, 1), 20);
                Assert.True(virus.Position.Y > 600);

                int pull = XnaTrace.Frame + 1;
                driver.Hold(Driver.Stick(0, 0, 1), 5);
                Assert.Equal(Cell.ActionState.Attack, virus.Action);
                // Holding the trigger for five frames plays the attack sound only once.
                Assert.Single(driver.Lines(pull, XnaTrace.Frame), line => line.StartsWith(@"sound Sounds\Attack"));
                Assert.True(Drawn(driver.Lines(XnaTrace.Frame), @"Images\VirusDefaultShortAttackSheet"));

                driver.Hold(Driver.Press(Buttons.DPadLeft), 2);
                Assert.True(Drawn(driver.Lines(XnaTrace.Frame), @"Images\VirusMimicSkunkIdleSheet"));

                Buttons[] buttons = { Buttons.A, Buttons.B, Buttons.RightShoulder, Buttons.LeftShoulder };
                Cell.Side[] sides = { Cell.Side.green, Cell.Side.red, Cell.Side.blue, Cell.Side.yellow };
                // Each button sets the virus's side on the same frame it is pressed.
                for (int i = 0; i < buttons.Length; i++)
                {
                    driver.Hold(Driver.Press(buttons[i]), 1);
                    Assert.Equal(sides[i], virus.side);
                }
                driver.Hold(Driver.Idle, 1);
                // The tail is checked one frame after the last change and has taken the virus's
                // final side.
                Assert.Equal(Cell.Side.yellow, tail.side);
            }
        }

        [Fact]
        public void AiCellsWanderChaseAttackAndFlee()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                Cell hunter = AiCell(driver, Cell.Side.red, 1000, 600);
                Cell prey = AiCell(driver, Cell.Side.blue, 1030, 600);
                hunter.enemy = prey;
                hunter.Action = Cell.ActionState.Chase;

                driver.Hold(Driver.Idle, 1);
                // The prey is 30 away, under toClose (200), so the chase becomes an attack in one
                // frame, and the next frame takes hp off the prey.
                Assert.Equal(Cell.ActionState.Attack, hunter.Action);
                driver.Hold(Driver.Idle, 1);
                Assert.True(prey.hp < 100);

                prey.Dispose();
                // With hp 1, an enemy 100 away makes the hunter flee instead of chasing it.
                hunter.hp = 1;
                hunter.enemy = AiCell(driver, Cell.Side.green, 1100, 600);
                hunter.Action = Cell.ActionState.Chase;
                driver.Hold(Driver.Idle, 1);
                Assert.Equal(Cell.ActionState.Flee, hunter.Action);

                Cell chaser = AiCell(driver, Cell.Side.red, 50, 50);
                // The enemy is about 1321 away (1150 by 650), beyond toFar (600), so the chase is
                // dropped.
                chaser.enemy = AiCell(driver, Cell.Side.blue, 1200, 700);
                chaser.Action = Cell.ActionState.Chase;
                driver.Hold(Driver.Idle, 1);
                Assert.Equal(Cell.ActionState.Wander, chaser.Action);

                Cell wanderer = AiCell(driver, Cell.Side.yellow, 900, 650);
                // Capped at 100 frames; the wanderer must pick an enemy of another side and start
                // chasing it.
                for (int i = 0; i < 100 && wanderer.Action == Cell.ActionState.Wander; i++)
                    driver.Hold(Driver.Idle, 1);
                Assert.Equal(Cell.ActionState.Chase, wanderer.Action);
                Assert.NotEqual(wanderer.side, wanderer.enemy.side);
            }
        }

        [Fact]
        public void CellWhoseHpFallsBelowZeroPlaysItsDeathSheetAndIsRemoved()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                Cell cell = AiCell(driver, Cell.Side.red, 1100, 650);
                cell.hp = -1;
                driver.Hold(Driver.Idle, 1);
                // The death sheet is drawn on the next frame, and within 15 frames after that the
                // cell is gone from the cell list.
                Assert.True(Drawn(driver.Lines(XnaTrace.Frame), @"Images\MunkDeathSheet"));
                driver.Hold(Driver.Idle, 15);
                Assert.DoesNotContain(cell, driver.Cells);
            }
        }

        [Fact]
        public void AttackerDropsAnEnemyWhoseHpIsBelowZero()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                Cell hunter = AiCell(driver, Cell.Side.red, 1000, 600);
                hunter.enemy = AiCell(driver, Cell.Side.blue, 1045, 600);
                // An enemy whose hp is below zero is dropped, even one in reach, and the attacker
                // goes back to wandering.
                hunter.enemy.hp = -1;
                hunter.Action = Cell.ActionState.Attack;
                driver.Hold(Driver.Idle, 1);
                Assert.Equal(Cell.ActionState.Wander, hunter.Action);
            }
        }

        [Fact]
        public void WeakCellKeepsFleeingFromANearEnemy()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                Cell coward = AiCell(driver, Cell.Side.red, 1000, 600);
                coward.enemy = AiCell(driver, Cell.Side.blue, 1100, 600);
                // With hp 10 and the enemy 100 away to its right, under toClose, the cell keeps
                // fleeing and moves to lower X.
                coward.hp = 10;
                coward.Action = Cell.ActionState.Flee;
                driver.Hold(Driver.Idle, 3);
                Assert.Equal(Cell.ActionState.Flee, coward.Action);
                Assert.True(coward.Position.X < 1000);
            }
        }

        [Fact]
        public void RoundEndsWhenNoMonkIsLeft()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                foreach (Cell monk in driver.Cells.Where(c => c.cellType == Cell.CellType.Monk))
                    monk.Dispose();
                // Two frames after the last monk is removed, only the menu background is drawn.
                driver.Hold(Driver.Idle, 2);
                Assert.True(Drawn(driver.Lines(XnaTrace.Frame), @"Background\CWZ_MENU_BG"));
                Assert.False(Drawn(driver.Lines(XnaTrace.Frame), @"Background\CWZ_GamePlay_BG"));
            }
        }

        [Fact]
        public void DeadVirusPlaysItsDeathSheetAndEndsTheRound()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                // The virus keeps its frame when it switches sheets: kill it on its first frame.
                for (int i = 0; i < 12 && !driver.Lines(XnaTrace.Frame).Any(line => line.StartsWith(@"draw Images\VirusSheet ") && line.Contains(" src 0,0,")); i++)
                    driver.Hold(Driver.Idle, 1);
                // The next frame is the first frame that can show the death sheet.
                int death = XnaTrace.Frame + 1;
                EndRoundByVirusDeath(driver);
                Assert.Empty(driver.Cells);
                Assert.True(Drawn(driver.Lines(death, XnaTrace.Frame), @"Images\VirusDeathSheet"));
                driver.Hold(Driver.Idle, 1);
                Assert.True(Drawn(driver.Lines(XnaTrace.Frame), @"Background\CWZ_MENU_BG"));
            }
        }

        [Fact]
        public void StoryModeAfterARoundStartsAFreshRound()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                List<Cell> firstRound = driver.Cells;
                EndRoundByVirusDeath(driver);
                driver.StartRound();

                List<Cell> cells = driver.Cells;
                Assert.Equal(26, cells.Count);
                Assert.Empty(cells.Intersect(firstRound));
                // AI cells of the new round must not aim at cells left over from the last one.
                Assert.All(cells.Where(c => c.controler == Cell.Controler.AI), c => Assert.DoesNotContain(c.enemy, firstRound));
            }
        }

        [Fact]
        public void ExitItemQuits()
        {
            using (Driver driver = new Driver())
            {
                driver.Hold(Driver.Idle, 30);
                // Up from item 1 wraps to item 4, the exit item, and Start selects it like A.
                driver.MenuInput(Driver.Stick(0, 1));
                driver.MenuInput(Driver.Press(Buttons.Start));
                Assert.True(driver.Game.ExitRequested);
                // Running the game after exit was requested ends with "exit" as the trace's last
                // line.
                driver.Game.Run();
                Assert.Equal("exit", driver.Lines(XnaTrace.Frame).Last());
            }
        }

        [Fact]
        public void ReleasingBackQuitsFromARound()
        {
            using (Driver driver = new Driver())
            {
                driver.StartRound();
                // Holding Back does not quit; releasing it on the following frame does.
                driver.Hold(Driver.Press(Buttons.Back), 2);
                Assert.False(driver.Game.ExitRequested);
                driver.Hold(Driver.Idle, 1);
                Assert.True(driver.Game.ExitRequested);
            }
        }
    }
}
