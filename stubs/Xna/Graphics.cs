// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): renders nothing; prints a line for each frame that differs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend }

    public enum SpriteEffects { None }

    [Serializable]
    public struct Color
    {
        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255) { }

        public Color(byte r, byte g, byte b, byte a)
            : this()
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color DarkGray { get { return new Color(169, 169, 169); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
    }

    [Serializable]
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public Rectangle TitleSafeArea
        {
            get { return new Rectangle(X, Y, Width, Height); }
        }
    }

    public class GraphicsDevice
    {
        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height };
        }

        public Viewport Viewport { get; set; }

        /// <summary>
        /// Clears nothing here; XNA fills the back buffer with the color.
        /// </summary>
        public void Clear(Color color) { }
    }

    public class Texture2D
    {
        internal Texture2D(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        /// <summary>
        /// Every texture reports 64 by 64 here, whatever its image; XNA gives the loaded image's
        /// size.
        /// </summary>
        public int Width { get { return 64; } }
        public int Height { get { return 64; } }
    }

    public sealed class SpriteFont
    {
        private readonly int size;

        internal SpriteFont(int size)
        {
            this.size = size;
            LineSpacing = size;
            Characters = new ReadOnlyCollection<char>(Enumerable.Range(32, 95).Select(c => (char)c).ToList());
        }

        public int LineSpacing { get; set; }
        public ReadOnlyCollection<char> Characters { get; private set; }

        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            // Width is the longest line's character count times half the font size, height the
            // line count times LineSpacing: two lines of 2 and 3 characters at size 14 give 21 by
            // 28; XNA sums each glyph's width.
            return new Vector2(lines.Max(l => l.TrimEnd('\r').Length) * size / 2f, lines.Length * LineSpacing);
        }
    }

    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        public void Begin(SpriteBlendMode blendMode) { }
        public void End() { }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            // Records only the texture's name and corner for the frame printout; XNA renders the
            // sprite.
            Screen.Add(texture.Name, new Vector2(destinationRectangle.X, destinationRectangle.Y));
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Screen.Add(texture.Name, position);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            Screen.Add("\"" + text + "\"", position);
        }
    }

    /// <summary>
    /// The frame's draws; after each frame a line when they differ from the frame before.
    /// </summary>
    internal static class Screen
    {
        private static List<KeyValuePair<string, Vector2>> draws = new List<KeyValuePair<string, Vector2>>();
        private static List<string> previous = new List<string>();

        internal static void Reset()
        {
            draws.Clear();
            previous = new List<string>();
        }

        internal static void BeginFrame()
        {
            draws.Clear();
        }

        internal static void Add(string item, Vector2 position)
        {
            draws.Add(new KeyValuePair<string, Vector2>(item, position));
        }

        internal static void EndFrame(TimeSpan gameTime, bool snapshot)
        {
            List<string> items = draws.Select(d => d.Key).ToList();
            if (!items.SequenceEqual(previous))
            {
                StringBuilder line = new StringBuilder(gameTime.TotalSeconds.ToString("0.00", CultureInfo.InvariantCulture));
                for (int i = 0; i < items.Count; )
                {
                    int run = 1;
                    while (!items[i].StartsWith("\"") && i + run < items.Count && items[i + run] == items[i])
                    {
                        run++;
                    }
                    line.Append(' ').Append(items[i]);
                    if (run > 1)
                    {
                        line.Append(" x").Append(run);
                    }
                    i += run;
                }
                Console.Out.WriteLine(line);
                previous = items;
            }
            if (snapshot)
            {
                foreach (KeyValuePair<string, Vector2> draw in draws)
                {
                    Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} at {1:0.##},{2:0.##}", draw.Key, draw.Value.X, draw.Value.Y));
                }
            }
        }
    }
}
