// String helpers of CyveTix: Encode turns a player id into a safe file name part (written from its callers).
using System.Security.Cryptography;
using System.Text;

namespace CyveTix.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The hex MD5 of the text: the same id gives the same name, with letters and digits only.
        /// </summary>
        public static string Encode(this string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
