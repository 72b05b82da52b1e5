/*
 * Loads sample.bmp from the program's folder and prints the collision map built from it. ImportBmp
 * parses the BMP header and pixels into a Texture2DContent holding one Color mipmap. Main hands
 * that texture to CollisionMapProcessor.Process with an empty context, then writes the map's size,
 * TopLeft and each pixel, row by row.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using CollisionPipelineExtension;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Graphics;
using ValleRa.Framework.Collision;

namespace CollisionMapExample
{
    /// <summary>
    /// Does the content pipeline's part for CollisionMapProcessor: imports the image beside it and
    /// hands it to Process, then prints the map.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Reads an uncompressed 24-bit BMP, whose rows are stored bottom up, padded to 4 bytes,
        /// with each pixel as blue, green, red.
        /// </summary>
        static Texture2DContent ImportBmp(string path)
        {
            byte[] file = File.ReadAllBytes(path);
            // Header fields are little-endian: the offset of the pixel data is at byte 10, the
            // width at 18 and the height at 22.
            int pixels = BinaryPrimitives.ReadInt32LittleEndian(file.AsSpan(10));
            int width = BinaryPrimitives.ReadInt32LittleEndian(file.AsSpan(18));
            int height = BinaryPrimitives.ReadInt32LittleEndian(file.AsSpan(22));
            // Byte 28 holds the bits per pixel, and byte 30 is the low byte of the compression
            // field, which is zero for uncompressed data.
            if (file[0] != 'B' || file[1] != 'M' || BinaryPrimitives.ReadInt16LittleEndian(file.AsSpan(28)) != 24 || file[30] != 0)
                throw new InvalidDataException(path + " is not an uncompressed 24-bit BMP.");

            PixelBitmapContent<Color> bitmap = new PixelBitmapContent<Color>(width, height);
            // Each stored row is padded to a multiple of 4 bytes: width 5 gives 15 bytes, which
            // (15 + 3) & ~3 rounds up to 16.
            int stride = (width * 3 + 3) & ~3;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Rows are stored bottom up, so y = 0 reads the last stored row.
                    int i = pixels + (height - 1 - y) * stride + x * 3;
                    bitmap.SetPixel(x, y, new Color(file[i + 2], file[i + 1], file[i]));
                }
            }
            Texture2DContent texture = new Texture2DContent();
            texture.Mipmaps.Add(bitmap);
            return texture;
        }

        static void Main()
        {
            Texture2DContent texture = ImportBmp(Path.Combine(AppContext.BaseDirectory, "sample.bmp"));
            CollisionMap map = new CollisionMapProcessor().Process(texture, new ContentProcessorContext());

            Console.WriteLine("Width: " + map.Width);
            Console.WriteLine("Height: " + map.Height);
            Console.WriteLine("TopLeft: " + map.TopLeft);
            for (int y = 0; y < map.Height; y++)
                for (int x = 0; x < map.Width; x++)
                    Console.WriteLine("Pixel (" + x + ", " + y + "): " + map.GetPixel(x, y));
        }
    }
}
