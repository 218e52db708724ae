using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace PeldeRen
{

    /// <summary>
    /// A transport implementation using the HTTP (or HTTPS protocol).
    /// </summary>
    public class HttpTransport : Transport
    {

        #region Fields

        /// <summary>
        /// Milliseconds, so 20 seconds; HttpWebRequest applies it to GetRequestStream and
        /// GetResponse.
        /// </summary>
        private static readonly int REQUEST_TIMEOUT = 20000;

        private string rootUrl;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostname">The hostname of the server</param>
        /// <param name="port">The port of the server</param>
        /// <param name="validationCallback">Which SSL certs should you accept</param>
        /// <param name="useSsl">Use SSL/HTTPS</param>
        public HttpTransport(string hostname, int port, bool useSsl,
            System.Net.Security.RemoteCertificateValidationCallback validationCallback)
        {

            StringBuilder sb = new StringBuilder();

            if (useSsl)
            {
                sb.Append("https://");
            }
            else
            {
                sb.Append("http://");
            }

            sb.Append(hostname).Append(":").Append(port);
            rootUrl = sb.ToString();

            // This is a process-wide static, so every request in the process uses the callback of
            // the most recently constructed transport.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = validationCallback;
        }

        #endregion

        #region Transport

        /// <summary>
        /// Send a HTTP/1.1 request to the server.
        /// </summary>
        /// <param name="servicePath">The url to call on the server. If the url does not start with a '/' one is automatically appended at the beginning of the URL.</param>
        /// <param name="requestMethod">The HTTP/1.1 method to use, POST or GET</param>
        /// <param name="parameters">The parameters as a array for the request.</param>
        /// <param name="credentials">The user credentials to use for HTTP Basic Authentication, uses UTF-8 character encoding</param>
        /// <returns>The stream with the response</returns>
        /// <exception cref="System.Net.WebException">If there was a connection problem or the server was not reachable.</exception>
        public Stream sendRequest(string servicePath, string requestMethod, Dictionary<String, String> parameters = null, Object credentials = null)
        {

            // rootUrl has no trailing slash, so a path without a leading slash would run into the
            // port, e.g. ":8081services".
            if (!servicePath.StartsWith("/"))
            {
                servicePath = "/" + servicePath;
            }

            // Stays empty without parameters, giving a zero-length POST body or a GET URL without
            // '?'.
            String requestString = "";
            if (parameters != null)
            {
                requestString = createRequestString(parameters);
            }

            HttpWebRequest client = null;

            if (requestMethod.Equals("POST", StringComparison.OrdinalIgnoreCase))
            {
                client = (HttpWebRequest)WebRequest.Create(this.rootUrl + servicePath);
                client.Timeout = REQUEST_TIMEOUT;
                client.Method = "POST";
                // Each request opens its own connection, which is closed after the response.
                client.KeepAlive = false;
                client.ProtocolVersion = HttpVersion.Version11;
                client.ContentType = "application/x-www-form-urlencoded; charset: UTF-8";

                byte[] payload = Encoding.UTF8.GetBytes(requestString);

                // ContentLength has to be set before GetRequestStream; it cannot be changed once
                // the request stream is open.
                client.ContentLength = payload.Length;

                if (credentials != null)
                {
                    addCredentials(client, credentials);
                }

                // The body must be fully written and the stream closed before GetResponse is
                // called.
                Stream stream = client.GetRequestStream();
                stream.Write(payload, 0, payload.Length);
                stream.Close();
            }
            else if (requestMethod.Equals("GET", StringComparison.OrdinalIgnoreCase))
            {

                string url = this.rootUrl + servicePath;
                if (requestString.Length > 0)
                {
                    url += "?" + requestString;
                }

                client = (HttpWebRequest)WebRequest.Create(url);
                client.Timeout = REQUEST_TIMEOUT;
                client.Method = "GET";
                client.KeepAlive = false;
                client.ProtocolVersion = HttpVersion.Version11;
                client.ContentType = "application/x-www-form-urlencoded; charset: UTF-8";

                if (credentials != null)
                {
                    addCredentials(client, credentials);
                }
            }
            else
            {
                // Only POST and GET are accepted, in any letter case; anything else throws before
                // a connection is made.
                throw new NotSupportedException("The request method '" + requestMethod + "' ist not supported.");
            }

            // A non-success HTTP status makes GetResponse throw WebException, so only success
            // responses reach the callers' ErrorMessage parsing.
            HttpWebResponse response = (HttpWebResponse)client.GetResponse();
            Stream responseStream = response.GetResponseStream();

            // Buffered into a seekable MemoryStream at position 0, so callers can rewind and parse
            // the body a second time.
            MemoryStream targetStream = new MemoryStream();
            StreamHelper.copyStream(responseStream, targetStream);
            responseStream.Close();

            return targetStream;
        }

        /// <summary>
        /// Only UserCredentials add headers; any other object is ignored and the request goes out
        /// without them.
        /// </summary>
        private void addCredentials(HttpWebRequest request, Object credentials)
        {
            UserCredentials userCredentials = credentials as UserCredentials;
            if (userCredentials != null)
            {
                request.Headers.Add("authId", userCredentials.AuthId);
                request.Headers.Add("authIdType", userCredentials.AuthIdType.ToString());
                request.Headers.Add("accessToken", userCredentials.AccessToken);
            }
        }

        /// <summary>
        /// Creates a string from a map:
        /// string: key=value&amp;
        /// </summary>
        /// <param name="data">The data to map to the request</param>
        /// <returns>The string</returns>
        private string createRequestString(Dictionary<String, String> data)
        {
            // Example: {"a":"1","b":"2"} becomes "a=1&b=2"; keys and values are URL-encoded ("a+b" becomes
            // "a%2Bb"), an empty map gives "", and a null value gives "key=".
            StringBuilder results = new StringBuilder();

            // count rises only when a separator is written, so no '&' follows the last pair.
            int count = 1;
            foreach (var entry in data)
            {
                results.Append(WebUtility.UrlEncode(entry.Key)).Append("=").Append(WebUtility.UrlEncode(entry.Value));
                if (count != data.Count)
                {
                    results.Append("&");
                    count++;
                }
            }

            return results.ToString();
        }

        #endregion

    }

}
