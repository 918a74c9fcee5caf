/*
 * Runs the encoder's entry point in-process with a file path and text, then reads the written EMF
 * back. EmfBitmap walks the EMF records to the embedded bitmap, and Decode reads that bitmap as a
 * QR code. The tests check the decoded text, the pixel size and colours, and the -1 result with a
 * file left unwritten when arguments are missing.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using ZXing;

namespace FgQrEncode.Tests {
	public class FgQrEncodeTests {
		static int Run(params string[] args) {
			return (int)typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
		}

		// The bitmap of the EMF's EMR_STRETCHDIBITS record (type 81), read back through a BMP header.
		static Bitmap EmfBitmap(string path) {
			byte[] emf = File.ReadAllBytes(path);
			int pos = 0;
			// Each EMF record starts with its type and then its byte size, so adding the size
			// steps to the next record; reaching type 14, the end-of-file record, fails the test.
			while(BitConverter.ToInt32(emf, pos) != 81) {
				Assert.NotEqual(14, BitConverter.ToInt32(emf, pos));
				pos += BitConverter.ToInt32(emf, pos + 4);
			}
			// At offsets 48 to 60 the record holds the offset and size of its bitmap info and of
			// its pixel bits, both counted from the start of the record.
			int offBmi = BitConverter.ToInt32(emf, pos + 48), cbBmi = BitConverter.ToInt32(emf, pos + 52);
			int offBits = BitConverter.ToInt32(emf, pos + 56), cbBits = BitConverter.ToInt32(emf, pos + 60);
			MemoryStream bmp = new MemoryStream();
			BinaryWriter w = new BinaryWriter(bmp);
			// This is a 14-byte BMP file header: "BM", the total size, a zero reserved word, and
			// then the offset of the pixels, which sit after the header and the bitmap info.
			w.Write((byte)'B'); w.Write((byte)'M'); w.Write(14 + cbBmi + cbBits); w.Write(0); w.Write(14 + cbBmi);
			w.Write(emf, pos + offBmi, cbBmi);
			w.Write(emf, pos + offBits, cbBits);
			bmp.Position = 0;
			return new Bitmap(bmp);
		}

		static string Decode(Bitmap bitmap) {
			BarcodeReader reader = new BarcodeReader();
			reader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
			reader.Options.CharacterSet = "UTF-8";
			return reader.Decode(bitmap)?.Text;
		}

		[Fact]
		public void TextIsWrittenAsQrCodeEmf() {
			string path = Path.GetTempFileName();
			string text = "https://example.com/テスト?id=42";
			Assert.Equal(0, Run(path, text));
			using(Bitmap bitmap = EmfBitmap(path)) {
				Assert.Equal(text, Decode(bitmap));
				// 35 bytes need version 3: 29 modules, plus 8 modules, at 4 pixels a module.
				Assert.Equal(new Size((29 + 8) * 4, (29 + 8) * 4), bitmap.Size);
				// A 4-module margin at 4 pixels a module is 16 pixels wide, so pixel 15 is still
				// white margin and pixel 16 is the first dark module of the finder pattern.
				Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(15, 15).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(16, 16).ToArgb());
			}
			File.Delete(path);
		}

		[Fact]
		public void ColourArgumentColoursDarkModules() {
			string path = Path.GetTempFileName();
			Assert.Equal(0, Run(path, "Hello", "200,0,0"));
			using(Bitmap bitmap = EmfBitmap(path)) {
				Assert.Equal("Hello", Decode(bitmap));
				Assert.Equal(Color.FromArgb(200, 0, 0).ToArgb(), bitmap.GetPixel(16, 16).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
			}
			File.Delete(path);
		}

		[Fact]
		public void FewerThanTwoArgumentsReturnMinusOneAndWriteNoFile() {
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".emf");
			Assert.Equal(-1, Run(path));
			Assert.False(File.Exists(path));
		}
	}
}
