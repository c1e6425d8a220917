/*
 * Cuts the region of interest recorded in an ImageDescription out of a full image. Crop returns
 * the region as a WPF CroppedBitmap, and Stitch returns it as a new YCVImage. All three methods
 * first ask IsStitchEnabledImage, and when the description has no ROI enabled they hand back their
 * input unchanged rather than a copy.
 */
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
            if (!IsStitchEnabledImage(description)) {
                return source;
            }
            var rect = new Int32Rect() {
                X = description.RoiRectX,
                Y = description.RoiRectY,
                Width = description.RoiRectWidth,
                Height = description.RoiRectHeight,
            };
            return new CroppedBitmap(source, rect);
        }

        /// <summary>
        /// Widens the ROI by 2 × para pixels on every side, e.g. ROI (100, 100, 50, 50) with para 3
        /// becomes (94, 94, 62, 62).
        /// </summary>
        public BitmapSource Crop(BitmapSource source, ImageDescription description, int para) {
            if (!IsStitchEnabledImage(description)) {
                return source;
            }
            var rect = new Int32Rect() {
                X = description.RoiRectX - 2 * para,
                Y = description.RoiRectY - 2 * para,
                Width = description.RoiRectWidth + 4 * para,
                Height = description.RoiRectHeight + 4 * para,
            };
            return new CroppedBitmap(source, rect);
        }

        /// <summary>
        /// Stitch（分割）が必要な場合は、ROI を切り出した新しい画像 (説明は複製) を返す。
        /// 不要なら source そのものを返す。ROI が画像からはみ出すと例外になる。
        /// </summary>
        public YCVImage Stitch(YCVImage source) {
            var description = source.Description;
            if (!IsStitchEnabledImage(description)) {
                return source;
            }
            int x = description.RoiRectX;
            int y = description.RoiRectY;
            int width = description.RoiRectWidth;
            int height = description.RoiRectHeight;
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > source.Width || y + height > source.Height) {
                throw new System.ArgumentOutOfRangeException(nameof(source), "The ROI reaches outside the image.");
            }
            // The description is cloned, so the new image carries its own metadata object and
            // changing it leaves the source's untouched.
            var stitched = new YCVImage(width, height, (ImageDescription)description.Clone());
            for (int row = 0; row < height; row++) {
                // Rows are copied one at a time because source rows are source.Width long while
                // target rows are only width long. For example, with source width 10 and ROI x 2,
                // y 1, row 0 starts at index 12.
                System.Array.Copy(source.data, (y + row) * source.Width + x, stitched.data, row * width, width);
            }
            return stitched;
        }

        /// <summary>
        /// Stitch対象の画像かどうかを判定する
        /// </summary>
        public static bool IsStitchEnabledImage(ImageDescription description) {
            return description.IsRoiEnabled;
        }
    }
}
