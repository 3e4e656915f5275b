// Part of the stand-in of the Unity engine: WWWForm, fields and files for an HTTP POST, sent as
// multipart/form-data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private sealed class Field
        {
            public string name;
            public byte[] data;
            public string fileName;
            public string mimeType;
        }

        private readonly List<Field> fields = new List<Field>();
        private readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            fields.Add(new Field { name = fieldName, data = Encoding.UTF8.GetBytes(value ?? "") });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            fields.Add(new Field
            {
                name = fieldName,
                data = contents ?? new byte[0],
                fileName = fileName ?? fieldName + ".dat",
                mimeType = mimeType ?? "application/octet-stream",
            });
        }

        public Dictionary<string, string> headers
        {
            get
            {
                // The form is always multipart here, even with only text fields, unlike Unity,
                // which sends application/x-www-form-urlencoded until binary data is added.
                return new Dictionary<string, string>
                {
                    ["Content-Type"] = "multipart/form-data; boundary=" + boundary,
                };
            }
        }

        public byte[] data
        {
            get
            {
                using (var body = new MemoryStream())
                {
                    foreach (Field f in fields)
                    {
                        var head = new StringBuilder();
                        head.Append("--").Append(boundary).Append("\r\n");
                        head.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append('"');
                        if (f.fileName != null)
                            head.Append("; filename=\"").Append(f.fileName).Append("\"\r\nContent-Type: ").Append(f.mimeType);
                        head.Append("\r\n\r\n");
                        Write(body, head.ToString());
                        body.Write(f.data, 0, f.data.Length);
                        Write(body, "\r\n");
                    }
                    Write(body, "--" + boundary + "--\r\n");
                    return body.ToArray();
                }
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
