// Stand-in for GDI's EMF metafile recording (not available under Mono/libgdiplus): writes an
// EMF of EMR_HEADER, one EMR_STRETCHDIBITS (24-bit bottom-up DIB, SRCCOPY) and EMR_EOF.
using System.Drawing;
using System.IO;

namespace EmfWriter {
	public static class EmfFile {
		// The picture is a white square "border" pixels wider than the code on each side, the code
		// copied in at (border, border); dpi gives the frame in 0.01 mm.
		public static void Write(string path, Bitmap code, int border, float dpi) {
			int w = code.Width + 2 * border, h = code.Height + 2 * border;
			int stride = (w * 3 + 3) & ~3;
			byte[] bits = new byte[stride * h];
			for(int y = 0; y < h; y++) {
				for(int x = 0; x < w; x++) {
					bool inCode = x >= border && y >= border && x < border + code.Width && y < border + code.Height;
					Color c = inCode ? code.GetPixel(x - border, y - border) : Color.White;
					int i = (h - 1 - y) * stride + x * 3;
					bits[i] = c.B; bits[i + 1] = c.G; bits[i + 2] = c.R;
				}
			}
			const int headerSize = 108, dibRecordSize = 80, bmiSize = 40, eofSize = 20;
			int dibSize = dibRecordSize + bmiSize + bits.Length;
			using(BinaryWriter o = new BinaryWriter(File.Create(path))) {
				// EMR_HEADER; the reference device is 10 x 10 inches at dpi.
				o.Write(1); o.Write(headerSize);
				Rect(o, 0, 0, w - 1, h - 1);
				Rect(o, 0, 0, (int)(w * 2540 / dpi) - 1, (int)(h * 2540 / dpi) - 1);
				o.Write(0x464D4520); o.Write(0x10000); o.Write(headerSize + dibSize + eofSize); o.Write(3);
				o.Write((short)1); o.Write((short)0);
				o.Write(0); o.Write(0); o.Write(0);
				o.Write((int)(dpi * 10)); o.Write((int)(dpi * 10));
				o.Write(254); o.Write(254);
				o.Write(0); o.Write(0); o.Write(0);
				o.Write(254000); o.Write(254000);
				// EMR_STRETCHDIBITS
				o.Write(81); o.Write(dibSize);
				Rect(o, 0, 0, w - 1, h - 1);
				o.Write(0); o.Write(0); o.Write(0); o.Write(0); o.Write(w); o.Write(h);
				o.Write(dibRecordSize); o.Write(bmiSize); o.Write(dibRecordSize + bmiSize); o.Write(bits.Length);
				o.Write(0); o.Write(0x00CC0020);
				o.Write(w); o.Write(h);
				// BITMAPINFOHEADER and bits
				o.Write(bmiSize); o.Write(w); o.Write(h); o.Write((short)1); o.Write((short)24);
				o.Write(0); o.Write(bits.Length); o.Write((int)(dpi / 0.0254f)); o.Write((int)(dpi / 0.0254f)); o.Write(0); o.Write(0);
				o.Write(bits);
				// EMR_EOF
				o.Write(14); o.Write(eofSize); o.Write(0); o.Write(16); o.Write(eofSize);
			}
		}

		static void Rect(BinaryWriter o, int left, int top, int right, int bottom) {
			o.Write(left); o.Write(top); o.Write(right); o.Write(bottom);
		}
	}
}
