using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace PelviTo
{
    public class LiveConnectSession
    {
        public string AccessToken { get; internal set; }
        public string TokenType { get; internal set; }
        public DateTimeOffset Expires { get; internal set; }
        public string RefreshToken { get; internal set; }
        public IEnumerable<string> Scopes { get; internal set; }
    }

    public static class Param
    {
        private static Dictionary<string, string> Parameters{get;set;} = new Dictionary<string,string>();

        public static Dictionary<string, string> Parse(string source)
        {
            var startPos = source.IndexOf('?');
            if (startPos >= 0)
            {
                source = source.Substring(startPos + 1);
            }

            // Each call builds and returns its own dictionary. Values are URL-decoded, keys are
            // not. A pair without "=" gets an empty value, a repeated key makes ToDictionary
            // throw, and "a=b=c" yields "b".
            Parameters = source.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                   .Select(e => e.Split('='))
                   .Select(e => new { Key = e[0], Value = e.Length > 1 ? HttpUtility.UrlDecode(e[1]) : string.Empty })
                   .ToDictionary(e => e.Key, e => e.Value);

            return Parameters;
        }
    }
}
