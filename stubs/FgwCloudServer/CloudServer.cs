// Stand-in of the suite's cloud server (the cloud API FgwCloud.exe calls: fg* names, the old V1 names and the
// net-print FileRegistrationApi), on HttpListener at http://127.0.0.1:<port>/. Everything it serves is kept in
// memory and put in by the caller (a test, or Program's accounts file): accounts, subscription serials, public
// contents. By default there is no account and every service, registration and subscription is off. The paid
// services (cloud storage, contents download) and valid serials come only from a test's own AddAccount(paid: true)
// and AddSubscription calls; the accounts file gives registration flags alone, so there FgwCloud's cloud uploads,
// locks and deletes get 403 status 5, dlc packages too, and every serial is answered as not valid.
// Answers: JSON with "status" and "message" ("" when fine); lists, files and group lists as raw bytes (V1: base64).
// Errors: 401 status 1 (unknown account or token), 403 status 5 (service not enabled or expired),
// 404 status 4 (no such file or API), 400 status 9 (bad request). V1 answers keep HTTP 200 and put it in "Status".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace FgwCloudServer
{
    /// <summary>One account of the stand-in. AddAccount(paid: true), a test's own call, turns every flag on with limits a year ahead.</summary>
    public class CloudAccount
    {
        public string Mail { get; set; }
        public string Password { get; set; }
        public bool UserRegist { get; set; }
        public bool ProductRegist { get; set; }
        public bool CloudEnable { get; set; }
        /// <summary>Cloud storage service (fgcheckavailable "cloud"); uploads, locks, list updates and deletes need it in force.</summary>
        public bool CloudService { get; set; }
        public DateTime CloudLimit { get; set; }
        /// <summary>Contents download service (fgcheckavailable "contents"); dlc packages need it in force.</summary>
        public bool ContentsService { get; set; }
        public DateTime ContentsLimit { get; set; }
        /// <summary>The zip password fggetzippasswordfromtoken answers for this account.</summary>
        public string ZipPassword { get; set; }
        internal readonly Dictionary<string, byte[]> Lists = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, string[]> Locks = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase); // token, day, time
    }

    /// <summary>A request kept by a sink (fgsenduseinfo, fgcheckconfiguration, FileRegistrationApi).</summary>
    public class ReceivedRequest
    {
        public string Api { get; set; }
        /// <summary>Query, form and top-level JSON members, case-insensitive.</summary>
        public IDictionary<string, string> Params { get; set; }
        public string JsonText { get; set; }
        public byte[] File { get; set; }
        public string FileName { get; set; }
    }

    public class CloudServer : IDisposable
    {
        const string FirstUseDate = "0001-01-01 00:00:00:000";
        static readonly Dictionary<string, string> FirstUseRoots = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            { { "addresslist", "AddressList" }, { "recordlist", "RecordList" }, { "layoutlist", "LayoutList" } };
        static readonly string[] Known = { "fgauth", "fggettime", "fgcheckavailable", "fgcheckversion", "fgdownloadfilelist",
            "fgupdatefilelist", "fgdownloadbinaryfile", "fguploadbinaryfile", "fglockfile", "fgunlockfile", "fgdeletefile",
            "fggetzippasswordfromtoken", "fggetcontentinfo", "fgdownloadstorefile", "fgsenduseinfo", "fggetuseinfo",
            "fggetsubscriptioninfo", "fgcheckuserregist", "fgcheckconfiguration", "fileregistrationapi",
            "fgdownloadfile", "fguploadfile" };

        readonly object sync = new object();
        readonly Dictionary<string, CloudAccount> accounts = new Dictionary<string, CloudAccount>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, CloudAccount> tokens = new Dictionary<string, CloudAccount>();
        readonly Dictionary<string, DateTime> serials = new Dictionary<string, DateTime>();
        readonly Dictionary<string, byte[]> groupLists = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, byte[]> publicLists = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, byte[]> publicFiles = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, byte[]> storeFiles = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string[]> rankings = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();
        HttpListener listener;
        Thread loop;
        DateTime lastTime;

        /// <param name="port">0 = pick a free port.</param>
        /// <param name="subscriptionIv">The 16-character IV the client uses for subscription codes (its FgcSubScriptionCheckCryptIv).</param>
        public CloudServer(int port = 0, string subscriptionIv = null)
        {
            Port = port;
            SubscriptionIv = subscriptionIv;
            ApiVersion = "3.0";
            LockTimeout = 300;
            UseInfos = new List<ReceivedRequest>();
            Configurations = new List<ReceivedRequest>();
            NetPrints = new List<ReceivedRequest>();
            Calls = new List<string>();
        }

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
        public string SubscriptionIv { get; set; }
        /// <summary>What fgcheckversion answers (default "3.0").</summary>
        public string ApiVersion { get; set; }
        /// <summary>The timeout fglockfile answers, in seconds (the client compares it with seconds).</summary>
        public int LockTimeout { get; set; }
        /// <summary>Added to the Japan time fggettime answers (to test the client's clock check).</summary>
        public TimeSpan ClockOffset { get; set; }
        /// <summary>Records received by fgsenduseinfo.</summary>
        public List<ReceivedRequest> UseInfos { get; private set; }
        /// <summary>Packages received by fgcheckconfiguration.</summary>
        public List<ReceivedRequest> Configurations { get; private set; }
        /// <summary>Pictures registered by FileRegistrationApi; each is served at the access_url answered.</summary>
        public List<ReceivedRequest> NetPrints { get; private set; }
        /// <summary>API names in the order they were called.</summary>
        public List<string> Calls { get; private set; }

        public void Start()
        {
            for (int attempt = 0; ; attempt++)
            {
                int port = Port;
                if (port == 0)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { l.Start(); }
                catch (Exception) when (Port == 0 && attempt < 5) { l.Close(); continue; }
                listener = l;
                Port = port;
                break;
            }
            loop = new Thread(Loop) { IsBackground = true, Name = "FgwCloudServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            loop.Join(5000);
            listener = null;
        }

        public void Dispose() { Stop(); }
        // ---------------- seeding and reading back (a test's own calls) ----------------

        public CloudAccount AddAccount(string mail, string password, bool paid = false)
        {
            var a = new CloudAccount { Mail = mail, Password = password, ZipPassword = RandomText(16) };
            if (paid)
            {
                a.UserRegist = a.ProductRegist = a.CloudEnable = a.CloudService = a.ContentsService = true;
                a.CloudLimit = a.ContentsLimit = JapanNow().Date.AddYears(1);
            }
            lock (sync) accounts[mail] = a;
            return a;
        }

        public CloudAccount GetAccount(string mail) { lock (sync) return Find(mail); }

        /// <summary>A token as fgauth would give it, for jobs started with /TOKEN:.</summary>
        public string IssueToken(string mail)
        {
            lock (sync)
            {
                var a = Find(mail);
                if (a == null) throw new ArgumentException("no account " + mail);
                string t = RandomText(32);
                tokens[t] = a;
                return t;
            }
        }

        /// <summary>A valid serial; DateTime.MaxValue = perpetual ("99999999"), DateTime.MinValue = cancelled ("00000000").</summary>
        public void AddSubscription(string serial, DateTime limitDate) { lock (sync) serials[serial] = limitDate; }

        /// <summary>Group list answered by fggetcontentinfo for a filetype (slayout, sbackground, sillust ...).</summary>
        public void AddGroupList(string filetype, byte[] data) { lock (sync) groupLists[filetype] = data; }

        /// <summary>Public list (s*list, dlc*list) answered by fgdownloadfilelist when the account has none of that name.</summary>
        public void AddPublicList(string listtype, string filename, byte[] data) { lock (sync) publicLists[Key(listtype, filename)] = data; }

        /// <summary>Public file (icon, slayout, sbackground, sillust, dlc*, dlc*-thumb ...) for fgdownloadbinaryfile.</summary>
        public void AddPublicFile(string filetype, string filename, byte[] data) { lock (sync) publicFiles[Key(filetype, filename)] = data; }

        /// <summary>Store file (list, thumb) for fgdownloadstorefile; the V1 FGDownloadStoreFile reads store 0.</summary>
        public void AddStoreFile(int storeid, string filetype, string filename, byte[] data) { lock (sync) storeFiles[storeid + "\n" + Key(filetype, filename)] = data; }

        /// <summary>Ranking for fggetuseinfo type (layoutprintcount, layoutsheetcount), best first.</summary>
        public void SetRanking(string type, params string[] filenames) { lock (sync) rankings[type] = filenames; }

        public void PutUserList(string mail, string listtype, string filename, byte[] data) { lock (sync) Find(mail).Lists[Key(listtype, filename)] = data; }
        public void PutUserFile(string mail, string filetype, string filename, byte[] data) { lock (sync) Find(mail).Files[Key(filetype, filename)] = data; }
        public byte[] GetUserList(string mail, string listtype, string filename) { lock (sync) return Get(Find(mail).Lists, Key(listtype, filename)); }
        public byte[] GetUserFile(string mail, string filetype, string filename) { lock (sync) return Get(Find(mail).Files, Key(filetype, filename)); }

        /// <summary>A lock held by another client since heldAt (Japan time).</summary>
        public void HoldLock(string mail, string filetype, string filename, DateTime heldAt)
        {
            lock (sync) Find(mail).Locks[Key(filetype, filename)] = new[] { "(another client)", heldAt.ToString("yyyy/MM/dd"), heldAt.ToString("HH:mm:ss:fff") };
        }

        public bool IsLocked(string mail, string filetype, string filename) { lock (sync) return Find(mail).Locks.ContainsKey(Key(filetype, filename)); }

        // ---------------- HTTP ----------------

        void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                var r = CloudRequest.Read(ctx.Request);
                lock (sync) { Calls.Add(r.Api); reply = Dispatch(r); }
            }
            catch (Exception ex) { reply = Reply.Json(500, new Dictionary<string, object> { { "status", 9 }, { "message", ex.Message } }); }
            try
            {
                ctx.Response.StatusCode = reply.Code;
                ctx.Response.ContentType = reply.ContentType;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { ctx.Response.Abort(); }
        }

        class Reply
        {
            public int Code; public byte[] Body; public string ContentType;
            public static Reply Raw(byte[] b, string type = "application/octet-stream") { return new Reply { Code = 200, Body = b ?? new byte[0], ContentType = type }; }
            public static Reply Json(int code, Dictionary<string, object> d)
            {
                return new Reply { Code = code, Body = Encoding.UTF8.GetBytes(CloudRequest.Serializer().Serialize(d)), ContentType = "application/json; charset=utf-8" };
            }
        }

        static string N(CloudRequest r, string name) { return r.V1 ? char.ToUpperInvariant(name[0]) + name.Substring(1) : name; }

        static Reply Answer(CloudRequest r, int http, int status, string message, params object[] kv)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i + 1 < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
            d[N(r, "status")] = status;
            d[N(r, "message")] = message;
            return Reply.Json(r.V1 ? 200 : http, d);
        }

        static Reply Ok(CloudRequest r, params object[] kv) { return Answer(r, 200, 0, "", kv); }
        static Reply Fail(CloudRequest r, int http, int status, string message) { return Answer(r, http, status, message); }

        Reply Dispatch(CloudRequest r)
        {
            if (r.Path.IndexOf("/netprint/", StringComparison.OrdinalIgnoreCase) >= 0) return NetPrintPicture(r.Path);
            if (!Known.Contains(r.Api)) return Fail(r, 404, 4, "unknown API: " + r.Api);
            switch (r.Api)
            {
                case "fgauth": return Auth(r);
                case "fggettime":
                    DateTime now = JapanNow();
                    return r.V1 ? Ok(r, "day", now.ToString("yyyy/MM/dd"), "Time", now.ToString("HH:mm:ss"))
                        : Ok(r, "day", now.ToString("yyyy/MM/dd"), "time", now.ToString("HH:mm:ss"), "detailtime", now.ToString("HH:mm:ss:fff"));
                case "fgcheckversion": return Ok(r, "apiversion", ApiVersion);
                case "fgcheckuserregist": return UserRegist(r);
                case "fggetsubscriptioninfo": return Subscription(r);
                case "fggetuseinfo": return Ranking(r);
                case "fgsenduseinfo": UseInfos.Add(Received(r)); return Ok(r);
                case "fgcheckconfiguration": Configurations.Add(Received(r)); return Ok(r);
                case "fileregistrationapi": return NetPrint(r);
                case "fgdownloadstorefile": return StoreFile(r);
            }

            CloudAccount a;
            string token = r["token"] ?? "";
            if (!tokens.TryGetValue(token, out a)) return Fail(r, 401, 1, "the token is not valid");
            string type = r["filetype"] ?? r["listtype"] ?? "", name = r["filename"] ?? "";
            switch (r.Api)
            {
                case "fgcheckavailable":
                    return Ok(r, "result", new object[] {
                        Available("cloud", a.CloudService, a.CloudLimit), Available("contents", a.ContentsService, a.ContentsLimit) });
                case "fggetzippasswordfromtoken": return Ok(r, N(r, "password"), a.ZipPassword);
                case "fggetcontentinfo": return Reply.Raw(Get(groupLists, type));
                case "fgdownloadfilelist": return DownloadList(r, a, r["listtype"] ?? "", name);
                case "fgdownloadbinaryfile":
                case "fgdownloadfile":
                    return DownloadFile(r, a, type, name);
            }

            if (!InForce(a.CloudService, a.CloudLimit)) return Fail(r, 403, 5, "the cloud service is not enabled for this account");
            switch (r.Api)
            {
                case "fgupdatefilelist":
                case "fguploadbinaryfile":
                case "fguploadfile":
                    if (r.File == null) return Fail(r, 400, 9, "no file was sent");
                    if (r.Api == "fgupdatefilelist") a.Lists[Key(r["listtype"] ?? "", name)] = r.File;
                    else a.Files[Key(type, name)] = r.File;
                    return Ok(r);
                case "fglockfile": return LockFile(r, a, token, type, name);
                case "fgunlockfile": a.Locks.Remove(Key(type, name)); return Ok(r);
                default: // fgdeletefile: {token,count,file:[{index,filetype,filename}]}, V1 {Token,FileType,FileName}
                    object files;
                    var list = r.Json != null && r.Json.TryGetValue("file", out files) && files is System.Collections.IEnumerable && !(files is string)
                        ? ((System.Collections.IEnumerable)files).OfType<IDictionary<string, object>>()
                            .Select(f => new[] { Convert.ToString(f["filetype"]), Convert.ToString(f["filename"]) })
                        : new[] { new[] { type, name } };
                    foreach (var f in list) { a.Files.Remove(Key(f[0], f[1])); a.Lists.Remove(Key(f[0], f[1])); }
                    return Ok(r);
            }
        }

        Reply Auth(CloudRequest r)
        {
            var a = Find(r["mail"] ?? "");
            string password = r["password"] ?? r["Passeord"];
            if (a == null || a.Password != password) return Fail(r, 401, 1, "the mail address or password is not correct");
            string token = RandomText(32);
            tokens[token] = a;
            return Ok(r, N(r, "token"), token);
        }

        Reply UserRegist(CloudRequest r)
        {
            var a = Find(r["mail"] ?? "") ?? new CloudAccount();
            return Ok(r, "result", new object[] { Item("userregist", a.UserRegist), Item("productregist", a.ProductRegist), Item("cloudenable", a.CloudEnable) });
        }

        static Dictionary<string, object> Item(string type, bool on) { return new Dictionary<string, object> { { "itemtype", type }, { "enable", on ? 1 : 0 } }; }
        static Dictionary<string, object> Available(string function, bool on, DateTime limit)
        {
            return new Dictionary<string, object> { { "function", function }, { "enable", on ? "1" : "0" }, { "limitdate", on ? limit.ToString("yyyy/M/d") : "" } };
        }

        // The client sends serial = AES-CBC(serial, key, iv) with its own key, and decodes subscriptioncode with the same key
        // and iv; the code is "yyyyMMdd00000000" (limit date), "99999999..." perpetual, "00000000..." not valid.
        Reply Subscription(CloudRequest r)
        {
            string key = r["key"] ?? "";
            if (SubscriptionIv == null) return Fail(r, 503, 9, "the stand-in was given no subscription IV");
            if (!new[] { 16, 24, 32 }.Contains(Encoding.UTF8.GetByteCount(key))) return Fail(r, 400, 9, "bad key");
            string serial = null;
            try { serial = Crypt(r["serial"] ?? "", key, false); } catch (Exception) { }
            DateTime limit = DateTime.MinValue;
            bool valid = serial != null && serials.TryGetValue(serial, out limit);
            string code = !valid ? "00000000" : limit == DateTime.MaxValue ? "99999999" : limit == DateTime.MinValue ? "00000000" : limit.ToString("yyyyMMdd");
            return Ok(r, "subscriptioncode", Crypt(code + "00000000", key, true), "subscriptionstatus", valid ? 0 : 1);
        }

        string Crypt(string text, string key, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(SubscriptionIv);
                byte[] input = encrypt ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text);
                using (var t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                {
                    byte[] output = t.TransformFinalBlock(input, 0, input.Length);
                    return encrypt ? Convert.ToBase64String(output) : Encoding.UTF8.GetString(output);
                }
            }
        }

        Reply Ranking(CloudRequest r)
        {
            string[] names;
            if (!rankings.TryGetValue(r["type"] ?? "", out names)) names = new string[0];
            int number;
            if (!int.TryParse(r["number"], out number)) number = names.Length;
            return Ok(r, "result", names.Take(number).Select((f, i) => (object)new Dictionary<string, object> { { "rank", i + 1 }, { "filename", f } }).ToArray());
        }

        Reply StoreFile(CloudRequest r)
        {
            byte[] data = Get(storeFiles, (r["storeid"] ?? "0") + "\n" + Key(r["filetype"] ?? "", r["filename"] ?? ""));
            if (data == null) return Fail(r, 404, 4, "no such store file");
            return r.V1 ? Ok(r, "FileData", Convert.ToBase64String(data)) : Reply.Raw(data);
        }

        Reply DownloadList(CloudRequest r, CloudAccount a, string listtype, string name)
        {
            byte[] data = Get(a.Lists, Key(listtype, name)) ?? Get(publicLists, Key(listtype, name));
            string root;
            if (data == null && FirstUseRoots.TryGetValue(listtype, out root))
                data = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + root + " formatVersion=\"1.0\" createDate=\""
                    + FirstUseDate + "\" updateDate=\"" + FirstUseDate + "\" />\r\n");
            return r.V1 ? Ok(r, "FileList", Convert.ToBase64String(data ?? new byte[0])) : Reply.Raw(data);
        }

        Reply DownloadFile(CloudRequest r, CloudAccount a, string type, string name)
        {
            byte[] data = Get(a.Files, Key(type, name));
            if (data == null)
            {
                if (type.StartsWith("dlc", StringComparison.OrdinalIgnoreCase) && !type.EndsWith("-thumb", StringComparison.OrdinalIgnoreCase)
                    && !InForce(a.ContentsService, a.ContentsLimit))
                    return Fail(r, 403, 5, "the contents service is not enabled for this account");
                data = Get(publicFiles, Key(type, name));
            }
            if (data == null) return Fail(r, 404, 4, "no such file: " + name);
            return r.V1 ? Ok(r, "FileData", Convert.ToBase64String(data)) : Reply.Raw(data);
        }

        // Free, or held by the same token: the request's time is stored and echoed (lock won). Held by another client:
        // the holder's time and the timeout are answered. V1 sends no time and gets status 6 when the lock is held.
        Reply LockFile(CloudRequest r, CloudAccount a, string token, string type, string name)
        {
            string[] held;
            string k = Key(type, name);
            if (a.Locks.TryGetValue(k, out held) && held[0] != token)
                return r.V1 ? Fail(r, 423, 6, "the file is locked by another client")
                    : Ok(r, "lockedday", held[1], "lockedtime", held[2], "timeout", LockTimeout);
            DateTime now = JapanNow();
            held = new[] { token, r["lockday"] ?? now.ToString("yyyy/MM/dd"), r["locktime"] ?? now.ToString("HH:mm:ss:fff") };
            a.Locks[k] = held;
            return r.V1 ? Ok(r) : Ok(r, "lockedday", held[1], "lockedtime", held[2], "timeout", LockTimeout);
        }

        Reply NetPrint(CloudRequest r)
        {
            if (r.File == null) return Fail(r, 400, 9, "no picture was sent");
            var rec = Received(r);
            if (string.IsNullOrEmpty(rec.FileName)) rec.FileName = "picture.jpg";
            NetPrints.Add(rec);
            return Ok(r, "access_url", BaseUrl + "netprint/" + (NetPrints.Count - 1) + "/" + Uri.EscapeDataString(rec.FileName));
        }

        Reply NetPrintPicture(string path)
        {
            string[] parts = path.Substring(path.IndexOf("/netprint/", StringComparison.OrdinalIgnoreCase) + 10).Split('/');
            int n;
            if (!int.TryParse(parts[0], out n) || n < 0 || n >= NetPrints.Count)
                return Reply.Json(404, new Dictionary<string, object> { { "status", 4 }, { "message", "no such picture" } });
            return Reply.Raw(NetPrints[n].File, "image/jpeg");
        }

        static ReceivedRequest Received(CloudRequest r)
        {
            return new ReceivedRequest { Api = r.Api, Params = new Dictionary<string, string>(r.P, StringComparer.OrdinalIgnoreCase), JsonText = r.JsonText, File = r.File, FileName = r.FileName };
        }

        // ---------------- helpers ----------------

        DateTime JapanNow()
        {
            DateTime t = DateTime.UtcNow.AddHours(9) + ClockOffset;
            if (t <= lastTime) t = lastTime.AddMilliseconds(1);
            return lastTime = t;
        }

        bool InForce(bool on, DateTime limit) { return on && limit.Date >= (DateTime.UtcNow.AddHours(9) + ClockOffset).Date; }

        CloudAccount Find(string mail) { CloudAccount a; return accounts.TryGetValue(mail, out a) ? a : null; }
        static string Key(string type, string name) { return type + "\n" + name; }
        static byte[] Get(Dictionary<string, byte[]> d, string key) { byte[] v; return d.TryGetValue(key, out v) ? v : null; }

        string RandomText(int length)
        {
            const string chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            byte[] b = new byte[length];
            lock (rng) rng.GetBytes(b);
            return new string(b.Select(x => chars[x % chars.Length]).ToArray());
        }
    }
}
