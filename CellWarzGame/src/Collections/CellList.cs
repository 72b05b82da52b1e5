/*
 * Keeps the set of registered nodes, publishes it as ICellListService and answers distance queries
 * with a freshly sorted copy. Nodes leave the set when they are disposed.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using ValleRa.Framework;

namespace CellWarzGame.Collections
{
    public interface ICellListService
    {
        IList<DrawableGameNode> GetNearest(Vector2 position);
        void Register(DrawableGameNode node);
    }

    public class CellList : HashSet<DrawableGameNode>, ICellListService
    {
        Game game;

        public CellList(Game game)
        {
            this.game = game;
            game.Services.AddService(typeof(ICellListService), this);
        }

        public IList<DrawableGameNode> GetNearest(Vector2 position)
        {
            List<DrawableGameNode> copy = new List<DrawableGameNode>();   
            CellDistanceComparer comp = new CellDistanceComparer(position);

            // Sorting a new list leaves the set untouched and gives each caller its own list, at
            // the cost of a full copy and sort per call.
            copy.AddRange(this);   
            copy.Sort(comp);

            return copy;
        }

        public void Register(DrawableGameNode node)
        {
            node.Disposed += new EventHandler(node_Disposed);
            this.Add(node);
        }

        void node_Disposed(object sender, EventArgs e)
        {
            // Runs from a node's Disposed event, so disposed nodes drop out of later queries.
            this.Remove((DrawableGameNode)sender);
        }


    }
}
