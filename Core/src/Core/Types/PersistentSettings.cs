/*
 * Stores the sound and music levels as a two-field semicolon string and parses them back.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Core.Types
{
    public class PersistentSettings : IStorable
    {
        #region Persistent Settings
        public float SoundLevel { get; set; }
        public float MusicLevel { get; set; }
        #endregion Persistent Settings

        #region IStorable Members

        /// <summary>
        /// Example: levels 0.5 and 0.8 encode as "0.5;0.8". Both Format and Parse use the current
        /// culture, so the decimal mark follows that culture.
        /// </summary>
        public string Encode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("{0};{1}", this.SoundLevel, this.MusicLevel));
            return sb.ToString();
        }

        public bool Decode(string str)
        {
            try
            {
                if (str == null)
                    return false;

                string[] elts = str.Split(';');
                // Exactly two tokens are required, so a trailing ';' or a third value makes Decode
                // return false without changing either level.
                if (elts.Length != 2)	// SoundLevel;MusicLevel
                    return false;

                // If the second parse throws, SoundLevel has already been changed before the catch
                // returns false.
                this.SoundLevel = float.Parse(elts[0]);
                this.MusicLevel = float.Parse(elts[1]);

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("PersistentSettings Decode():" + e.Message);
                return false;
            }
        }

        #endregion
    }
}
