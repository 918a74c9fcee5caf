/*
 * Launches the program's executable under mono with no arguments and checks that it ends within 60
 * seconds with exit code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace FgwCloud.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWithoutModeSwitchRunsNothingAndExitsZero()
        {
            // The child reads the registry the harness wrote (MONO_REGISTRY_PATH and HOME are
            // inherited).
            string exe = Fgw.ExePath;
            // The path is quoted so spaces in it stay one argument, and the child starts in the
            // executable's own folder.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) };
            using (Process process = Process.Start(psi))
            {
                // WaitForExit returns false on timeout, so a hung child fails here instead of
                // blocking the run.
                Assert.True(process.WaitForExit(60000), "FgwCloud.exe did not exit");
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
