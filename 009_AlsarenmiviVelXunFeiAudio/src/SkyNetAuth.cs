/*
 * Builds a signed connection URL for an HMAC-SHA256 authenticated service. generateAuthUrl calls
 * assemble, which stamps the current UTC time, hashes a request body with SHA-256 if one is given,
 * and signs the host, date and request line with the API secret. The resulting authorization
 * string is Base64 encoded and appended, with host and date, as percent-encoded query parameters.
 * Because the date is taken at call time, each URL carries its own timestamp and signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Alsaren.miviVel.XunFeiAudio
{
    public class SkyNetAuth
    {

        private static Encoding CHARSET_UTF8 = System.Text.Encoding.UTF8;
        /// <summary>
        /// Holds the parts of one signed request; GetHeader returns them as header name and value
        /// pairs, adding a Digest header only when a body was hashed.
        /// </summary>
        private class AuthorizationData
        {
            public string Date { get; set; }
            public string Host { get; set; }
            public string Authorization { get; set; }
            public string Digest { get; set; }

            public Dictionary<string, string> GetHeader()
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("Host", Host);
                headers.Add("Date", Date);
                if (!string.IsNullOrEmpty(Digest))
                {
                    headers.Add("Digest", string.Format("{0}={1}", SkyNetAuth.DIGEST_NAME, Digest));
                }
                headers.Add(SkyNetAuth.AUTH_KEY, Authorization);
                return headers;
            }
        }

        private static string DIGEST_NAME = "SHA-256";
        private static string AUTH_KEY = "Authorization";

        /// <summary>
        /// Signs a GET with no body and the default key label. The result is the url followed by
        /// the authorization, host and date query parameters, each percent-encoded.
        /// </summary>
        public static string generateAuthUrl(string apiKey, string apiSecret, string url)
        {
            AuthorizationData authData = assemble("GET", url, apiKey, apiSecret, null, null);
            string authParams = Convert.ToBase64String(CHARSET_UTF8.GetBytes(authData.Authorization));
            authParams = string.Format("{0}?{1}={2}&host={3}&date={4}",
                    url,
                    AUTH_KEY.ToLower(),
                    UrlEncode(authParams,Encoding.UTF8),
                    UrlEncode(authData.Host,Encoding.UTF8),
                    UrlEncode(authData.Date, Encoding.UTF8));
            return authParams;
        }

        /// <summary>
        /// Works like the overload above, but signs a digest of the body when it is non-empty and
        /// uses apiKeyKey as the key label when one is given.
        /// </summary>
        public static string generateAuthUrl(string apiKey, string apiSecret, string url, string body, string apiKeyKey)
        {
            AuthorizationData authData = assemble("GET", url, apiKey, apiSecret, body, apiKeyKey);
            string authParams = Convert.ToBase64String(CHARSET_UTF8.GetBytes(authData.Authorization));
            authParams = string.Format("{0}?{1}={2}&host={3}&date={4}",
                    url,
                    AUTH_KEY.ToLower(),
                    UrlEncode(authParams, Encoding.UTF8),
                    UrlEncode(authData.Host, Encoding.UTF8),
                    UrlEncode(authData.Date, Encoding.UTF8));
            return authParams;
        }
        private static AuthorizationData assemble(string httpMethod, string requestUrl, string apiKey, string apiSecret, string body, string apiKeyKey)
        {
            if (string.IsNullOrEmpty(requestUrl))
            {
                throw new Exception("requestUr is empty.");
            }
            if (string.IsNullOrEmpty(apiKey))
            {
                throw new Exception("apiKey is empty.");
            }
            if (string.IsNullOrEmpty(apiSecret))
            {
                throw new Exception("apiSecret is empty.");
            }
            // The ws and wss schemes are rewritten to http and https so that Uri can parse the
            // url. Only its Host and AbsolutePath are signed, so a wss url with host h and path /p
            // signs h and /p.
            Uri url = new Uri(requestUrl.Replace("ws://", "http://").Replace("wss://", "https://"));
            //  rfc1123

            string date = DateTime.UtcNow.GetDateTimeFormats('r')[0];

            string digest = null;
            if (!string.IsNullOrEmpty(body))
            {
                digest = signBody(body);
            }
            string requestLine = getRequestLine(httpMethod, url.AbsolutePath);
            if (!string.IsNullOrEmpty(digest))
            {
                // With a body, the digest line is appended to the request line, so it is signed as
                // a fourth line and digest is added to the headers list.
                requestLine += "\ndigest: " + DIGEST_NAME + "=" + digest;
            }
            string signature = getSignature(url.Host, date, requestLine, apiSecret);
            apiKeyKey = string.IsNullOrEmpty(apiKeyKey) ? "hmac api_key" : apiKeyKey;

            // With key k and no body this gives: hmac api_key="k", algorithm="hmac-sha256",
            // headers="host date request-line", signature="...".
            string authorization = string.Format("{0}=\"{1}\", algorithm=\"hmac-sha256\", headers=\"host date request-line{2}\", signature=\"{3}\"",
                    apiKeyKey,
                    apiKey,
                    string.IsNullOrEmpty(digest) ? "" : " digest",
                    signature);

            AuthorizationData authData = new AuthorizationData
            {
                Date = date,
                Host = url.Host,
                Authorization = authorization,
                Digest = digest,
            };
            return authData;
        }
        private static string getRequestLine(string method, string path)
        {
            // The method is uppercased, so get with /p gives GET /p HTTP/1.1.
            return string.Format("{0} {1} HTTP/1.1", method.ToUpper(), path);
        }

        private static string signBody(string body)
        {
            if (string.IsNullOrEmpty(body))
            {
                throw new Exception("body is empty.");
            }
            return signBody(CHARSET_UTF8.GetBytes(body));
        }

        /// <summary>
        /// Returns the Base64 SHA-256 hash of the bytes, which is 44 characters for any input;
        /// empty input throws.
        /// </summary>
        private static string signBody(byte[] body)
        {
            if (body == null || body.Length == 0)
            {
                throw new Exception("body is empty.");
            }

            SHA256Managed sha = new SHA256Managed();//创建SHA256对象
            return Convert.ToBase64String(sha.ComputeHash(body));//SHA-256

        }

        /// <summary>
        /// The signed text is three lines (four when a digest line follows the request line)
        /// joined by a bare "\n" with no trailing newline, e.g.
        /// "host: h\ndate: d\nGET /p HTTP/1.1"; any change to spacing or order changes the
        /// signature.
        /// </summary>
        private static string getSignature(string host, string date, string requestLine, string  apiSecret)
        {
            if (string.IsNullOrEmpty(host))
            {
                throw new Exception("host is empty.");
            }

            if (string.IsNullOrEmpty(date))
            {
                throw new Exception("date is empty.");
            }

            if (string.IsNullOrEmpty(requestLine))
            {
                throw new Exception("requestLine is empty.");
            }

            if (string.IsNullOrEmpty(apiSecret))
            {
                throw new Exception("apiSecret is empty.");
            }

            string tSignature = new StringBuilder("host: ").Append(host).Append("\n").
                    Append("date: ").Append(date).Append("\n").
                    Append(requestLine).ToString();

            // The secret's UTF-8 bytes are the HMAC key, and the result is the Base64 form of the
            // 32-byte hash.
            byte [] secert = CHARSET_UTF8.GetBytes(apiSecret);
            byte[] tBytes = System.Text.Encoding.UTF8.GetBytes(tSignature);

            using (HMACSHA256 mac = new HMACSHA256(secert))
            {
                return Convert.ToBase64String(mac.ComputeHash(tBytes));
            }
        }

        /// <summary>
        /// Encodes every byte, not only reserved characters, as a percent sign followed by its
        /// hexadecimal digits, so A (0x41) becomes %41.
        /// </summary>
        private static string UrlEncode(string str, Encoding encoding)
        {
            StringBuilder builder = new StringBuilder();
            byte[] bytes = encoding.GetBytes(str);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append("%" + Convert.ToString(bytes[i], 16));
            }
            return builder.ToString();
        }
    }
}
