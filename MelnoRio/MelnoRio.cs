/*
 * Sends a device serial in an HTTP GET to a fixed validation address and returns the response body
 * as text. The static KeepAlive setting applies to every request, and the base address is shared
 * and may be rewritten once.
 */
using System;
using System.IO;
using System.Net;

namespace MelnoRio
{
    public class MelnoRio
    {
        public static bool KeepAlive { get; set; } = true;

        private static string _baseUri = "http://licensing.example/serials/validate?";
        private static string _methodName = "q=";

        public static string CheckStFaceZSerial(string deviceSerial, string header = "")
        {
            // A slash is appended only when the base ends in neither "/" nor "?". The default ends
            // in "?", so it stays as is; any change would persist for later calls.
            if (!_baseUri.EndsWith("/") && !_baseUri.EndsWith("?"))
            {
                _baseUri = _baseUri + "/";
            }

            var request = (HttpWebRequest)WebRequest.Create(_baseUri + _methodName + deviceSerial);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.KeepAlive = KeepAlive;

            // With the default empty header, no "query" header is sent.
            if (!string.IsNullOrEmpty(header))
            {
                request.Headers.Add("query", header);
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
