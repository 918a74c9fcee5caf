// Stand-in for the suite's FgwAddrSysInfoChecker.exe, which FgwCloud.exe starts from its own
// folder before each converter run (FgcManagerX/FGCProcess.GroupsAndConversion.cs F2JExportFile; FGCProcess.ConversionAndContentsSync.cs
// J2FUpdateFile, F2JExportAddressInfo, F2JExportRecordUpdateDate) to learn whether an address
// book has a password. Written from those callers only; the book is the plain text format
// described in FgwCloudConverter/FgaBook.cs.
//
//   /PASSCHK <fga> <version>      <version> = the product version the caller passes (30); not used
//       exit 0   the book is readable and has no password
//       exit 1   the book is readable and has a password (callers: > 0, or != 0, = ask for it)
//       exit -1  bad arguments or not a readable book (callers treat <= 0 as "no password";
//                on Unix the exit status shows as 255)
using System;
using FgwCloudConverter;

namespace FgwAddrSysInfoChecker
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || !string.Equals(args[0], "/PASSCHK", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("usage: /PASSCHK fga version");
                return -1;
            }
            try
            {
                return FgaBook.Load(args[1]).HasPassword ? 1 : 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("FgwAddrSysInfoChecker: " + e.Message);
                return -1;
            }
        }
    }
}
