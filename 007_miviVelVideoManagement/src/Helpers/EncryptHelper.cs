using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace miviVel.Video.Management.Helpers
{
    public static class EncryptHelper
    {
        #region 自定义加密解密  
        /// <summary>
        /// 自定义字符加密  
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Encode(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return string.Empty;
            // Each character is moved up by 8 (t + 10 - 2), so "AB" (65, 66) becomes "IJ" (73,
            // 74). Whitespace-only input returns empty instead of being shifted.
            var str2 = str.Cast<char>().Aggregate("", (current, t) => current + ((char)(t + 10 - 2)).ToString());
            return str2;
        }
        /// <summary>
        /// 自定义字符解密  
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Decode(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return string.Empty;
            // The exact inverse of Encode: each character moves down by 8, so Decode(Encode(s))
            // returns s for any non-blank s.
            var str2 = str.Cast<char>().Aggregate("", (current, t) => current + ((char)(t - 10 + 2)).ToString());
            return str2;
        }
        #endregion
        #region SHA256 加密

        /// <summary>
        /// Sha256 加密
        /// </summary>
        public static string ToSHA256(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return string.Empty;
            var bytes = Encoding.UTF8.GetBytes(str);
            // The 32-byte digest becomes 64 lowercase hex characters, two per byte via the x2
            // format.
            var hash = SHA256.Create().ComputeHash(bytes);
            StringBuilder builder = new StringBuilder();
            foreach (var b in hash)
            {
                builder.AppendFormat("{0:x2}", b);
            }
            return builder.ToString();
        }
        #endregion

        #region MD5 加密

        /// <summary>
        /// MD5加密
        /// </summary>
        public static string ToMD5(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return string.Empty;
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] t = Encoding.UTF8.GetBytes(str);
            // The 16-byte digest becomes 32 lowercase hex characters. VideoInfoManager names its
            // record and temp files with this value, so changing the output format would stop it
            // finding files it wrote earlier.
            byte[] md5Data = md5.ComputeHash(t);
            md5.Clear();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < md5Data.Length; i++)
                sb.Append(md5Data[i].ToString("x2"));
            return sb.ToString();
        }

        #endregion
    }
}
