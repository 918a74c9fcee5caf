// Stand-in of the suite's cloud server: console entry for manual runs.
//   mono FgwCloudServer.exe <port> [<accounts file>]        (port 0 = pick a free one; the base URL is printed)
// Accounts file: plain UTF-8 text, one entry a line; blank lines and lines starting with '#' are skipped.
//   <mail> <password> [<flag> ...]    an account with the named registration flags on (userregist productregist cloudenable)
//   iv <16 characters>                the subscription IV (the same text the client's FgcSubScriptionCheckCryptIv holds);
//                                     default: FGW_IV from the environment, else the main-program stand-in's default
//   apiversion <n.n>                  what fgcheckversion answers (default 3.0)
//   ranking <type> <filename> ...     what fggetuseinfo answers for <type> (layoutprintcount, layoutsheetcount), best first
//   group <filetype> <file>           public contents, each the bytes of <file> (relative to the accounts file):
//   list <listtype> <filename> <file>   a group list (fggetcontentinfo), a public list (fgdownloadfilelist),
//   file <filetype> <filename> <file>   a public file (fgdownloadbinaryfile) or a store file (fgdownloadstorefile)
//   store <storeid> <filetype> <filename> <file>
// The cloud storage and contents download services are paid, and subscriptions are sold: this form turns on
// neither for any account and knows no valid serial (only a test's own AddAccount(paid: true) and AddSubscription
// calls do). So FgwCloud's uploads, locks and deletes of cloud books and layouts are refused ("cloud" not in force),
// contents packages are refused ("contents" not in force) and /SUBSCRIPTIONINFO answers SUBSCRIPTION_NG.
// Without the file there is no account. Runs until the process is stopped.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace FgwCloudServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: FgwCloudServer.exe <port> [<accounts file>]");
                return 2;
            }
            var server = new CloudServer(port, Environment.GetEnvironmentVariable("FGW_IV") ?? "0123456789abcdef");
            if (args.Length > 1) Load(server, args[1]);
            server.Start();
            Console.WriteLine("FgwCloudServer listening on " + server.BaseUrl);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static void Load(CloudServer server, string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                Func<int, byte[]> data = i => File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), f[i]));
                if (f[0] == "iv" && f.Length == 2) server.SubscriptionIv = f[1];
                else if (f[0] == "group" && f.Length == 3) server.AddGroupList(f[1], data(2));
                else if (f[0] == "list" && f.Length == 4) server.AddPublicList(f[1], f[2], data(3));
                else if (f[0] == "file" && f.Length == 4) server.AddPublicFile(f[1], f[2], data(3));
                else if (f[0] == "store" && f.Length == 5) server.AddStoreFile(int.Parse(f[1]), f[2], f[3], data(4));
                else if (f[0] == "ranking" && f.Length >= 3) server.SetRanking(f[1], f.Skip(2).ToArray());
                else if (f[0] == "apiversion" && f.Length == 2) server.ApiVersion = f[1];
                else if (f.Length >= 2)
                {
                    CloudAccount a = server.AddAccount(f[0], f[1]);
                    for (int i = 2; i < f.Length; i++)
                    {
                        if (f[i] == "userregist") a.UserRegist = true;
                        else if (f[i] == "productregist") a.ProductRegist = true;
                        else if (f[i] == "cloudenable") a.CloudEnable = true;
                    }
                }
            }
        }
    }
}
