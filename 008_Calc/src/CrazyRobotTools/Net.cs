/*
 * Web helpers the modules call: reads a page over HTTP or HTTPS with the options a module hands in,
 * tells the encoding of a page from its bytes, and reduces an address to its registrable domain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace CrazyRobotTools
{
    public class Net
    {
        /// <summary>
        /// Reads url (GET, or POST of the form-encoded postData when it is not empty) and returns the
        /// body decoded with charset, or with the detected encoding when charset is empty. The request
        /// goes through the default proxy. status is the HttpStatusCode name ("OK"), statusDescription
        /// the server's text, responseUrl the address finally answered after redirects. responseStream
        /// holds the unpacked body at position 0; the caller closes it. An HTTP error status throws
        /// WebException with the response attached. The reserved slots are empty or false at every
        /// caller and carry no setting.
        /// </summary>
        public static string ReadHtmlFromURL(string url, long timeout, CookieContainer cookies, string charset, bool allowAutoRedirect, string referer, string reserved7, string acceptLanguage, bool keepAlive, out string status, out string statusDescription, out string responseUrl, string postData, string reserved14, string reserved15, string reserved16, string userAgent, string reserved18, bool reserved19, bool reserved20, bool reserved21, Dictionary<string, string> headers, out bool success, out Stream responseStream)
        {
            status = "Error";
            statusDescription = string.Empty;
            responseUrl = url;
            success = false;
            responseStream = null;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = (int)timeout;
            request.ReadWriteTimeout = (int)timeout;
            request.AllowAutoRedirect = allowAutoRedirect;
            request.KeepAlive = keepAlive;
            request.UserAgent = string.IsNullOrEmpty(userAgent) ? CRSetting.GetIEUserAgent() : userAgent;
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            request.Headers["Accept-Encoding"] = "gzip, deflate";
            if (cookies != null) request.CookieContainer = cookies;
            if (!string.IsNullOrEmpty(referer)) request.Referer = referer;
            if (!string.IsNullOrEmpty(acceptLanguage)) request.Headers["Accept-Language"] = acceptLanguage;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    switch (header.Key.ToLowerInvariant())
                    {
                        case "accept": request.Accept = header.Value; break;
                        case "content-type": request.ContentType = header.Value; break;
                        case "referer": request.Referer = header.Value; break;
                        case "user-agent": request.UserAgent = header.Value; break;
                        default: request.Headers[header.Key] = header.Value; break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(postData))
            {
                byte[] body = Encoding.UTF8.GetBytes(postData);
                request.Method = "POST";
                if (string.IsNullOrEmpty(request.ContentType)) request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                status = response.StatusCode.ToString();
                statusDescription = response.StatusDescription;
                responseUrl = response.ResponseUri.AbsoluteUri;
                MemoryStream content = GZip.GetGzipStream(response);
                Encoding encoding;
                if (!string.IsNullOrEmpty(charset))
                {
                    encoding = Encoding.GetEncoding(charset);
                }
                else
                {
                    Match declared = Regex.Match(response.ContentType ?? string.Empty, "charset=\"?([\\w.:-]+)", RegexOptions.IgnoreCase);
                    encoding = declared.Success ? GetEncodingOrNull(declared.Groups[1].Value) : null;
                    if (encoding == null) encoding = DetectingEncoding(content);
                }
                string html = encoding.GetString(content.ToArray());
                content.Position = 0;
                responseStream = content;
                success = true;
                return html;
            }
        }

        /// <summary>
        /// Tells the encoding of a page: its byte-order mark, else the charset its markup declares in
        /// the first 4 KB, else UTF-8. The stream is rewound to its start for the caller.
        /// </summary>
        public static Encoding DetectingEncoding(Stream stream)
        {
            stream.Position = 0;
            byte[] head = new byte[4096];
            int count = 0, read;
            while (count < head.Length && (read = stream.Read(head, count, head.Length - count)) > 0) count += read;
            stream.Position = 0;

            if (count >= 3 && head[0] == 0xEF && head[1] == 0xBB && head[2] == 0xBF) return Encoding.UTF8;
            if (count >= 2 && head[0] == 0xFF && head[1] == 0xFE) return Encoding.Unicode;
            if (count >= 2 && head[0] == 0xFE && head[1] == 0xFF) return Encoding.BigEndianUnicode;

            string text = Encoding.ASCII.GetString(head, 0, count);
            Match meta = Regex.Match(text, "<meta[^>]+charset\\s*=\\s*[\"']?([\\w.:-]+)", RegexOptions.IgnoreCase);
            Encoding declared = meta.Success ? GetEncodingOrNull(meta.Groups[1].Value) : null;
            return declared ?? Encoding.UTF8;
        }

        private static Encoding GetEncodingOrNull(string name)
        {
            try
            {
                return Encoding.GetEncoding(name);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Second-level labels under which a country code takes registrations, as in "sina.com.cn".
        /// </summary>
        private static readonly string[] SecondLevelLabels = { "com", "net", "org", "gov", "edu", "ac", "co", "mil", "gen", "ltd", "plc", "ne", "or", "go" };

        /// <summary>
        /// Returns the lower-case registrable domain of an address or host text: scheme, user,
        /// path, query, port and subdomains are dropped, so "https://WWW.Sina.com.cn:8080/a?b"
        /// gives "sina.com.cn". An IP address or a name without a dot is returned as it is (lower
        /// case). Applying it to its own result gives the same text.
        /// </summary>
        public static string GetRealDomain(string url)
        {
            string host = url.Trim().ToLowerInvariant();
            host = Regex.Replace(host, "^[a-z][a-z0-9+.-]*://", "");
            host = Regex.Split(host, "[/?#\\\\\\s]")[0];
            host = host.Substring(host.LastIndexOf('@') + 1);
            int colon = host.IndexOf(':');
            if (colon >= 0) host = host.Substring(0, colon);
            host = host.Trim('.');

            if (Regex.IsMatch(host, "^\\d+(\\.\\d+){3}$")) return host;
            string[] labels = host.Split('.');
            if (labels.Length <= 2) return host;
            int keep = 2;
            if (labels[labels.Length - 1].Length == 2 && Array.IndexOf(SecondLevelLabels, labels[labels.Length - 2]) >= 0) keep = 3;
            return string.Join(".", labels, labels.Length - keep, keep);
        }
    }
}
