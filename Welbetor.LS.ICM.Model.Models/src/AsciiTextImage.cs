using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Draws ASCII text into a 16-bit gray image (the title image of the OME-TIFF). The glyphs of
    /// the printable ASCII characters are rendered once, in a monospaced font whose size follows
    /// the binning, so the text keeps the same share of a binned image. Written from its caller
    /// (OMEMeasurementResultMaker); no part holds it.
    /// </summary>
    public class AsciiTextImage
    {
        private const int FirstChar = 32;
        private const int LastChar = 126;
        private const float FontHeightAtBinning1_px = 32f;

        private readonly bool[][,] glyphs = new bool[LastChar - FirstChar + 1][,];

        public AsciiTextImage(int binning)
        {
            Binning = binning;
            float fontSize = FontHeightAtBinning1_px / binning;
            using (var font = new Font(FontFamily.GenericMonospace, fontSize, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                Size cell;
                using (var probe = new Bitmap(1, 1))
                using (var g = Graphics.FromImage(probe))
                {
                    var sz = g.MeasureString("W", font, PointF.Empty, StringFormat.GenericTypographic);
                    cell = new Size((int)System.Math.Ceiling(sz.Width), (int)System.Math.Ceiling(font.GetHeight(g)));
                }
                AsciiImgWidth = System.Math.Max(cell.Width, 1);
                AsciiImgHeight = System.Math.Max(cell.Height, 1);

                for (int c = FirstChar; c <= LastChar; c++)
                {
                    using (var bmp = new Bitmap(AsciiImgWidth, AsciiImgHeight, PixelFormat.Format32bppArgb))
                    {
                        using (var g = Graphics.FromImage(bmp))
                        {
                            g.Clear(Color.Black);
                            g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                            g.DrawString(((char)c).ToString(), font, Brushes.White, 0, 0, StringFormat.GenericTypographic);
                        }
                        var mask = new bool[AsciiImgWidth, AsciiImgHeight];
                        for (int y = 0; y < AsciiImgHeight; y++)
                        {
                            for (int x = 0; x < AsciiImgWidth; x++)
                            {
                                mask[x, y] = bmp.GetPixel(x, y).R > 127;
                            }
                        }
                        glyphs[c - FirstChar] = mask;
                    }
                }
            }
        }

        public int Binning { get; private set; }

        /// <summary>Width of one character cell [pixel].</summary>
        public int AsciiImgWidth { get; private set; }

        /// <summary>Height of one character cell (one text line) [pixel].</summary>
        public int AsciiImgHeight { get; private set; }

        /// <summary>
        /// Writes text from (x, y) into image (width pixels per row): every pixel of a character
        /// cell gets foreground where the glyph is set and background elsewhere. Characters outside
        /// printable ASCII are drawn as '?'; whatever falls outside the image is cut off.
        /// </summary>
        public void DrawText(int x, int y, ushort[] image, int width, string text, ushort background, ushort foreground)
        {
            int height = image.Length / width;
            int left = x;
            foreach (char ch in text)
            {
                int c = (ch < FirstChar || ch > LastChar) ? '?' : ch;
                var mask = glyphs[c - FirstChar];
                for (int gy = 0; gy < AsciiImgHeight; gy++)
                {
                    int py = y + gy;
                    if (py < 0 || py >= height) continue;
                    for (int gx = 0; gx < AsciiImgWidth; gx++)
                    {
                        int px = left + gx;
                        if (px < 0 || px >= width) continue;
                        image[py * width + px] = mask[gx, gy] ? foreground : background;
                    }
                }
                left += AsciiImgWidth;
            }
        }
    }
}
