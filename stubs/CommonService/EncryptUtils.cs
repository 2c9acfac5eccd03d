// Stand-in for the host's CommonService framework, which can't be had here: the MD5 signature.
using System.Security.Cryptography;
using System.Text;

namespace CommonService.Utils.Crypto
{
    public static class EncryptUtils
    {
        /// <summary>
        /// MD5 of the text's bytes in that encoding, as 32 lower-case hex digits.
        /// </summary>
        public static string SignMd5(Encoding encoding, string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (byte b in md5.ComputeHash(encoding.GetBytes(text)))
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
