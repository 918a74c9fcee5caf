/*
 * Runs /ENCODE and /DECODE, which need no server data, and reads each result from the memory named
 * by /MEM:.
 */
using System.Windows.Forms;
using Xunit;

namespace FgwCloud.Tests
{
    public class LocalJobTests
    {
        [Fact]
        public void EncodeThenDecodeGivesTheTextBack()
        {
            string encoded, decoded;
            Assert.Equal(0, Fgw.Run(out encoded, null, DialogResult.Yes, "/ENCODE", "/VALUE:user@example.jp", "/MEM:enc", "/MUTEX:encmtx"));
            // The encoded text differs from the input, and decoding it gives the input back.
            Assert.NotEqual("user@example.jp", encoded);
            Assert.Equal(0, Fgw.Run(out decoded, null, DialogResult.Yes, "/DECODE", "/VALUE:" + encoded, "/MEM:dec", "/MUTEX:decmtx"));
            Assert.Equal("user@example.jp", decoded);
        }

        [Fact]
        public void EncodeOfAnEmptyValueIsRefusedWith102()
        {
            string memory;
            // An empty /VALUE: exits with 102 and writes nothing to the memory.
            Assert.Equal(102, Fgw.Run(out memory, null, DialogResult.Yes, "/ENCODE", "/VALUE:", "/MEM:encempty", "/MUTEX:encemptymtx"));
            Assert.Equal("", memory);
        }
    }
}
