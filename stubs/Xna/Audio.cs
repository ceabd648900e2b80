// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Audio): silent sound effects.
namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect
    {
        private static float masterVolume = 1f;

        internal SoundEffect() { }

        public static float MasterVolume
        {
            get { return masterVolume; }
            set { masterVolume = value; }
        }

        /// <summary>
        /// Plays no sound in this stub, unlike XNA.
        /// </summary>
        public bool Play()
        {
            return true;
        }

        public bool Play(float volume, float pitch, float pan)
        {
            return true;
        }
    }
}
