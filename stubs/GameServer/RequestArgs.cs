// Stands in for the game server's (Garmerel design server) reading of a request: the query string,
// an urlencoded or multipart form body, and the "authvars" JSON the game's requests carry.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Arguments of one request, from the query string and the body; file parts of a multipart
    /// body are kept by name.
    /// </summary>
    public class RequestArgs
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();

        public string PlatformId { get; private set; }
        public string Locale { get; private set; }

        public RequestArgs(NameValueCollection query, string contentType, byte[] body)
        {
            Add(query);
            if (body != null && body.Length > 0)
            {
                if (contentType != null && contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                {
                    ReadMultipart(contentType, body);
                }
                else
                {
                    Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
                }
            }

            string authvars = Get("authvars");
            if (!string.IsNullOrEmpty(authvars))
            {
                var json = JObject.Parse(authvars);
                PlatformId = (string) json["platformId"];
                Locale = (string) json["locale"];
            }
        }

        public string Get(string key)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// An absent argument gives the fallback; one that is not a number is a bad request.
        /// </summary>
        public long GetLong(string key, long fallback)
        {
            string value = Get(key);
            if (value == null)
            {
                return fallback;
            }
            long result;
            if (!long.TryParse(value, out result))
            {
                throw new BadRequestException(key + " is not a number: " + value);
            }
            return result;
        }

        public int GetInt(string key, int fallback)
        {
            return (int) GetLong(key, fallback);
        }

        public int RequireInt(string key)
        {
            if (Get(key) == null)
            {
                throw new BadRequestException(key + " is missing");
            }
            return GetInt(key, 0);
        }

        /// <summary>
        /// Files named prefix0, prefix1 ... in index order, stopping at the first gap.
        /// </summary>
        public List<byte[]> GetFiles(string prefix)
        {
            var files = new List<byte[]>();
            byte[] data;
            while (_files.TryGetValue(prefix + files.Count, out data))
            {
                files.Add(data);
            }
            return files;
        }

        private void Add(NameValueCollection values)
        {
            foreach (string key in values.AllKeys)
            {
                if (key != null)
                {
                    _values[key] = values[key];
                }
            }
        }

        private void ReadMultipart(string contentType, byte[] body)
        {
            string boundary = null;
            foreach (var part in contentType.Split(';'))
            {
                var trimmed = part.Trim();
                if (trimmed.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                {
                    boundary = trimmed.Substring("boundary=".Length).Trim('"');
                }
            }
            if (boundary == null)
            {
                throw new BadRequestException("multipart body without boundary");
            }

            byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
            int position = IndexOf(body, marker, 0);
            while (position >= 0)
            {
                int start = position + marker.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                {
                    break;
                }
                start += 2;
                int next = IndexOf(body, marker, start);
                if (next < 0)
                {
                    break;
                }
                ReadPart(body, start, next - 2 - start);
                position = next;
            }
        }

        private void ReadPart(byte[] body, int start, int length)
        {
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int split = IndexOf(body, headerEnd, start);
            if (split < 0 || split > start + length)
            {
                return;
            }
            string headers = Encoding.UTF8.GetString(body, start, split - start);
            int dataStart = split + headerEnd.Length;
            var data = new byte[start + length - dataStart];
            Array.Copy(body, dataStart, data, 0, data.Length);

            string name = null;
            bool isFile = false;
            foreach (var line in headers.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                foreach (var item in line.Split(';'))
                {
                    var trimmed = item.Trim();
                    if (trimmed.StartsWith("name=", StringComparison.OrdinalIgnoreCase))
                    {
                        name = trimmed.Substring(5).Trim('"');
                    }
                    else if (trimmed.StartsWith("filename=", StringComparison.OrdinalIgnoreCase))
                    {
                        isFile = true;
                    }
                }
            }
            if (name == null)
            {
                return;
            }
            if (isFile)
            {
                _files[name] = data;
            }
            else
            {
                _values[name] = Encoding.UTF8.GetString(data);
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// A request the server refuses (HTTP 400).
    /// </summary>
    public class BadRequestException : Exception
    {
        public BadRequestException(string message) : base(message) {}
    }
}
