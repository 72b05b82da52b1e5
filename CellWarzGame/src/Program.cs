/*
 * Entry point that creates one CellGame and runs it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using ValleRa;

namespace CellWarzGame
{
    internal static class Program
    {                
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns, even if Run throws.
            using (CellGame game = new CellGame())
                game.Run();
        }
    }
}
