// Stand-in for the MessagingToolkit.QRCode encoder (MessagingToolkit.QRCode.Codec.QRCodeEncoder),
// which no package registry serves. It keeps only the member the application calls and hands the
// symbol on to the QRCoder package; the module matrix is drawn with System.Drawing.
using System.Drawing;
using QRCoder;

namespace MessagingToolkit.QRCode.Codec
{
    public class QRCodeEncoder
    {
        /// <summary>
        /// Black-on-white QR symbol of content (byte mode, error correction M), 4 pixels per
        /// module, with a quiet zone of 4 modules.
        /// </summary>
        public Bitmap Encode(string content)
        {
            const int scale = 4;
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M))
            {
                int size = data.ModuleMatrix.Count;
                Bitmap image = new Bitmap(size * scale, size * scale);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.White);
                    for (int y = 0; y < size; y++)
                    {
                        for (int x = 0; x < size; x++)
                        {
                            if (data.ModuleMatrix[y][x])
                            {
                                g.FillRectangle(Brushes.Black, x * scale, y * scale, scale, scale);
                            }
                        }
                    }
                }
                return image;
            }
        }
    }
}
