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

            // Clear empties the dictionary returned by the previous call, so a caller must copy
            // what it keeps before Parse runs again.
            Parameters.Clear();
            // Values are URL-decoded, keys are not. A pair without "=" throws, a repeated key
            // makes ToDictionary throw, and "a=b=c" yields "b".
            Parameters = source.Split('&')
                   .Select(e => e.Split('='))
                   .Select(e => new { Key = e[0], Value = HttpUtility.UrlDecode(e[1]) })
                   .ToDictionary(e => e.Key, e => e.Value);

            return Parameters;
        }
    }
}
