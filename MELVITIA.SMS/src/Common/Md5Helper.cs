/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters, two per byte from the "x2" format; a null text throws from GetBytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace MELVITIA.Common
{
    public class Md5Helper
    {
        /// <summary>
        /// 文本(UTF-8)的MD5,32位小写十六进制
        /// </summary>
        public static string MSEncrypt(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
