// Stand-in for the Unity engine.
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        private sealed class Field
        {
            public string m_name;
            public string m_value;
            public byte[] m_data;
            public string m_fileName;
        }

        private readonly List<Field> m_fields = new List<Field>();

        public void AddField(string fieldName, string value)
        {
            Field f = new Field();
            f.m_name = fieldName;
            f.m_value = value ?? string.Empty;
            m_fields.Add(f);
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            Field f = new Field();
            f.m_name = fieldName;
            f.m_data = contents;
            f.m_fileName = fileName ?? "file.dat";
            m_fields.Add(f);
        }

        // Url-encoded unless binary data was added, then multipart.
        internal HttpContent ToContent()
        {
            bool multipart = m_fields.Exists(f => f.m_data != null);
            if (!multipart)
            {
                List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
                foreach (Field f in m_fields)
                {
                    pairs.Add(new KeyValuePair<string, string>(f.m_name, f.m_value));
                }
                return new FormUrlEncodedContent(pairs);
            }
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (Field f in m_fields)
            {
                if (f.m_data == null)
                {
                    content.Add(new StringContent(f.m_value, Encoding.UTF8), f.m_name);
                }
                else
                {
                    ByteArrayContent bytes = new ByteArrayContent(f.m_data);
                    // Always octet-stream, and a null name gives file.dat; Unity marks PNG data as
                    // image/png and names a missing file after the field.
                    bytes.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                    content.Add(bytes, f.m_name, f.m_fileName);
                }
            }
            return content;
        }
    }
}
