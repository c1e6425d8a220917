/*
 * Turns TIFF files into YCVImage objects or cropped bitmaps. Every path decodes the first frame in
 * its stored pixel format and takes the ImageDescription from the file's metadata, unless the
 * caller supplies one. It then optionally cuts out the ROI through the shared Stitcher and copies
 * the pixels into a ushort array. The scaled loaders shrink that array by nearest-pixel sampling
 * or by averaging blocks. The two instance methods stage pixels in the reused imageBuffer field,
 * while the static methods allocate a fresh array per image.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.Images {
    public class YCVImageLoader {
        /// <summary>
        /// GetScaledYCVImage treats only Near as sampling; every other value, Average included,
        /// takes the averaging path.
        /// </summary>
        public enum BinningMethod {
            Near,
            Average,
            // The plain down-scaling of GetDownScaledImage, the same as Near.
            Downscale = Near,
        }

        private ushort[] imageBuffer;
        /// <summary>
        /// Created on first read. Stitcher holds no fields, so it makes no difference if two
        /// threads each end up creating one.
        /// </summary>
        private static Stitcher stitcher;
        public static Stitcher Stitcher {
            get {
                if (stitcher == null) {
                    stitcher = new Stitcher();
                    return stitcher;
                } else {
                    return stitcher;
                }
            }
        }

        /// <summary>
        /// Tiffフォーマットファイルを読み込んで指定ビニングのYCVImageを作成する
        /// </summary>
        public YCVImage LoadFromTiffFileScaledWithoutTrimming(string fileName, double scalingRatio, ImageDescription description = null, BinningMethod method = BinningMethod.Average) {
            // Scales the whole frame, ignoring any ROI, but still reads the description from the
            // file when none is passed. The returned pixels are always a new array, never
            // imageBuffer itself, because both downscalers allocate their output.
            BitmapSource loadBitmap = LoadTiffFileIntoBitmapSource(fileName);
            description = description == null ? GetImageDescription(loadBitmap.Metadata as BitmapMetadata) : description;
            CopyBitmapToMyBuffer(loadBitmap);
            return GetScaledYCVImage(ref imageBuffer, loadBitmap.PixelWidth, loadBitmap.PixelHeight, description, method, scalingRatio);
        }

        /// <summary>
        /// Tiffフォーマットファイルを読み込んで指定ビニングのYCVImageを作成する
        /// </summary>
        public YCVImage LoadFromTiffFileScaled(string fileName, double scalingRatio, ImageDescription description = null, BinningMethod method = BinningMethod.Average) {
            // Unlike the method above, crops to the ROI before staging and scaling, so
            // scalingRatio applies to the ROI size.
            BitmapSource loadBitmap = LoadTiffFileIntoBitmapSource(fileName);
            description = description == null ? GetImageDescription(loadBitmap.Metadata as BitmapMetadata) : description;
            loadBitmap = Stitcher.Crop(loadBitmap, description);
            CopyBitmapToMyBuffer(loadBitmap);
            return GetScaledYCVImage(ref imageBuffer, loadBitmap.PixelWidth, loadBitmap.PixelHeight, description, method, scalingRatio);
        }

        public static YCVImage GetScaledYCVImage(ref ushort[] buf, int width, int height, ImageDescription description, BinningMethod method, double scalingRatio) {
            // Target sizes round half away from zero: 1001 × 0.5 = 500.5 gives 501. A ratio above
            // 1 enlarges by repeating pixels, since the averaging path then falls back to
            // sampling.
            var scalingW = (int)Math.Round(width * scalingRatio, 0, MidpointRounding.AwayFromZero);
            var scalingH = (int)Math.Round(height * scalingRatio, 0, MidpointRounding.AwayFromZero);
            var data = method == BinningMethod.Near
                ? GetDownScaledImage(ref buf, width, height, scalingW, scalingH)
                : GetDownScaledImageAverage(ref buf, width, height, scalingW, scalingH);
            // The description object is attached as passed, not copied.
            return new YCVImage { data = data, Width = scalingW, Height = scalingH, Description = description };
        }

        /// <summary>
        /// Tiff画像を読み込んでYCVImageを作成する
        /// </summary>
        public static YCVImage LoadFromTiffFileOrg(string fileName) {
            // Full-resolution load, cropped to the ROI given by the file's own description.
            BitmapSource loadBitmap = LoadTiffFileIntoBitmapSource(fileName);
            return CreateYCVImage(loadBitmap, GetImageDescription(loadBitmap.Metadata as BitmapMetadata));
        }

        public static YCVImage LoadFromTiffFileOrgWithoutTrimming(string fileName) {
            BitmapSource loadBitmap = LoadTiffFileIntoBitmapSource(fileName);
            return CreateYCVImageWithoutTrimming(loadBitmap, GetImageDescription(loadBitmap.Metadata as BitmapMetadata));
        }

        /// <summary>
        /// Same, with the ROI widened by 2 × para pixels per side.
        /// </summary>
        public static YCVImage LoadFromTiffFileOrg(string fileName, int para) {
            BitmapSource loadBitmap = LoadTiffFileIntoBitmapSource(fileName);
            return CreateYCVImage(loadBitmap, GetImageDescription(loadBitmap.Metadata as BitmapMetadata), para);
        }
        /// <summary>
        /// 結合後画像は切り出してBitmapSourceとして出力する
        /// </summary>
        /// <param name="fileName"></param>
        public static BitmapSource LoadFromMapTiffFile(string fileName, out ImageDescription description) {
            // Returns the cropped bitmap without copying pixels into a YCVImage; the description
            // comes back as read, ROI fields included.
            BitmapSource loadBitmap = LoadTiffFileIntoBitmapSource(fileName);
            description = GetImageDescription(loadBitmap.Metadata as BitmapMetadata);
            return Stitcher.Crop(loadBitmap, description);
        }

        /// <summary>
        /// 単層のUInt16モノクロピクセル画像を読み込みます。
        /// OLDCWBE 
        /// </summary>
        /// <param name="fInfo"></param>
        public static YCVImage LoadFromStandardTiffFile(FileInfo fInfo) {
            // Discards the compression setting read by the overload below.
            TiffCompressOption dummy;
            return LoadFromStandardTiffFile(fInfo, out dummy);
        }

        /// <summary>
        /// 単層のUInt16モノクロピクセル画像を読み込みます。
        /// Xpoともにmaster側でのみ利用
        /// </summary>
        /// <param name="fInfo"></param>
        public static YCVImage LoadFromStandardTiffFile(FileInfo fInfo, out TiffCompressOption compressOption) {
            BitmapSource loadBitmap = LoadTiffFileIntoBitmapSource(fInfo.FullName);
            try {
                // The compression option comes from the Compression and Predictor tags; any
                // exception while reading or converting them falls back to
                // TiffCompressOption.None.
                var compress = Convert.ToInt32(((BitmapMetadata)(loadBitmap.Metadata)).GetQuery(Exif.Compression.ToString()));
                var predictor = Convert.ToInt32(((BitmapMetadata)(loadBitmap.Metadata)).GetQuery(Exif.Predictor.ToString()));
                compressOption = ImageUtility.ConvertTiffCompressOption(compress, predictor);
            }catch(Exception) {
                compressOption = TiffCompressOption.None;
            }
            // The description is built from the file name and path alone and stamped with the load
            // time; it is not read from the file's metadata.
            var description = new ImageDescription() {
                FileNameRelativePath = fInfo.Name,
                FileNameFullPath = fInfo.FullName,
                PixelFormat = PixelFormats.Gray16,
                TimeStamp = DateTime.Now,
            };
            return YCVImageLoader.CreateYCVImage(loadBitmap, description);
        }

        /// <summary>
        /// Scales an image already in memory. The source buffer is only read, and the result shares
        /// the source's Description object.
        /// </summary>
        public static YCVImage CreateYCVImageScaledDown(YCVImage img, double scalingRatio, BinningMethod method = BinningMethod.Average) {
            return YCVImageLoader.GetScaledYCVImage(ref img.data, img.Width, img.Height, img.Description, method, scalingRatio);
        }
        /// <summary>
        /// fileNameで指定された画像形式ファイル単体から、ImageDescriptionを直接取得する。
        /// </summary>
        /// <param name="fileName"></param>
        public static ImageDescription GetImageDescription(string fileName) {
            // Decodes the whole image just to read its metadata.
            var loadBitmap = LoadTiffFileIntoBitmapSource(fileName);
            return GetImageDescription(loadBitmap.Metadata as BitmapMetadata);
        }

        /// <summary>
        /// memberに代入されたbitmapの情報を内部バッファarrayにコピーする
        /// 
        /// Worker と　SnapComと両方がアクセスするバッファであるため、コピー作業は排他制御下で実装すること！
        /// WPF media上ではFormat8bppGrayの参照はあるがPixelFormats.Gray16のKnownImageには実装がない。
        /// それは尺度変換後に戻ってこない可能性がる。バッファをメンバーにもつことでこの実装問題を回避する
        /// 要はコピーしてYCVImageに代入している。
        /// </summary>
        /// <param name="bitmap"></param>
        private void CopyBitmapToMyBuffer(BitmapSource bitmap) {
            // For Gray16 the stride is width × 2, so stride / 2 is the width; 640 × 480 needs
            // 307200 elements. The buffer is allocated once and resized only when that count
            // changes, so loads of the same size reuse it.
            var stride = Stride.ConvertTo(bitmap);
            var pixelLength = (stride / 2) * bitmap.PixelHeight;
            if (imageBuffer == null) {
                imageBuffer = new ushort[pixelLength];
            } else if (imageBuffer.Length != pixelLength) {
                Array.Resize(ref imageBuffer, pixelLength);
            }
            bitmap.CopyPixels(Int32Rect.Empty, imageBuffer, stride, 0);
        }

        /// <summary>
        /// ビットマップデータの間引き：Binning Off（C1C2で利用）
        /// </summary>
        /// <param name="sourceBuf"></param>
        /// <param name="orgW"></param>
        /// <param name="orgH"></param>
        /// <param name="scalingW"></param>
        /// <param name="scalingH"></param>
        static ushort[] GetDownScaledImage(ref ushort[] sourceBuf, int orgW, int orgH, int scalingW, int scalingH) {
            var destBuf = new ushort[scalingH * scalingW];
            int dest_i = 0;
            // Output pixel (dx, dy) takes source pixel (⌊dx × orgW / scalingW⌋, ⌊dy × orgH /
            // scalingH⌋); shrinking 1000 to 250 wide maps dx 3 to sx 12. sourceBuf rows must be
            // orgW long.
            var offsetWitdh = orgW / (double)scalingW;
            var offsetHeigth = orgH / (double)scalingH;

            for (int dy = 0; dy < scalingH; dy++) {
                var sourceRow = (int)(dy * offsetHeigth) * orgW;

                for (int dx = 0; dx < scalingW; dx++) {
                    var sx = (int)(dx * offsetWitdh);

                    destBuf[dest_i] = sourceBuf[sx + sourceRow];
                    ++dest_i;
                }
            }
            return destBuf;
        }

        /// <summary>
        /// ビットマップデータの間引き：Binning On（C1C2で利用）
        /// </summary>
        /// <param name="sourceBuf"></param>
        /// <param name="orgW"></param>
        /// <param name="orgH"></param>
        /// <param name="scalingW"></param>
        /// <param name="scalingH"></param>
        unsafe static ushort[] GetDownScaledImageAverage(ref ushort[] sourceBuf, int orgW, int orgH, int scalingW, int scalingH) {
            // 縮小するとCurrentだと間引き系処理から平均値処理化する
            var ratioX = (double)orgW / (double)scalingW;
            var ratioY = (double)orgH / (double)scalingH;
            // Averaging is used only when both axes shrink. For example, 1000 × 1000 to 1000 × 500
            // has ratioX 1, so both axes are sampled.
            if (ratioX <= 1.0 || ratioY <= 1.0) {
                return GetDownScaledImage(ref sourceBuf, orgW, orgH, scalingW, scalingH);
            }
            var pixelCount = scalingW * scalingH;

            // Pinning keeps the raw pointers valid while the parallel loop runs. Sums go to an
            // unmanaged int buffer of 4 bytes per output pixel, and counts go to a pinned ushort
            // array.
            var source_pin = GCHandle.Alloc(sourceBuf, GCHandleType.Pinned);
            var sourceBufPointer = (ushort*)source_pin.AddrOfPinnedObject().ToPointer();

            // 平均値処理のデータ
            var destCountBuf = new ushort[pixelCount];
            var destCount_pin = GCHandle.Alloc(destCountBuf, GCHandleType.Pinned);
            var destCountBufPointer = (ushort*)destCount_pin.AddrOfPinnedObject().ToPointer();
            var destBufHandle = Marshal.AllocHGlobal(pixelCount * 4);
            // HeapAlloc なので解法必要
            var destBufPointer = (int*)destBufHandle.ToPointer();
            // AllocHGlobal does not clear memory, so the sums are zeroed explicitly.
            for (var i = 0; i < pixelCount; i++) {
                destBufPointer[i] = 0;
            }

            // 各スレッドが担当する範囲
            var workCount = Math.Max(1, scalingH / Environment.ProcessorCount);

            // スレッドの操作する範囲
            var parallelBlockList = new System.Collections.Generic.List<int> { 0 };
            // A block is cut at the first source row whose output row reaches the next multiple of
            // workCount, so each block feeds its own run of output rows and the unsynchronised
            // additions never share a target. Because ratioY exceeds 1, the output row rises by at
            // most one per source row, so no multiple is skipped. For example, 1000 rows shrunk to
            // 100 on 8 processors gives workCount 12 and cuts at source rows 0, 120, 240 and so
            // on.
            for (var sourceY = 0; sourceY < orgH; sourceY++) {
                var scaledPositionY = (int)(sourceY / ratioY);
                if (parallelBlockList.Count * workCount <= scaledPositionY) {
                    // parallelBlockListは最初から0,だから加算順序
                    parallelBlockList.Add(sourceY);
                }
            }
            // orgH closes the last block, so each adjacent pair in the list is one task's
            // half-open row range.
            parallelBlockList.Add(orgH);

            Parallel.For(0, parallelBlockList.Count - 1, (startIndex) => {
                var sourceYBegin = parallelBlockList[startIndex];
                var sourceYEnd = parallelBlockList[startIndex + 1];

                // Source rows are contiguous, so one pointer walks the block row-major from its
                // first row.
                var sourceGradationPointer = sourceBufPointer + sourceYBegin * orgW;
                for (var sourceY = sourceYBegin; sourceY < sourceYEnd; sourceY++) {
                    var scaledPositionY = (int)(sourceY / ratioY) * scalingW;
                    for (var sourceX = 0; sourceX < orgW; sourceX++) {
                        // Columns map to output by ⌊sourceX / ratioX⌋. With ratio 2.5, source x
                        // 0–2 land in column 0 and x 3–4 in column 1, so bins differ in size and
                        // the count buffer keeps each divisor.
                        var scaledPositionX = scaledPositionY + (int)(sourceX / ratioX);

                        // 平均値なのでデータと母数をカウントしておいて除算をする
                        var targetValue = destBufPointer + scaledPositionX;
                        *targetValue += *sourceGradationPointer;
                        var targetAverageValue = destCountBufPointer + scaledPositionX;
                        *targetAverageValue += 1;
                        sourceGradationPointer++;
                    }
                }
            }
            );

            // 母数分の除算
            for (var i = 0; i < pixelCount; i++) {
                *destCountBufPointer = (ushort)(*destBufPointer / *destCountBufPointer);
                // Sum i and count i advance together, and the truncated quotient (7 / 2 = 3)
                // overwrites the count, turning destCountBuf into the result. The pointers are
                // local copies, so the handles freed below are unaffected.
                ++destBufPointer;
                ++destCountBufPointer;
            }
            // Releasing the pin leaves destCountBuf an ordinary managed array that can be
            // returned.
            source_pin.Free();
            destCount_pin.Free();
            Marshal.FreeHGlobal(destBufHandle);
            return destCountBuf;
        }
        /// <summary>
        /// Tiff形式等をBitmapSourceとして読み込み
        /// </summary>
        static BitmapSource LoadTiffFileIntoBitmapSource(string fileName) {
            // Only the first frame is decoded. OnLoad reads all pixels at construction, and
            // PreservePixelFormat keeps Gray16 data from being converted.
            return new TiffBitmapDecoder(Util.FileUtil.CreateFileUri(fileName), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
        }

        /// <summary>
        /// ExifFormatから こちら側が必要な情報（CV1200ので定義した情報）ImageDescriptionに再格納する。
        /// </summary>
        /// <param name="tiffMetadata"></param>
        public static ImageDescription GetImageDescription(BitmapMetadata tiffMetadata) {
            // A non-empty MakerNote is decoded in the legacy layout and takes precedence over the
            // ImageDescription tag. When neither yields a description, a FileFormatException is
            // raised.
            var makerNote = (string)tiffMetadata.GetQuery(Exif.MakerNote.ToString());
            if (!String.IsNullOrEmpty(makerNote)) {
                return ImageDescriptionDecoder.DecodeLegacy(makerNote);
            }

            var descInfo = ImageDescriptionDecoder.DecodeImageDescription((string)tiffMetadata.GetQuery(Exif.ImageDescription.ToString()));
            if (descInfo == null) {
                throw new FileFormatException(Resources.EXEC_YCVImageLoader_notValidCV1000Image);
            }
            return descInfo;
        }

        /// <summary>
        /// ExifFormat変換したbitmapにイメージデータを入れ込む
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="description"></param>
        static YCVImage CreateYCVImage(BitmapSource bitmap, ImageDescription description) {
            // CWBE時代の作法引き継ぎ
            bitmap = Stitcher.Crop(bitmap, description);

            // Allocates a fresh array sized from the cropped bitmap, so the image owns its pixels
            // and its Width and Height are the ROI size.
            var stride = Stride.ConvertTo(bitmap);
            var pixelLength = (stride / 2) * bitmap.PixelHeight;
            var pixels = new ushort[pixelLength];
            bitmap.CopyPixels(Int32Rect.Empty, pixels, stride, 0);

            return new YCVImage() {
                Width = bitmap.PixelWidth,
                Height = bitmap.PixelHeight,
                data = pixels,
                Description = description,
            };
        }

        /// <summary>
        /// Same copy as CreateYCVImage, but the whole frame is kept even when the description
        /// enables an ROI.
        /// </summary>
        static YCVImage CreateYCVImageWithoutTrimming(BitmapSource bitmap, ImageDescription description) {
            var stride = Stride.ConvertTo(bitmap);
            var pixelLength = (stride / 2) * bitmap.PixelHeight;
            var pixels = new ushort[pixelLength];
            bitmap.CopyPixels(Int32Rect.Empty, pixels, stride, 0);

            return new YCVImage() {
                Width = bitmap.PixelWidth,
                Height = bitmap.PixelHeight,
                data = pixels,
                Description = description,
            };
        }

        /// <summary>
        /// Like CreateYCVImage, but the ROI is widened by 2 × para pixels per side before copying.
        /// </summary>
        static YCVImage CreateYCVImage(BitmapSource bitmap, ImageDescription description,int para) {
            // CWBE時代の作法引き継ぎ
            bitmap = Stitcher.Crop(bitmap, description, para);

            var stride = Stride.ConvertTo(bitmap);
            var pixelLength = (stride / 2) * bitmap.PixelHeight;
            var pixels = new ushort[pixelLength];
            bitmap.CopyPixels(Int32Rect.Empty, pixels, stride, 0);

            return new YCVImage() {
                Width = bitmap.PixelWidth,
                Height = bitmap.PixelHeight,
                data = pixels,
                Description = description,
            };
        }
    }
}
