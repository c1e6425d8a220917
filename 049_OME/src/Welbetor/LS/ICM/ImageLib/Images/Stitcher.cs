using System.Windows;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.ImageLib.Images {
    /// <summary>
    /// ImageDescriptionに基づく画像分割処理を請け負う。
    /// 受け渡し、分割出力する画像がビットマップ形式であるため、
    /// YCVImageとビットマップファイルの変換は、本クラスの責務外とする
    /// </summary>
    public class Stitcher {

        /// <summary>
        /// Stitch（分割）が必要な場合は、分割後のBitmapを取得する
        /// ただし引数のsourceには、分割前のデータが連続したイメージを指定すること
        /// </summary>
        public BitmapSource Crop(BitmapSource source, ImageDescription description) {
            // Without an enabled ROI the source bitmap itself is returned uncropped, not a copy.
            if (!IsStitchEnabledImage(description)) {
                return source;
            }
            var rect = new Int32Rect() {
                X = description.RoiRectX,
                Y = description.RoiRectY,
                Width = description.RoiRectWidth,
                Height = description.RoiRectHeight,
            };
            // CroppedBitmap throws if the ROI rectangle reaches outside the source bitmap.
            return new CroppedBitmap(source, rect);
        }

        public BitmapSource Crop(BitmapSource source, ImageDescription description, int para) {
            if (!IsStitchEnabledImage(description)) {
                return source;
            }
            // Widens the ROI by 2*para on every side. For example, para 3 turns a 100x100 ROI at
            // (10,10) into 112x112 at (4,4). A negative origin or an overrun past the edge makes
            // CroppedBitmap throw.
            var rect = new Int32Rect() {
                X = description.RoiRectX - 2 * para,
                Y = description.RoiRectY - 2 * para,
                Width = description.RoiRectWidth + 4 * para,
                Height = description.RoiRectHeight + 4 * para,
            };
            return new CroppedBitmap(source, rect);
        }

        /// <summary>
        /// Stitch対象の画像かどうかを判定する
        /// </summary>
        public static bool IsStitchEnabledImage(ImageDescription description) {
            return description.IsRoiEnabled;
        }
    }
}
