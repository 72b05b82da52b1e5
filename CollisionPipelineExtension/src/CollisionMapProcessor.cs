using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using ValleRa.Framework.Collision;

namespace CollisionPipelineExtension
{
    [ContentProcessor]
    public class CollisionMapProcessor : ContentProcessor<Texture2DContent, CollisionMap>
    {
        public override CollisionMap Process(Texture2DContent input, ContentProcessorContext context)
        {
            // Convert Texture2DContent's maps to make them colored as they should.
            input.ConvertBitmapType(typeof(PixelBitmapContent<Color>));

            // Get an access to the map data with its colors.
            var map = (PixelBitmapContent<Color>)input.Mipmaps[0];
            // Only mipmap 0 is read, so the map uses the image at full size.
            var width = map.Width;
            var height = map.Height;
            var colors = new Color[width * height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Index x + width * y stores pixels row by row even though the loops walk
                    // columns; with width 4, pixel (1, 2) lands at 9.
                    colors[x + width * y] = map.GetPixel(x, y);
                }
            }

            // Create a CollisionMap and fill out all required fields.
            var c = new CollisionMap();
            c.Pixels = colors;
            c.SheetWidth = width;
            // One rectangle covering the whole image, starting at the origin, is added as the
            // map's bounds.
            c.MapBounds.Add(new Rectangle(0, 0, width, height));

            return c;
        }
    }
}
