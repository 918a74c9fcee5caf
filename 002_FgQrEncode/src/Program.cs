/*
 * Encodes the second argument as a byte-mode, low error-correction QR bitmap at four pixels per
 * module, optionally recolours it from a third "r,g,b" argument, and saves it as an EMF at the
 * path given first. On Windows, GDI BitBlt copies the bitmap into a recorded metafile with a white
 * border; on other platforms EmfWriter writes it as one bitmap record.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using ThoughtWorks.QRCode.Codec;  

namespace FgQrEncode {
	class Program {
		[DllImport("gdi32.DLL", EntryPoint="BitBlt")]static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, UInt32 dwRop);
		[DllImport("gdi32", EntryPoint="CreateCompatibleDC")]static extern IntPtr CreateCompatibleDC(IntPtr hdc);
		[DllImport("gdi32", EntryPoint="SelectObject")]static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
		[DllImport("gdi32", EntryPoint="DeleteDC")]static extern bool DeleteDC(IntPtr hdc);
		const UInt32 SRCCOPY = 0x00CC0020;
		const int scale = 4;
		static int Main(string[] args) {
			// With fewer than two arguments nothing is written.
			if(args.Length < 2) {
				return -1;
			}
			QRCodeEncoder QrEncoder = new QRCodeEncoder();
			QrEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
			QrEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;
			QrEncoder.QRCodeVersion = 0;
			QrEncoder.QRCodeScale = scale;
			if(args.Length == 3) {
				string[] rgb = args[2].Split(',');
				// Any other part count keeps the default colour; non-numeric parts make
				// Int32.Parse throw.
				if(rgb.Length == 3) {
					QrEncoder.QRCodeForegroundColor = System.Drawing.Color.FromArgb(Int32.Parse(rgb[0]), Int32.Parse(rgb[1]), Int32.Parse(rgb[2]));
				}
			}
			Bitmap img = QrEncoder.Encode(args[1], System.Text.Encoding.UTF8);
			if(Environment.OSVersion.Platform != PlatformID.Win32NT) {
				// No GDI metafile recording off Windows: the same picture goes in as one bitmap record.
				EmfWriter.EmfFile.Write(args[0], img, 4 * scale, 96f);
				img.Dispose();
				return 0;
			}
			Graphics imgGraphics = Graphics.FromImage(img);
			IntPtr imgDc = imgGraphics.GetHdc();
			using(Metafile metafile = new Metafile(args[0], imgDc, System.Drawing.Imaging.EmfType.EmfOnly)) {
				using(Graphics metafileGraphics = Graphics.FromImage(metafile)) {
					// The border is four modules per side: with scale 4, a 100-pixel code gets a
					// 132-pixel white square and sits at (16,16).
					metafileGraphics.FillRectangle(Brushes.White, new Rectangle(0, 0, img.Width + 8 * scale, img.Height + 8 * scale));
					IntPtr memoryDc = CreateCompatibleDC(imgDc);
					IntPtr previousBitmap = SelectObject(memoryDc, img.GetHbitmap());
					IntPtr metafileDc = metafileGraphics.GetHdc();
					BitBlt(metafileDc, 4 * scale, 4 * scale, img.Width, img.Height, memoryDc, 0, 0, SRCCOPY);
					metafileGraphics.ReleaseHdc(metafileDc);
					SelectObject(memoryDc, previousBitmap);
					DeleteDC(memoryDc);
				}
			}
			// The image DC stays held until the metafile that referenced it is closed.
			imgGraphics.ReleaseHdc(imgDc);
			imgGraphics.Dispose();
			img.Dispose();
			return 0;
		}

	}
}
