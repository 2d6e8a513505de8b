// Stand-in for the game's HTTP server (plain, local): one request as the client sends it
// (query string, form fields, the packed "data" JSON and its "signature").
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servers.Http
{
    /// <summary>
    /// Read builds a request in one pass: query pairs are split on both '?' and '&amp;', the body
    /// is read as multipart sections or as '&amp;'-joined pairs, and then the form's "data" field
    /// is parsed as a JSON object. A "data" field that is not a JSON object is only flagged in
    /// DataEncrypted, because nothing here decrypts it. Pairs with a repeated key keep the last
    /// value. Field looks in the parsed data first, then the form, then the query.
    /// </summary>
    public class GameHttpRequest
    {
        private readonly Dictionary<string, string> m_query = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_form = new Dictionary<string, string>();
        private JObject m_data;
        private bool m_dataEncrypted;

        /// <summary> Path under the server's root, e.g. "multiplayer/get_progress.php". </summary>
        public string Path { get; private set; }

        public string Mode { get { return Query("mode"); } }

        /// <summary> The form held a "data" field that is not JSON (encrypted for the maker's key). </summary>
        public bool DataEncrypted { get { return m_dataEncrypted; } }

        public bool HasSignature { get { return m_form.ContainsKey("signature"); } }

        public JObject Data { get { return m_data; } }

        public static GameHttpRequest Read(HttpListenerRequest request)
        {
            GameHttpRequest result = new GameHttpRequest();
            result.Path = request.Url.AbsolutePath.TrimStart('/');

            // Some client URLs end in "?" before "?mode=...", so every '?' separates pairs.
            string query = request.Url.Query;
            foreach (string part in query.Split('?', '&'))
            {
                AddPair(result.m_query, part);
            }

            if (request.HasEntityBody)
            {
                byte[] body;
                using (MemoryStream stream = new MemoryStream())
                {
                    request.InputStream.CopyTo(stream);
                    body = stream.ToArray();
                }
                string contentType = request.ContentType ?? string.Empty;
                if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                {
                    result.ReadMultipart(body, contentType);
                }
                else
                {
                    foreach (string part in Encoding.UTF8.GetString(body).Split('&'))
                    {
                        AddPair(result.m_form, part);
                    }
                }
            }

            result.ReadData();
            return result;
        }

        private static void AddPair(Dictionary<string, string> target, string part)
        {
            if (string.IsNullOrEmpty(part))
            {
                return;
            }
            int eq = part.IndexOf('=');
            string key = eq < 0 ? part : part.Substring(0, eq);
            string value = eq < 0 ? string.Empty : part.Substring(eq + 1);
            target[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
        }

        private void ReadMultipart(byte[] body, string contentType)
        {
            int index = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return;
            }
            // The 9 skips "boundary=". Each section between boundaries is read as UTF-8 text:
            // headers run up to the first blank line, and the rest, less one trailing CRLF, is the
            // value.
            string boundary = "--" + contentType.Substring(index + 9).Trim('"');
            string text = Encoding.UTF8.GetString(body);
            foreach (string section in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int headerEnd = section.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                {
                    continue;
                }
                string headers = section.Substring(0, headerEnd);
                int nameIndex = headers.IndexOf("name=\"", StringComparison.Ordinal);
                if (nameIndex < 0)
                {
                    continue;
                }
                int nameEnd = headers.IndexOf('"', nameIndex + 6);
                string name = headers.Substring(nameIndex + 6, nameEnd - nameIndex - 6);
                string value = section.Substring(headerEnd + 4);
                if (value.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    value = value.Substring(0, value.Length - 2);
                }
                m_form[name] = value;
            }
        }

        private void ReadData()
        {
            string data;
            if (!m_form.TryGetValue("data", out data))
            {
                return;
            }
            string trimmed = data.Trim();
            if (trimmed.StartsWith("{", StringComparison.Ordinal))
            {
                try
                {
                    m_data = JObject.Parse(trimmed);
                    return;
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
            }
            m_dataEncrypted = true;
        }

        public string Query(string key)
        {
            string value;
            return m_query.TryGetValue(key, out value) ? value : null;
        }

        public string Form(string key)
        {
            string value;
            return m_form.TryGetValue(key, out value) ? value : null;
        }

        /// <summary> A field of the packed data, else of the form, else of the query. </summary>
        public string Field(string key)
        {
            if (m_data != null)
            {
                JToken token = m_data[key];
                if (token != null && token.Type != JTokenType.Null)
                {
                    return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
                }
            }
            return Form(key) ?? Query(key);
        }

        public JToken Token(string key)
        {
            return m_data == null ? null : m_data[key];
        }

        public bool TryInt(string key, out int value)
        {
            value = 0;
            string text = Field(key);
            if (text == null)
            {
                return false;
            }
            return int.TryParse(text.Trim('"'), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }
    }
}
