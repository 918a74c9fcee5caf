/*
 * Each test registers what it needs on the shared test server, runs FgwCloud once through Fgw.Run,
 * and checks the exit code and, where /MEM: is given, the text left in that memory. Every test
 * uses its own /MEM: and /MUTEX: names. The silent-server test stops the shared server and
 * restarts it in a finally block, so the tests that follow still find it.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace FgwCloud.Tests
{
    /// <summary>Refusals and failures on the sign-in and account paths: password, caller not ready, serial, server silent, token.</summary>
    public class CloudErrorTests
    {
        [Fact]
        public void WrongPasswordIsRefusedWith4AndNoToken()
        {
            // The account's password is "right", so "/PW:wrong" is refused with exit 4.
            Fgw.Server.AddAccount("wrongpw@err.example", "right");
            string memory;
            Assert.Equal(4, Fgw.Run(out memory, null, DialogResult.Yes, "/AUTH", "/ID:wrongpw@err.example", "/PW:wrong", "/MEM:errmem1", "/MUTEX:errmtx1"));
            // An empty memory shows that no token was written for the caller.
            Assert.Equal("", memory);
        }

        [Fact]
        public void CallerNotHoldingTheMutexGets103AndNoToken()
        {
            Fgw.Server.AddAccount("nomutex@err.example", "secret", true);
            string memory;
            Assert.Equal(103, Fgw.RunWithoutMutexHolder(out memory, "/AUTH", "/ID:nomutex@err.example", "/PW:secret", "/MEM:errmem2", "/MUTEX:errmtx2"));
            Assert.Equal("", memory);
            // Boxes holds the texts of the message boxes shown during the run; here one of them
            // says the caller is not ready.
            Assert.Contains(Fgw.Boxes, b => b.Contains("準備ができていません"));
        }

        [Fact]
        public void UnknownSerialIsReportedAsNotValid()
        {
            string memory;
            Assert.Equal(0, Fgw.Run(out memory, null, DialogResult.OK, "/SUBSCRIPTIONINFO", "/SERIAL:SERIAL-UNKNOWN", "/MEM:errmem3", "/MUTEX:errmtx3"));
            Assert.StartsWith("SUBSCRIPTION_NG:", memory);
            Assert.Contains("入力されたシリアル番号は無効または存在しません", memory);
        }

        [Fact]
        public void NoAnswerFromTheServerGives102()
        {
            Fgw.Server.AddAccount("silent@err.example", "secret", true);
            // The server is shared by every test in the process, so it must be started again even
            // if the assertion fails.
            Fgw.Server.Stop();
            try
            {
                string memory;
                Assert.Equal(102, Fgw.Run(out memory, null, DialogResult.Yes, "/AUTH", "/ID:silent@err.example", "/PW:secret", "/MEM:errmem4", "/MUTEX:errmtx4"));
            }
            finally
            {
                Fgw.Server.Start();
            }
        }

        [Fact]
        public void RefusedTokenGives2()
        {
            FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudAddressConvert", 30, 1);
            string memory;
            // The server never issued "not-a-token", and /INIT /ADDR exits with 2 for it.
            Assert.Equal(2, Fgw.Run(out memory, null, DialogResult.OK, "/INIT", "/ADDR", "/TOKEN:not-a-token"));
        }
    }
}
