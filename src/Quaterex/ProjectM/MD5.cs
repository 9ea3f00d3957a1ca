/*
 * Hashes text or bytes with MD5 and returns the 16-byte digest as 32 lowercase hex characters; the
 * string overloads differ only in how they encode text first.
 */
using System.Text;

namespace Quaterex.ProjectM
{
    /// <summary>
    /// Hex MD5 digests of strings, as the platforms' order signatures take them.
    /// </summary>
    public static class MD5
    {
        public static string getMd5StringByUTF8(string source)
        {
            return getMd5String(Encoding.UTF8.GetBytes(source));
        }

        public static string getMd5String(string source)
        {
            // Encoding.Default varies by platform, so non-ASCII text may hash differently here
            // than with the UTF-8 overload.
            return getMd5String(Encoding.Default.GetBytes(source));
        }

        public static string getMd5String(byte[] data)
        {
            var sb = new StringBuilder();
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(data))
                {
                    sb.Append(b.ToString("x2"));
                }
            }
            return sb.ToString();
        }
    }
}
