// Stand-in for the XNA Framework 3.1 content pipeline, written from the project's calls: the
// types that a processor plug-in is handed by the host that imports the content.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentProcessorAttribute : Attribute
    {
    }

    public class ContentProcessorContext
    {
    }

    public abstract class ContentProcessor<TInput, TOutput>
    {
        public abstract TOutput Process(TInput input, ContentProcessorContext context);
    }
}

namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    public abstract class BitmapContent
    {
        private int width, height;

        protected BitmapContent(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int Width { get { return width; } }
        public int Height { get { return height; } }
    }

    /// <summary>
    /// Pixels stored row by row; a pixel outside the bitmap throws.
    /// </summary>
    public class PixelBitmapContent<T> : BitmapContent where T : struct
    {
        private T[] pixels;

        public PixelBitmapContent(int width, int height) : base(width, height)
        {
            pixels = new T[width * height];
        }

        public T GetPixel(int x, int y)
        {
            return pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, T value)
        {
            pixels[Index(x, y)] = value;
        }

        private int Index(int x, int y)
        {
            if (x < 0 || x >= Width || y < 0 || y >= Height)
                throw new ArgumentOutOfRangeException(x < 0 || x >= Width ? "x" : "y");
            return x + y * Width;
        }
    }

    public class Texture2DContent
    {
        private List<BitmapContent> mipmaps = new List<BitmapContent>();

        public List<BitmapContent> Mipmaps { get { return mipmaps; } }

        /// <summary>
        /// The stand-in has a single pixel format, so it converts nothing: every mipmap must
        /// already be of the requested type.
        /// </summary>
        public void ConvertBitmapType(Type newBitmapType)
        {
            foreach (BitmapContent bitmap in mipmaps)
                if (!newBitmapType.IsInstanceOfType(bitmap))
                    throw new NotSupportedException("Cannot convert " + bitmap.GetType().Name + " to " + newBitmapType.Name + ".");
        }
    }
}
