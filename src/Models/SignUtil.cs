/*
 * Builds the signed query string that each gateway call carries. A millisecond UTC timestamp and a
 * 15-character random nonce are hashed together with the partner and credential codes from
 * SysConfig, and all three values are appended to the given address.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace asp.net.Models
{
    public class SignUtil
    {
        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly Random random = new Random();

        public static string GenerateRandomStr(int length)
        {
            StringBuilder result = new StringBuilder();
            // Random is not thread-safe and pages are served in parallel.
            lock (random)
            {
                for (int i = 0; i < length; i++)
                    result.Append(Chars[random.Next(Chars.Length)]);
            }
            return result.ToString();
        }

        // Milliseconds since the Unix epoch, in UTC.
        public static string GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        }

        // Lowercase hex SHA-256 of partner_code&time&nonce_str&credential_code.
        public static string GetSign(string time, string nonceStr)
        {
            string valid = SysConfig.PartnerCode + "&" + time + "&" + nonceStr + "&" + SysConfig.CredentialCode;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(valid));
                // BitConverter gives upper-case pairs joined by dashes, e.g. "AB-0F"; removing the
                // dashes and lowering gives "ab0f".
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        public static string AddSignToUri(string uri)
        {
            string time = GetTimeStamp();
            string nonceStr = GenerateRandomStr(15);
            // The uri must not already carry a query, since this starts one with '?'. The same
            // time and nonce go into GetSign, so the sign covers exactly the values that are sent.
            return uri + "?time=" + time + "&nonce_str=" + nonceStr + "&sign=" + GetSign(time, nonceStr);
        }
    }
}
