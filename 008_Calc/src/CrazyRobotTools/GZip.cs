/*
 * Reads a whole HTTP response body, unpacked when the server sent it gzip- or deflate-encoded.
 */
using System.IO;
using System.IO.Compression;
using System.Net;

namespace CrazyRobotTools
{
    public class GZip
    {
        /// <summary>
        /// Returns the body of response as a MemoryStream at position 0, unpacked according to its
        /// Content-Encoding (gzip, or deflate with or without the zlib header).
        /// </summary>
        public static MemoryStream GetGzipStream(HttpWebResponse response)
        {
            MemoryStream raw = new MemoryStream();
            using (Stream body = response.GetResponseStream())
            {
                body.CopyTo(raw);
            }
            raw.Position = 0;
            string contentEncoding = (response.ContentEncoding ?? string.Empty).ToLowerInvariant();
            Stream unpacking = null;
            if (contentEncoding.Contains("gzip"))
            {
                unpacking = new GZipStream(raw, CompressionMode.Decompress);
            }
            else if (contentEncoding.Contains("deflate"))
            {
                // A zlib header (0x78 then a byte making the pair a multiple of 31) precedes the raw
                // deflate data in what most servers send.
                byte[] data = raw.ToArray();
                int skip = data.Length >= 2 && data[0] == 0x78 && (data[0] * 256 + data[1]) % 31 == 0 ? 2 : 0;
                unpacking = new DeflateStream(new MemoryStream(data, skip, data.Length - skip), CompressionMode.Decompress);
            }
            if (unpacking == null) return raw;
            MemoryStream result = new MemoryStream();
            using (unpacking)
            {
                unpacking.CopyTo(result);
            }
            result.Position = 0;
            return result;
        }
    }
}
