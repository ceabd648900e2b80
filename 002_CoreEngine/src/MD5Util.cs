using System.Security.Cryptography;
using System.Text;

namespace Core.Engine
{
    public class MD5Util
    {
        /// <summary>
        /// Returns the MD5 hash of the input's UTF-8 bytes as 32 lowercase hex digits.
        /// </summary>
        public static string getMd5Hash(string input)
        {
            byte[] data = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Says whether the input's MD5 hash equals the given hash, ignoring case.
        /// </summary>
        public static bool verifyMd5Hash(string input, string hash)
        {
            return string.Equals(getMd5Hash(input), hash, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
