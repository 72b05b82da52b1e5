/*
 * Checks that the collision map processor turns a one-mipmap Color texture into a map with one
 * bounds rectangle covering the whole bitmap, holding the same pixels, and that choosing a later
 * bounds rectangle shifts reads by its top-left corner.
 */
using CollisionPipelineExtension;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Graphics;
using ValleRa.Framework.Collision;
using Xunit;

namespace Tests
{
    public class CollisionMapProcessorTests
    {
        [Fact]
        public void ProcessedMapHoldsEachPixelAtItsOwnPlace()
        {
            PixelBitmapContent<Color> bitmap = new PixelBitmapContent<Color>(5, 3);
            for (int y = 0; y < 3; y++)
                for (int x = 0; x < 5; x++)
                    bitmap.SetPixel(x, y, new Color((byte)(x * 50), (byte)(y * 100), (byte)(x + y)));
            Texture2DContent texture = new Texture2DContent();
            texture.Mipmaps.Add(bitmap);

            CollisionMap map = new CollisionMapProcessor().Process(texture, new ContentProcessorContext());

            Assert.Equal(new[] { new Rectangle(0, 0, 5, 3) }, map.MapBounds);
            for (int y = 0; y < 3; y++)
                for (int x = 0; x < 5; x++)
                    Assert.Equal(bitmap.GetPixel(x, y), map.GetPixel(x, y));

            map.MapBounds.Add(new Rectangle(2, 1, 3, 2));
            map.CurrentMap = 1;
            // Map 1 starts at (2, 1), so reading (2, 1) lands on source pixel (2 + 2, 1 + 1) = (4,
            // 2).
            Assert.Equal(bitmap.GetPixel(4, 2), map.GetPixel(2, 1));
        }
    }
}
