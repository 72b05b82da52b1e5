// Stand-in for the XNA Framework 3.1, written from the project's calls: loading content from the
// program's folder, and sound effects, which are traced rather than heard.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Reads &lt;program folder&gt;/&lt;RootDirectory&gt;/&lt;asset&gt;.&lt;ext&gt;: a .png for a Texture2D, a .wav for
    /// a SoundEffect and an .fx source for an Effect. The same name gives back the same object.
    /// </summary>
    public class ContentManager
    {
        private Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
        {
            RootDirectory = "";
        }

        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            object asset;
            if (!loadedAssets.TryGetValue(assetName, out asset))
            {
                string path = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName.Replace('\\', Path.DirectorySeparatorChar));
                if (typeof(T) == typeof(Texture2D))
                {
                    byte[] png = Read(assetName, path + ".png", "\u0089PNG");
                    asset = new Texture2D(assetName, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
                }
                else if (typeof(T) == typeof(SoundEffect))
                {
                    Read(assetName, path + ".wav", "RIFF");
                    asset = new SoundEffect(assetName);
                }
                else if (typeof(T) == typeof(Effect))
                    asset = new Effect(Encoding.UTF8.GetString(Read(assetName, path + ".fx", "")));
                else
                    throw new ContentLoadException("Cannot load " + assetName + " as " + typeof(T).Name + ".");
                loadedAssets[assetName] = asset;
            }
            return (T)asset;
        }

        private static byte[] Read(string assetName, string path, string signature)
        {
            if (!File.Exists(path))
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found: " + path);
            byte[] data = File.ReadAllBytes(path);
            if (data.Length < 24 || Encoding.Latin1.GetString(data, 0, signature.Length) != signature)
                throw new ContentLoadException("Error loading \"" + assetName + "\". Not a " + Path.GetExtension(path) + " file: " + path);
            return data;
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        private static float masterVolume = 1f;
        private string name;

        internal SoundEffect(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Scales the volume of every sound that plays, from 0 (silent) to 1 (full).
        /// </summary>
        public static float MasterVolume
        {
            get { return masterVolume; }
            set { masterVolume = value; }
        }

        public bool Play()
        {
            XnaTrace.Write("sound " + name + " volume " + XnaTrace.Format(masterVolume));
            return true;
        }
    }
}
