// Stand-in of the suite's cloud server: reads one request the way the cloud API accepts it.
// Name = last path segment, case-insensitive, ".cgi" and a joined "v3.0" prefix removed. Parameters come from
// the query string, a form body, a JSON body (UTF-8) or multipart text parts. A sent file is a raw body, the file
// part of multipart/form-data (whatever its name), or base64 in a JSON member (filedata, FileData, FileList, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace FgwCloudServer
{
    internal class CloudRequest
    {
        static readonly string[] Uploads = { "fgupdatefilelist", "fguploadbinaryfile", "fguploadfile", "fileregistrationapi" };
        static readonly string[] FileMembers = { "filedata", "filelist", "file", "data" };

        public string Api;
        public string Path;
        public bool V1;     // the old API: PascalCase members (Token, Status, FileData ...)
        public Dictionary<string, string> P = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, object> Json;
        public string JsonText;
        public byte[] File;
        public string FileName;

        public string this[string key] { get { string v; return P.TryGetValue(key, out v) ? v : null; } }

        public static JavaScriptSerializer Serializer() { return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }; }

        public static CloudRequest Read(HttpListenerRequest hr)
        {
            var r = new CloudRequest();
            r.Path = Uri.UnescapeDataString(hr.Url.AbsolutePath);
            string seg = r.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
            string api = seg.ToLowerInvariant();
            if (api.EndsWith(".cgi")) api = api.Substring(0, api.Length - 4);
            api = Regex.Replace(api, @"^v\d+(\.\d+)*(?=[a-z])", "");
            r.Api = api;
            ParseForm(hr.Url.Query.TrimStart('?'), r.P);

            byte[] body;
            using (var ms = new MemoryStream()) { hr.InputStream.CopyTo(ms); body = ms.ToArray(); }
            string ct = hr.ContentType ?? "";
            bool upload = Uploads.Contains(api);
            if (ct.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                r.ReadMultipart(body, ct);
            else if (body.Length > 0 && !r.TryJson(body))
            {
                if (!upload && ct.IndexOf("x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) >= 0)
                    ParseForm(Encoding.UTF8.GetString(body), r.P);
                else
                    r.File = body;
            }
            if (r.File == null)
            {
                foreach (string m in FileMembers)
                {
                    string b64 = r[m];
                    if (string.IsNullOrEmpty(b64)) continue;
                    try { r.File = Convert.FromBase64String(b64); break; } catch (FormatException) { }
                }
            }
            if (r.FileName == null) r.FileName = r["filename"];
            r.V1 = api != "fileregistrationapi"
                && (seg.Any(char.IsUpper) || r.Path.IndexOf("/v1", StringComparison.OrdinalIgnoreCase) >= 0
                    || r.P.Keys.Any(k => k.Length > 0 && char.IsUpper(k[0])));
            return r;
        }

        static void ParseForm(string text, Dictionary<string, string> into)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
                into[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
        }

        bool TryJson(byte[] data)
        {
            string text = Encoding.UTF8.GetString(data).Trim().TrimStart('\uFEFF');
            if (!text.StartsWith("{")) return false;
            try { Json = Serializer().Deserialize<Dictionary<string, object>>(text); }
            catch (ArgumentException) { return false; }
            catch (InvalidOperationException) { return false; }
            JsonText = text;
            foreach (var kv in Json)
            {
                if (kv.Value == null || (kv.Value is System.Collections.IEnumerable && !(kv.Value is string))) continue;
                P[kv.Key] = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
            }
            return true;
        }

        void ReadMultipart(byte[] body, string contentType)
        {
            var m = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (!m.Success) return;
            byte[] delim = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value);
            int pos = IndexOf(body, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                int next = IndexOf(body, delim, start);
                if (next < 0) break;
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0 || headEnd > next) break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int dataStart = headEnd + 4, dataEnd = next;
                if (dataEnd >= 2 && body[dataEnd - 2] == '\r' && body[dataEnd - 1] == '\n') dataEnd -= 2;
                byte[] data = new byte[Math.Max(0, dataEnd - dataStart)];
                Array.Copy(body, dataStart, data, 0, data.Length);
                var fn = Regex.Match(head, "filename=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                var name = Regex.Match(head, "[^e]name=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                if (fn.Success || head.IndexOf("application/octet-stream", StringComparison.OrdinalIgnoreCase) >= 0
                    || head.IndexOf("image/", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    File = data;
                    if (fn.Success && fn.Groups[1].Value.Length > 0) FileName = System.IO.Path.GetFileName(fn.Groups[1].Value.Replace('\\', '/'));
                }
                else if (!TryJson(data) && name.Success)
                    P[name.Groups[1].Value] = Encoding.UTF8.GetString(data);
                pos = next;
            }
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
