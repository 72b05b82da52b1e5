// Stand-in for the XNA Framework 3.1, written from the project's calls: the graphics device,
// sprites and effects. It draws no pixels; it traces what would be drawn (see XnaTrace).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color }
    public enum SpriteBlendMode { AlphaBlend }
    public enum SpriteSortMode { Immediate }
    public enum SaveStateMode { None }
    public enum SpriteEffects { None }
    public enum PrimitiveType { PointList }
    public enum BlendFunction { Add }
    public enum CompareFunction { Greater }
    public enum SetDataOptions { NoOverwrite }
    public enum VertexElementFormat { Single, Vector3, Color }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Normal, Color, TextureCoordinate }

    [Flags]
    public enum BufferUsage
    {
        None = 0,
        WriteOnly = 1,
        Points = 2
    }

    public struct Color
    {
        private byte r, g, b, a;

        public Color(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(byte r, byte g, byte b) : this(r, g, b, 255)
        {
        }

        public byte R { get { return r; } }
        public byte G { get { return g; } }
        public byte B { get { return b; } }
        public byte A { get { return a; } }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color Violet { get { return new Color(238, 130, 238); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }

        /// <summary>
        /// XNA formats a color as {R:255 G:0 B:0 A:255}; this stub gives 255,0,0,255, which is what
        /// the trace lines contain.
        /// </summary>
        public override string ToString()
        {
            return r + "," + g + "," + b + "," + a;
        }
    }

    /// <summary>
    /// Only the size of the image is known; Name is the asset it was loaded from, if any.
    /// </summary>
    public class Texture2D
    {
        private string name;
        private int width, height;

        internal Texture2D(string name, int width, int height)
        {
            this.name = name;
            this.width = width;
            this.height = height;
        }

        public string Name { get { return name; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
    }

    public class RenderTarget2D
    {
        private Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            texture = new Texture2D(null, width, height);
        }

        public Texture2D GetTexture()
        {
            return texture;
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; internal set; }
        public int BackBufferHeight { get; internal set; }
    }

    public struct Viewport
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public Rectangle TitleSafeArea { get { return new Rectangle(0, 0, Width, Height); } }
    }

    public class RenderState
    {
        public bool PointSpriteEnable { get; set; }
        public float PointSizeMax { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public bool AlphaTestEnable { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }

    public class VertexStream
    {
        /// <summary>
        /// Binds nothing, whereas XNA makes the buffer the source of that stream for later draws.
        /// </summary>
        public void SetSource(DynamicVertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
        }
    }

    /// <summary>
    /// Keeps no data, but refuses writes that fall outside the buffer, as the card would.
    /// </summary>
    public class DynamicVertexBuffer
    {
        private int sizeInBytes;

        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
            this.sizeInBytes = sizeInBytes;
        }

        /// <summary>
        /// Always false; in XNA a dynamic buffer's content can be lost with the device, after which
        /// this turns true.
        /// </summary>
        public bool IsContentLost { get { return false; } }

        /// <summary>
        /// Keeps nothing and checks nothing, whereas XNA copies the array into the buffer.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where T : struct
        {
            if (offsetInBytes < 0 || startIndex < 0 || elementCount < 0 || startIndex + elementCount > data.Length
                || offsetInBytes + elementCount * vertexStride > sizeInBytes)
                throw new ArgumentOutOfRangeException("elementCount", "The data does not fit the vertex buffer.");
        }
    }

    public class GraphicsDevice
    {
        private PresentationParameters presentationParameters = new PresentationParameters();
        private Viewport viewport;
        private Texture2D[] textures = new Texture2D[16];
        private VertexStream[] vertices = { new VertexStream() };
        private RenderState renderState = new RenderState();

        internal GraphicsDevice(int width, int height)
        {
            Reset(width, height);
        }

        internal void Reset(int width, int height)
        {
            presentationParameters.BackBufferWidth = width;
            presentationParameters.BackBufferHeight = height;
            viewport.Width = width;
            viewport.Height = height;
        }

        public PresentationParameters PresentationParameters { get { return presentationParameters; } }
        public Viewport Viewport { get { return viewport; } }
        public Texture2D[] Textures { get { return textures; } }
        public VertexStream[] Vertices { get { return vertices; } }
        public RenderState RenderState { get { return renderState; } }
        public VertexDeclaration VertexDeclaration { get; set; }

        /// <summary>
        /// Clear, SetRenderTarget and DrawPrimitives only write a trace line; XNA would clear the
        /// target, switch it and draw from the bound vertices.
        /// </summary>
        public void Clear(Color color)
        {
            XnaTrace.Write("clear " + color);
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            XnaTrace.Write("target " + (renderTarget == null ? "back" : AssetName(renderTarget.GetTexture())));
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            XnaTrace.Write("primitives " + primitiveType + " " + startVertex + " " + primitiveCount);
        }

        internal static string AssetName(Texture2D texture)
        {
            return texture.Name ?? "-";
        }
    }

    public class SpriteBatch
    {
        private bool begun;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (begun)
                throw new InvalidOperationException("End must be called before Begin is called again.");
            begun = true;
        }

        public void End()
        {
            if (!begun)
                throw new InvalidOperationException("Begin must be called before End.");
            begun = false;
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            Draw(texture, position, null, color, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Draw(texture, position, sourceRectangle, color, rotation, origin, new Vector2(scale, scale), effects, layerDepth);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            if (!begun)
                throw new InvalidOperationException("Begin must be called before Draw.");
            XnaTrace.Write("draw " + GraphicsDevice.AssetName(texture) + " pos " + position + " src " + (sourceRectangle.HasValue ? sourceRectangle.Value.ToString() : "-")
                + " color " + color + " rot " + XnaTrace.Format(rotation) + " origin " + origin + " scale " + scale);
        }
    }

    public class EffectParameter
    {
        private string name;

        internal EffectParameter(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Each overload only writes the value to the trace; XNA stores it in the effect.
        /// </summary>
        public void SetValue(float value)
        {
            XnaTrace.Write("param " + name + " " + XnaTrace.Format(value));
        }

        public void SetValue(int value)
        {
            XnaTrace.Write("param " + name + " " + value);
        }

        public void SetValue(Matrix value)
        {
            XnaTrace.Write("param " + name + " " + value);
        }
    }

    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal void Add(string name)
        {
            parameters[name] = new EffectParameter(name);
        }

        /// <summary>
        /// Null for a name that the effect does not declare.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                parameters.TryGetValue(name, out parameter);
                return parameter;
            }
        }
    }

    public class EffectPass
    {
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectTechnique
    {
        private List<EffectPass> passes = new List<EffectPass>();

        public List<EffectPass> Passes { get { return passes; } }
    }

    /// <summary>
    /// Built from an HLSL source: the variables declared outside any braces are its parameters,
    /// and the passes of its first technique are its current technique's passes.
    /// </summary>
    public class Effect
    {
        private EffectParameterCollection parameters = new EffectParameterCollection();
        private EffectTechnique currentTechnique = new EffectTechnique();

        /// <summary>
        /// XNA builds an effect from compiled code and reflects all its parameters; here source
        /// lines are scanned, and only a declaration of a listed type at brace depth 0, with its
        /// name followed by :, ; or =, becomes one: float4x4 World : WORLD; adds World, while
        /// float4 Lights[4]; adds nothing. A line such as technique T { raises the depth by one.
        /// </summary>
        internal Effect(string source)
        {
            int depth = 0;
            foreach (string line in source.Split('\n'))
            {
                Match declaration = Regex.Match(line, @"^\s*(?:uniform\s+)?(?:float\w*|int|bool|texture|sampler\w*)\s+(\w+)\s*[:;=]");
                if (depth == 0 && declaration.Success)
                    parameters.Add(declaration.Groups[1].Value);
                depth += line.Split('{').Length - line.Split('}').Length;
            }
            // Only the first technique whose pass bodies hold no braces of their own is matched;
            // if none fits, Value is empty and the effect has no passes.
            Match technique = Regex.Match(source, @"\btechnique\s+\w+\s*\{(?:[^{}]|\{[^{}]*\})*\}");
            foreach (Match pass in Regex.Matches(technique.Value, @"\bpass\s+\w+"))
                currentTechnique.Passes.Add(new EffectPass());
        }

        public EffectParameterCollection Parameters { get { return parameters; } }
        public EffectTechnique CurrentTechnique { get { return currentTechnique; } }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }
}
