// Stand-in for ThoughtWorks.QRCode.Codec.QRCodeEncoder (library not served): only the members
// FgQrEncode calls. The symbol itself is built by the QRCoder package.
using System.Drawing;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec {
	public class QRCodeEncoder {
		public enum ENCODE_MODE { BYTE }
		public enum ERROR_CORRECTION { L }

		public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
		public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.L;
		// 0 = smallest version that fits (the only value the caller sets).
		public int QRCodeVersion { get; set; }
		public int QRCodeScale { get; set; } = 4;
		public Color QRCodeForegroundColor { get; set; } = Color.Black;

		// The text's bytes in byte mode; the bitmap is modules x scale pixels, no quiet zone,
		// dark modules in the foreground colour on white.
		public Bitmap Encode(string content, Encoding encoding) {
			QRCodeGenerator.ECCLevel level = (QRCodeGenerator.ECCLevel)System.Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
			using(QRCodeGenerator generator = new QRCodeGenerator())
			using(QRCodeData data = generator.CreateQrCode(encoding.GetBytes(content), level)) {
				int modules = 17 + 4 * data.Version;
				int quiet = (data.ModuleMatrix.Count - modules) / 2;
				Bitmap bitmap = new Bitmap(modules * QRCodeScale, modules * QRCodeScale);
				using(Graphics g = Graphics.FromImage(bitmap))
				using(SolidBrush brush = new SolidBrush(QRCodeForegroundColor)) {
					g.Clear(Color.White);
					for(int y = 0; y < modules; y++) {
						for(int x = 0; x < modules; x++) {
							if(data.ModuleMatrix[y + quiet][x + quiet]) {
								g.FillRectangle(brush, x * QRCodeScale, y * QRCodeScale, QRCodeScale, QRCodeScale);
							}
						}
					}
				}
				return bitmap;
			}
		}
	}
}
