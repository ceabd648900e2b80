// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Content): blank placeholders for art and sound, XmlSerializer for the rest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, string.Empty) { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (!loaded.TryGetValue(assetName, out asset))
            {
                asset = Read<T>(assetName);
                loaded.Add(assetName, asset);
            }
            return (T)asset;
        }

        private object Read<T>(string assetName)
        {
            // XNA reads compiled .xnb files; here art, fonts and sound are blank placeholders made
            // from the asset name, and other types are read from XML below.
            if (typeof(T) == typeof(Texture2D))
            {
                return new Texture2D(assetName);
            }
            if (typeof(T) == typeof(SpriteFont))
            {
                // Font size comes from the trailing digits of the name.
                Match size = Regex.Match(assetName, @"\d+$");
                if (!size.Success)
                {
                    throw new ContentLoadException("Error loading \"" + assetName + "\". A font's asset name ends with its size.");
                }
                return new SpriteFont(int.Parse(size.Value));
            }
            if (typeof(T) == typeof(SoundEffect))
            {
                return new SoundEffect();
            }
            if (typeof(T) == typeof(Song))
            {
                return new Song(assetName);
            }
            string file = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName.Replace('\\', '/') + ".xml");
            if (!File.Exists(file))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
            }
            using (FileStream stream = File.OpenRead(file))
            {
                return new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
