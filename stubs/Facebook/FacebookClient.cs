// Stand-in for the Facebook C# SDK's FacebookClient, FacebookMediaObject and FacebookApiEventArgs
// (only the members FacebookUploader calls). Real HTTP against the Graph API base URL taken from
// appSettings "FacebookGraphUrl" (default https://graph.facebook.com).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Facebook
{
    public class FacebookMediaObject
    {
        private byte[] value;

        public string FileName { get; set; }

        public string ContentType { get; set; }

        public FacebookMediaObject SetValue(byte[] value)
        {
            this.value = value;
            return this;
        }

        internal byte[] GetValue()
        {
            return value;
        }
    }

    public class FacebookApiEventArgs : AsyncCompletedEventArgs
    {
        private readonly object result;

        public FacebookApiEventArgs(Exception error, bool cancelled, object result)
            : base(error, cancelled, null)
        {
            this.result = result;
        }

        public object GetResultData()
        {
            return result;
        }
    }

    public class FacebookClient
    {
        private readonly string accessToken;
        private HttpWebRequest pending;
        private bool cancelled;

        public event EventHandler<FacebookApiEventArgs> PostCompleted;

        public FacebookClient(string accessToken)
        {
            this.accessToken = accessToken;
        }

        /// <summary>GET of a Graph path; the JSON answer comes back as ExpandoObject.</summary>
        public object Get(string path, object parameters)
        {
            var query = ToDictionary(parameters).Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value)));
            return Send(CreateRequest("GET", path, "&" + string.Join("&", query)));
        }

        /// <summary>Multipart POST of the parameters (media objects as file parts); raises PostCompleted when done.</summary>
        public Task<object> PostTaskAsync(string path, object parameters)
        {
            var request = CreateRequest("POST", path, "");
            var boundary = "----------" + Guid.NewGuid().ToString("N");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            var body = new MemoryStream();
            foreach (var p in ToDictionary(parameters))
            {
                var media = p.Value as FacebookMediaObject;
                var head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + p.Key + "\"" + (media == null
                    ? "\r\n\r\n"
                    : "; filename=\"" + media.FileName + "\"\r\nContent-Type: " + media.ContentType + "\r\n\r\n");
                Write(body, head);
                var data = media == null ? Encoding.UTF8.GetBytes(Convert.ToString(p.Value)) : media.GetValue();
                body.Write(data, 0, data.Length);
                Write(body, "\r\n");
            }
            Write(body, "--" + boundary + "--\r\n");

            cancelled = false;
            pending = request;
            return Task.Run(() =>
            {
                object result = null;
                Exception error = null;
                try
                {
                    using (var stream = request.GetRequestStream())
                    {
                        body.WriteTo(stream);
                    }
                    result = Send(request);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                pending = null;
                var handler = PostCompleted;
                if (handler != null)
                {
                    handler(this, new FacebookApiEventArgs(cancelled ? null : error, cancelled, result));
                }
                return result;
            });
        }

        /// <summary>Aborts the pending post; PostCompleted then reports Cancelled.</summary>
        public void CancelAsync()
        {
            var request = pending;
            if (request != null)
            {
                cancelled = true;
                request.Abort();
            }
        }

        private HttpWebRequest CreateRequest(string method, string path, string query)
        {
            var baseUrl = ConfigurationManager.AppSettings["FacebookGraphUrl"] ?? "https://graph.facebook.com";
            var url = baseUrl.TrimEnd('/') + path + "?access_token=" + Uri.EscapeDataString(accessToken ?? "") + query;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.ServicePoint.Expect100Continue = false;
            return request;
        }

        private static object Send(HttpWebRequest request)
        {
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return ToExpando(new JavaScriptSerializer().DeserializeObject(reader.ReadToEnd()));
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static IDictionary<string, object> ToDictionary(object parameters)
        {
            // A parameters object that is not an IDictionary<string, object>, such as an anonymous
            // object, counts as no parameters in this stub, whereas the Facebook C# SDK also reads
            // the properties of such objects.
            return parameters as IDictionary<string, object> ?? new Dictionary<string, object>();
        }

        private static object ToExpando(object value)
        {
            var map = value as IDictionary<string, object>;
            if (map != null)
            {
                // JSON objects come back as ExpandoObject and arrays as object[] in this stub,
                // whereas the Facebook C# SDK returns its own JsonObject and JsonArray types.
                IDictionary<string, object> expando = new ExpandoObject();
                foreach (var p in map)
                {
                    expando[p.Key] = ToExpando(p.Value);
                }
                return expando;
            }
            var list = value as object[];
            return list != null ? list.Select(ToExpando).ToArray() : value;
        }
    }
}
