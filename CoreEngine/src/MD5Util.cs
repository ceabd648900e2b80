namespace Core.Engine
{
    /// <summary>
    /// Static helpers only; the class keeps no state between calls.
    /// </summary>
    public class MD5Util
    {
        /// <summary>
        /// Returns the input unchanged; hashing is not available on every platform.
        /// </summary>
        public static string getMd5Hash(string input)
        {
            return input;
        }

        /// <summary>
        /// Always reports the hash as matching the string.
        /// </summary>
        public static bool verifyMd5Hash(string input, string hash)
        {
            return true;
        }
    }
}
