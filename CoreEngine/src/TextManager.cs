/*
 * A drawable game component that keeps a list of Text objects and draws each visible one each
 * frame on the context's SpriteBatch. It wraps long strings into lines. A Text adds itself to the
 * static Global manager when it is created and removes itself when disposed. Its wrapped lines are
 * cached until its Data is set again.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Core.Types;

namespace Core.Engine {

public class TextManager : Microsoft.Xna.Framework.DrawableGameComponent {
   public static TextManager Global;
   private GameContext       gameContext;
   private List<Text>        texts_ = new List<Text>();

   public TextManager(GameContext context) : base(context.Game) {
      gameContext = context;
      // A high DrawOrder makes the text draw after components with lower DrawOrder values, so it
      // appears on top of them.
      base.DrawOrder = 100000;
      // The last manager constructed becomes Global; Text instances register with it, so one must
      // exist before any Text is created.
      Global = this;
   }

   public override void Update(GameTime gameTime) {
      base.Update(gameTime);
   }

   public override void Draw(GameTime gameTime) {
      base.Draw(gameTime);

      // The count is read once, before drawing; drawing goes through the shared SpriteBatch, so it
      // must run while that batch is between Begin and End.
      for (int i=0, l=texts_.Count;  i != l; i++) {
         Text t = texts_[i];
         if (t.Visible) {
            // Lines are worked out lazily, on the first draw after Data changes. Changing Pos or
            // Font does not clear the cache.
            if (t.lines_ == null) {
               CalculateLines(t);
            }
            var pos = t.Pos;
            foreach (string txt in t.lines_) {
               gameContext.SpriteBatch.DrawString(t.Font, txt, pos, t.Color);
               // Lines are stacked down the screen by the font's LineSpacing, starting at Pos.
               pos.Y += t.Font.LineSpacing;
            }
         }
      }
   }

   private void CalculateLines(Text t) {
      List<string> lines = new List<string>();
      string s = t.data_;
      // The width allowed is 1152 minus the start X, with a minimum of 320: Pos.X = 200 gives 952,
      // while Pos.X = 1000 gives 152, which is raised to 320.
      int maxWidth = (int)(1152f - t.Pos.X);
      if (maxWidth < 320) maxWidth = 320;
      while (s!="") {
         float adv = t.Font.MeasureString(s).X;
         if (adv > maxWidth) {
            // Estimates the break point from the ratio of widths: 100 characters measuring 1500
            // with a limit of 952 gives 100 * 952 / 1500 = 63.46, cast to 63.
            int spos = (int) (s.Length * maxWidth / adv);
            // At least 10 characters go on each line, so every pass shortens s.
            if (spos < 10) spos = 10;
            if (spos > s.Length) spos = s.Length;
            while (spos < s.Length && IsAlpha(s[spos])) spos++;
            while (spos < s.Length && !IsAlpha(s[spos])) spos++;
            // The break point first moves to the end of the current run of ASCII letters, then
            // past the following non-letters, so each line ends after its separators and the next
            // line starts at a letter.
            lines.Add(s.Substring(0,spos));
            s = s.Substring(spos);
         }
         else {
            lines.Add(s);
            s = "";
         }
      }
      t.lines_ = lines.ToArray();
   }

   public void RemoveAllText() {
      // Replaces the list; a later Dispose on an old Text finds nothing to remove in the new list.
      texts_ = new List<Text>(); // just create a new one.. garbage collector will handle it
   }

   public static bool IsAlpha(char ch) {
      return ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z';
   }

   #region factories and workers
   /// <summary>
   /// These overloads default to white and the CourierNew14 font; the new Text is already added to
   /// Global when it is returned.
   /// </summary>
   public Text NewText(string text, Vector2 pos) {
      return NewText(text, pos, Color.White, gameContext.Fonts["CourierNew14"]);
   }
   public Text NewText(string text, Vector2 pos, Color color) {
      return NewText(text, pos, color, gameContext.Fonts["CourierNew14"]);
   }
   public Text NewText(string text, Vector2 pos, Color color, SpriteFont font) {
      return new Text(text, pos, color, font);
   }
   internal void RemoveText(Text t) {
      texts_.Remove(t);
   }
   internal void AddText(Text t) {
      texts_.Add(t);
   }
   #endregion
}

public class Text : IDisposable {
   internal string data_;
   internal string[] lines_;
   public Vector2 Pos;
   public Color   Color;
   public SpriteFont Font;
   public bool Visible;

   public string Data {
      get {
         return data_;
      }
      set {
         data_  = value;
         // Clearing the cached lines makes the next Draw wrap the new string.
         lines_ = null;
      }
   }

   /// <summary>
   /// Removes the text from Global's list, which stops it from being drawn.
   /// </summary>
   public void Dispose() {
      TextManager.Global.RemoveText(this);
   }

   internal Text(string text, Vector2 pos, Color color, SpriteFont font) {
      // Registers with TextManager.Global first, so Global must be set or this throws.
      TextManager.Global.AddText(this);
      this.Data  = text;
      this.Pos   = pos;
      this.Color = color;
      this.Font  = font;
      this.Visible = true;
   }
}

} // namespace Core.Engine
