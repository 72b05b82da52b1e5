using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CellWarzGame;
using CellWarzGame.Actors;
using CellWarzGame.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ValleRa.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives a CellGame, built as Program.Main builds it, frame by frame through the stand-in:
    /// pad one's state is set before the frames, and the trace is read back.
    /// </summary>
    sealed class Driver : IDisposable
    {
        public static readonly GamePadState Idle = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0);
        public readonly StringWriter Trace = new StringWriter();
        public readonly CellGame Game;

        public Driver()
        {
            XnaTrace.Writer = Trace;
            GamePad.SetState(PlayerIndex.One, Idle);
            Game = new CellGame();
        }

        public static GamePadState Press(params Buttons[] buttons)
        {
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        }

        public static GamePadState Stick(float x, float y, float trigger = 0)
        {
            return new GamePadState(new Vector2(x, y), Vector2.Zero, 0, trigger);
        }

        public void Hold(GamePadState state, int frames)
        {
            GamePad.SetState(PlayerIndex.One, state);
            for (int i = 0; i < frames && !Game.ExitRequested; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// A menu reads the pad on its 31st update and every 12th after, so a state held for 12
        /// frames from then on is read exactly once.
        /// </summary>
        public void MenuInput(GamePadState state)
        {
            Hold(state, 12);
        }

        /// <summary>
        /// Waits out a new menu's cooldown and picks story mode.
        /// </summary>
        public void StartRound()
        {
            Hold(Idle, 30);
            MenuInput(Press(Buttons.A));
        }

        public List<Cell> Cells
        {
            get { return Game.Services.GetService<ICellListService>().GetNearest(Vector2.Zero).Cast<Cell>().ToList(); }
        }

        public Cell Virus
        {
            get { return Cells.SingleOrDefault(c => c.cellType == Cell.CellType.Virus); }
        }

        /// <summary>
        /// The trace lines of the given frames, without their frame numbers.
        /// </summary>
        public List<string> Lines(int first, int last)
        {
            return Lines(Trace, first, last);
        }

        public static List<string> Lines(StringWriter trace, int first, int last)
        {
            return trace.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split(' ', 2))
                .Where(line => int.Parse(line[0]) >= first && int.Parse(line[0]) <= last)
                .Select(line => line[1]).ToList();
        }

        public List<string> Lines(int frame)
        {
            return Lines(frame, frame);
        }

        public void Dispose()
        {
            Game.Dispose();
            XnaTrace.Writer = null;
        }
    }
}
