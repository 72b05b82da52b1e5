/*
 * Spawns cells into the static game, which must be assigned before any call, and gives each one
 * random spacing thresholds. Cells can be spawned one at a time, in bulk of one type, or in bulk
 * with randomly mixed types, at uniform random points inside a rectangle.
 */
using Microsoft.Xna.Framework;
using System;
using System.Diagnostics;

namespace CellWarzGame.Actors {
    static class CellFactory {
        private static Microsoft.Xna.Framework.Game currentGame;
        public static Microsoft.Xna.Framework.Game game { get { return currentGame; } set { currentGame = value; } }


        public static void CreateCell(Cell.Side side, Cell.Controler controler, Cell.CellType cellType, Vector2 position) {
            Debug.Assert(game != null, "Game is null");

            Cell cell = new Cell(game, side, controler, position, cellType);
            // toClose falls in [100, 300) and toFar in [500, 800), so a cell's friend-pulling
            // distance always exceeds its friend-pushing one.
            cell.toClose   = (float)(rand.NextDouble() * 200) + 100;
            cell.toFar = (float)(rand.NextDouble() * 300) + 500;
        }


        public static void CreateCells(int count, Cell.Side side, Cell.Controler controler, Cell.CellType cellType, Rectangle area) {
            for (int i = 0; i < count; i++) {
                CreateCell(side, controler, cellType, new Vector2(area.X + area.Width * (float)rand.NextDouble(), area.Y + area.Height * (float)rand.NextDouble()));
            }
        }


        public static void CreateCells(int count, Cell.Side side, Cell.Controler controler, Rectangle area) {
            for (int i = 0; i < count; i++) {
                Cell.CellType type;
                // Two independent draws give Monk about 33%, Punk about 0.67 × 0.66 ≈ 44%, and
                // Skunk the remaining ≈ 23%.
                if (rand.NextDouble() < 0.33) type = Actors.Cell.CellType.Monk;
                else if (rand.NextDouble() < 0.66) type = Actors.Cell.CellType.Punk;
                else type = Actors.Cell.CellType.Skunk;

                CreateCell(side, controler, type, new Vector2(area.X + area.Width * (float)rand.NextDouble(), area.Y + area.Height * (float)rand.NextDouble()));
            }
        }


        private static Random rand = new Random();
    }
}
