using System.Collections.Generic;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 学習画像の補助
    /// Written from its callers (TrainSettingManager, 036 TrainImageProvider), which use the list
    /// as the 256-entry palette of the indexed label images (label n is drawn in colour n).
    /// </summary>
    public static class TrainImageUtil
    {
        /// <summary>
        /// PASCAL VOC のラベル色 (256色): ラベル番号の各ビットを 3 つずつ R, G, B の上位ビットから順に割り当てる。
        /// 0 は黒、1 は (128, 0, 0)、2 は (0, 128, 0)、3 は (128, 128, 0)、255 は (224, 224, 192)。
        /// </summary>
        public static List<Color> GetVOCColorList()
        {
            var colors = new List<Color>();
            for (int label = 0; label < 256; label++)
            {
                int r = 0, g = 0, b = 0;
                int c = label;
                for (int j = 0; j < 8; j++)
                {
                    r |= ((c >> 0) & 1) << (7 - j);
                    g |= ((c >> 1) & 1) << (7 - j);
                    b |= ((c >> 2) & 1) << (7 - j);
                    c >>= 3;
                }
                colors.Add(Color.FromRgb((byte)r, (byte)g, (byte)b));
            }
            return colors;
        }
    }
}
