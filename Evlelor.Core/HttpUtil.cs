using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Evlelor.Core
{
    public static class HttpUtil
    {
        /// <summary>
        /// One shared client, so the 30-second timeout applies to every request.
        /// </summary>
        private static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Posts the form in the background and calls back with the response body, or null when the request fails.
        /// </summary>
        public static void PostAsync(string url, NameValueCollection values, Action<byte[]> callBack)
        {
            // The callback runs on a thread-pool thread, not the caller's. A null callback makes
            // this fire-and-forget.
            Task.Run(() =>
            {
                byte[] response = Post(url, values);
                if (callBack != null)
                {
                    callBack(response);
                }
            });
        }

        /// <summary>
        /// Posts the form and returns the response body, or null when the request fails.
        /// </summary>
        public static byte[] Post(string url, NameValueCollection values)
        {
            var fields = new List<KeyValuePair<string, string>>();
            foreach (string key in values.AllKeys)
            {
                fields.Add(new KeyValuePair<string, string>(key, values[key]));
            }

            try
            {
                // Blocking on Result wraps timeouts and network errors in an AggregateException,
                // which the catch below turns into null.
                using (HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(fields)).Result)
                {
                    // A non-success status returns null, the same as a network failure, so callers
                    // cannot tell the two apart.
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    return response.Content.ReadAsByteArrayAsync().Result;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Post to " + url + " failed: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the values with a token: the md5 of "key=value&amp;" for each key in ordinal order, followed by the client's signature.
        /// </summary>
        public static NameValueCollection SignValues(NameValueCollection values, string signature)
        {
            var data = new StringBuilder();
            // An existing token is left out, so re-signing signed values gives the same hash. The
            // ordinal sort keeps the order culture-independent. For example, b=2, a=1 and
            // signature s hash "a=1&b=2&s".
            foreach (string key in values.AllKeys.Where(k => k != "token").OrderBy(k => k, StringComparer.Ordinal))
            {
                data.Append(key).Append('=').Append(values[key]).Append('&');
            }
            data.Append(signature);

            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(data.ToString()));

            // The caller's collection is copied and left unchanged.
            var signedValues = new NameValueCollection(values);
            // The token is 32 lowercase hex characters.
            signedValues["token"] = Convert.ToHexString(hash).ToLowerInvariant();
            return signedValues;
        }
    }
}
