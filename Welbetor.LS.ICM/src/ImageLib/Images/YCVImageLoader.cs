/*
 * Turns TIFF files into YCVImage objects that hold 16-bit pixel arrays. The file loaders decode
 * the first frame with its pixel format kept, usually read the image description from the file's
 * EXIF tags, may crop through the shared static Stitcher, and copy the pixels into a ushort array
 * of stride/2 entries per row. The scaled variants then shrink that array, either by
 * nearest-neighbour sampling or by block averaging, and the averaging is split across threads by
 * destination rows. Instance methods stage pixels in a per-instance buffer that is reused between
 * calls, so one loader must not serve several threads at once. Static methods allocate a fresh
 * array on each call.
 */
using Welbetor.LS.ICM.ImageLib.ICameraAccess;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Welbetor.LS.ICM.ImageLib.Images.YCVImageLoader;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// YCV 画像のデバッグ用ローダ
    /// </summary>
    public class YCVImageLoader
    {
        /// <summary>
        /// Binningの方法 
        /// </summary>
        public enum BinningMethod
        {
            /// <summary>
            /// 近傍
            /// </summary>
            Near,
            /// <summary>
            /// 平均
            /// </summary>
            Average
        }

        /// <summary>
        /// CQ1のタイル画像を繋げるオブジェクト
        /// </summary>
        public static Stitcher Stitcher
        {
            // Created on first access and then shared by all loaders and every cropping call in
            // the process.
            get
            {
                if (stitcher == null)
                {
                    stitcher = new Stitcher();
                    return stitcher;
                }
                return stitcher;
            }
        }


        /// <summary>
        /// ファイル名からtif画像を縮小画像付きで、そのままYCV画像化
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public YCVImage LoadFromTiffFileScaledWithoutTrimming(string fileName, double scalingRatio, ImageDescription description = null, BinningMethod method = BinningMethod.Average)
        {
            var bitmap = LoadTiffFileIntoBitmapSource(fileName);

            // 外部からDescriptionが渡されたらそちらを優先する
            description = description == null ? GetImageDescription(bitmap.Metadata as BitmapMetadata) : description;

            // Unlike LoadFromTiffFileScaled, no cropping is done, so the scaled image covers the
            // full decoded frame.
            CopyBitmapToMyBuffer(bitmap);
            // Both scaling paths allocate a new result array, so the returned image does not share
            // imageBuffer, and the next call can reuse the buffer.
            return GetScaledYCVImage(ref imageBuffer, bitmap.PixelWidth, bitmap.PixelHeight, description, method, scalingRatio);
        }


        /// <summary>
        /// ファイル名からtif画像を縮小画像付きで、YCV画像化
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public YCVImage LoadFromTiffFileScaled(string fileName, double scalingRatio, ImageDescription description = null, BinningMethod method = BinningMethod.Average)
        {
            var bitmap = LoadTiffFileIntoBitmapSource(fileName);

            // 外部からDescriptionが渡されたらそちらを優先する
            description = description == null ? GetImageDescription(bitmap.Metadata as BitmapMetadata) : description;

            // トリミング
            bitmap = Stitcher.Crop(bitmap, description);

            // Cropping happens before the copy, so the buffer length and the scaled size follow
            // the cropped bitmap, not the file.
            CopyBitmapToMyBuffer(bitmap);
            return GetScaledYCVImage(ref imageBuffer, bitmap.PixelWidth, bitmap.PixelHeight, description, method, scalingRatio);
        }

        /// <summary>
        /// 縮小画像を返す
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="description"></param>
        /// <param name="method"></param>
        /// <param name="scalingRatio"></param>
        /// <returns></returns>
        public static YCVImage GetScaledYCVImage(ref ushort[] buf, int width, int height, ImageDescription description, BinningMethod method, double scalingRatio)
        {
            // Target size is the source size times the ratio, rounded half away from zero. For
            // example, 2048 × 0.25 = 512, and 1001 × 0.5 = 500.5 becomes 501.
            int w = (int)Math.Round(width * scalingRatio, 0, MidpointRounding.AwayFromZero);
            int h = (int)Math.Round(height * scalingRatio, 0, MidpointRounding.AwayFromZero);

            // Average mode still falls back to nearest sampling when either axis is not being
            // reduced; the averaging method makes that check.
            ushort[] rslt = (method == BinningMethod.Near) ? GetDownScaledImage(ref buf, width, height, w, h) : GetDownScaledImageAverage(ref buf, width, height, w, h);
            return new YCVImage()
            {
                data = rslt,
                Width = w,
                Height = h,
                Description = description
            };
        }

        /// <summary>
        /// YCV画像をファイル名からtif画像をyPix形式に変換する処理 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static YCVImage LoadFromTiffFileOrg(string fileName)
        {
            var bitmap = LoadTiffFileIntoBitmapSource(fileName);
            // Crops using the description read from the file itself.
            return CreateYCVImage(bitmap, GetImageDescription(bitmap.Metadata as BitmapMetadata));
        }

        /// <summary>
        /// YCV画像をファイル名からtif画像をyPix形式に変換する処理; ただしトリミングはしない 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static YCVImage LoadFromTiffFileOrgWithoutTrimming(string fileName)
        {
            var bitmap = LoadTiffFileIntoBitmapSource(fileName);
            // Same as LoadFromTiffFileOrg but keeps the full frame.
            return CreateYCVImageWithoutTrimming(bitmap, GetImageDescription(bitmap.Metadata as BitmapMetadata));
        }

        /// <summary>
        /// ほぼLoadFromTiffFileOrgだが、こちらは切り落とし部分を指定できる
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static YCVImage LoadFromTiffFileOrg(string fileName, int para)
        {
            var bitmap = LoadTiffFileIntoBitmapSource(fileName);
            // para is handed unchanged to the Stitcher.Crop overload that takes it.
            return CreateYCVImage(bitmap, GetImageDescription(bitmap.Metadata as BitmapMetadata), para);
        }

        /// <summary>
        /// ペーストマップ生成用画像から.tiff形式画像を読み込む
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static BitmapSource LoadFromMapTiffFile(string fileName, out ImageDescription description)
        {
            var bitmap = LoadTiffFileIntoBitmapSource(fileName);
            description = GetImageDescription(bitmap.Metadata as BitmapMetadata);

            // トリミング
            bitmap = Stitcher.Crop(bitmap, description);
            // Returns the cropped bitmap itself rather than pixel data, together with the
            // description used to crop it.
            return bitmap;
        }


        /// <summary>
        /// TEMP  標準TIFFファイル画像をYCV画像データに展開する．
        /// 動作確認のための仮実装．
        /// </summary>
        /// <param name="fInfo"></param>
        /// <returns></returns>
        public static YCVImage LoadFromStandardTiffFile(FileInfo fInfo)
        {
            var bitmap = LoadTiffFileIntoBitmapSource(fInfo.FullName);
            // No metadata is read here. The description holds only file names, Gray16 and the
            // current time, and this description also drives the crop inside CreateYCVImage.
            var description = new ImageDescription()
            {
                FileNameRelativePath = fInfo.Name,
                FileNameFullPath = fInfo.FullName,
                PixelFormat = PixelFormats.Gray16,
                TimeStamp = DateTime.Now
            };
            return CreateYCVImage(bitmap, description);
        }

        /// <summary>
        /// 縮小画像付きYCV画像に
        /// </summary>
        /// <param name="img"></param>
        /// <param name="scalingRatio"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public static YCVImage CreateYCVImageScaledDown(YCVImage img, double scalingRatio, BinningMethod method = BinningMethod.Average)
        {
            // The source array is only read; the result is a new image with the same description.
            return GetScaledYCVImage(ref img.data, img.Width, img.Height, img.Description, method, scalingRatio);
        }

        /// <summary>
        /// tiffファイルの内容から、そのDescriptionを返す
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static ImageDescription GetImageDescription(string fileName)
        {
            // Decodes the whole file just to read its metadata.
            return GetImageDescription(LoadTiffFileIntoBitmapSource(fileName).Metadata as BitmapMetadata);
        }


        /// <summary>
        /// Bitmapではなく、myBufferにコピー
        /// </summary>
        /// <param name="bitmap"></param>
        private void CopyBitmapToMyBuffer(BitmapSource bitmap)
        {
            // Example: a 2048 × 2048 Gray16 bitmap has a stride of 4096 bytes, so the buffer needs
            // 2048 × 2048 ushort entries.
            int stride = Stride.ConvertTo(bitmap);
            int length = stride / 2 * bitmap.PixelHeight;
            if (imageBuffer == null)
            {
                this.imageBuffer = new ushort[length];
            }
            else
            {
                // The buffer is reallocated only when the size changes. Array.Resize keeps the old
                // contents, which the full copy below then overwrites.
                if (imageBuffer.Length != length)
                {
                    Array.Resize(ref this.imageBuffer, length);
                }
            }

            // Int32Rect.Empty copies the whole bitmap; the ushort element type assumes two bytes
            // per pixel.
            bitmap.CopyPixels(Int32Rect.Empty, this.imageBuffer, stride, 0); ;
        }


        /// <summary>
        /// 単純に近傍でrescale
        /// </summary>
        /// <param name="sourceBuf"></param>
        /// <param name="orgW"></param>
        /// <param name="orgH"></param>
        /// <param name="scalingW"></param>
        /// <param name="scalingH"></param>
        /// <returns></returns>
        private static ushort[] GetDownScaledImage(ref ushort[] sourceBuf, int orgW, int orgH, int scalingW, int scalingH)
        {
            // Each destination pixel takes the source pixel at the truncated scaled position. With
            // 2048 source columns and 512 destination columns, destination column 3 reads source
            // column 12.
            ushort[] ret = new ushort[scalingW * scalingH];
            int retIndex = 0;

            double orgScaleYPerW = orgW / (double)scalingW;
            double orgScaleXPerH = orgH / (double)scalingH;

            for (int y = 0; y < scalingH; y++)
            {
                // Row offset into the source, assuming rows of exactly orgW entries with no
                // padding.
                int orgScalY = (int)(y * orgScaleXPerH) * orgW;
                for (int x = 0; x < scalingW; x++)
                {
                    ret[retIndex] = sourceBuf[(int)(x * orgScaleYPerW) + orgScalY];
                    retIndex++;
                }
            }
            return ret;
        }

        private static unsafe ushort[] GetDownScaledImageAverage(ref ushort[] sourceBuf, int orgW, int orgH, int scalingW, int scalingH)
        {
            double ratioX = orgW / (double)scalingW;
            double ratioY = orgH / (double)scalingH;
            // Averaging is used only when both axes shrink; an axis that stays the same size or
            // grows sends the whole image to nearest sampling.
            if (ratioX <= 1.0 || ratioY <= 1.0)
            {
                return GetDownScaledImage(ref sourceBuf, orgW, orgH, scalingW, scalingH);
            }

            int rsltLength = scalingW * scalingH;

            // 平均なのでできればintで割りたい。
            // 縮小後のintのバッファを生成しないために、sourceのushortを一時利用する

            GCHandle pinnedSourceBuf = GCHandle.Alloc(sourceBuf, GCHandleType.Pinned);
            ushort* sourceBufPointer = (ushort*)pinnedSourceBuf.AddrOfPinnedObject().ToPointer();

            // This array first counts contributions per destination pixel and is later overwritten
            // in place with the averages, so no second result array is needed. Counts are ushort,
            // so one destination pixel can gather at most 65535 source pixels.
            ushort[] retBuf = new ushort[rsltLength]; // 平均する際の回数用のカウントバッファ

            GCHandle pinnedRet = GCHandle.Alloc(retBuf, GCHandleType.Pinned);
            ushort* destCountBufPointer = (ushort*)pinnedRet.AddrOfPinnedObject().ToPointer();


            // 合計ははみ出すのでint
            IntPtr totalReserved = Marshal.AllocHGlobal(rsltLength * 4);
            // Sums go in unmanaged int memory, 4 bytes per destination pixel, because adding even
            // two 16-bit values can exceed a ushort. AllocHGlobal memory is not zeroed, hence the
            // loop below.
            int* destBufPointer = (int*)totalReserved.ToPointer();

            //verify initialize all 0
            for (int i = 0; i < rsltLength; i++)
            {
                destBufPointer[i] = 0;
            }

            // 並列処理の切れ目のチェック用
            // downscaleの方も行ベースの切れ目でしか並列処理しないので
            // この列ベースの切れ目でもよいはず
            int blockW = scalingH / Environment.ProcessorCount;

            // 切れ目のリストを作成
            List<int> parallelBlockList = new List<int>();
            // Boundaries are source row indices. A new block starts at the first source row whose
            // destination row reaches the next multiple of blockW, which is the number of
            // destination rows per processor.
            parallelBlockList.Add(0);

            // Example: orgH 2048, scalingH 512 and 8 processors give blockW 64 and ratioY 4, so
            // blocks start at source rows 0, 256, 512 … 1792 and end at 2048, making eight blocks.
            // Destination rows only grow with the source row, so with blockW of at least 1 each
            // destination row is fed by a single block, and the tasks write disjoint parts of both
            // buffers without locking.
            for (int i = 0; i < orgH; i++)
            {
                int destY = (int)(i / ratioY);
                if (parallelBlockList.Count * blockW <= destY)
                {
                    parallelBlockList.Add(i);
                }
            }

            // 最後の切れ目は末尾
            parallelBlockList.Add(orgH);

            // Each task handles one block of consecutive source rows.
            Parallel.For(0, parallelBlockList.Count - 1, (startIndex) =>
            {
                int startH = parallelBlockList[startIndex];
                int endH = parallelBlockList[startIndex + 1];

                // begin walks the block row by row, one entry per source pixel, so it relies on
                // rows being exactly orgW entries long.
                ushort* begin = sourceBufPointer + startH * orgW;
                for (int i = startH; i < endH; i++)
                {
                    int destInitialY = (int)(i / ratioY) * scalingW;
                    for (int k = 0; k < orgW; k++)
                    {
                        // The destination index is the source row and column, each divided by its
                        // ratio and truncated. That pixel's sum gets the source value and its
                        // count gets one.
                        int writeDestIndex = destInitialY + (int)(k / ratioX);
                        int* writeDestPointer = destBufPointer + writeDestIndex;
                        *writeDestPointer += *begin;
                        ushort* writeCountPointer = destCountBufPointer + writeDestIndex;
                        *writeCountPointer += 1;

                        begin++;
                    }
                }
            });

            // 合計を平均化
            for (int i = 0; i < rsltLength; i++)
            {
                *destCountBufPointer = (ushort)(*destBufPointer / *destCountBufPointer);
                // Integer division truncates: source values 10, 11, 12 and 13 sum to 46 over a
                // count of 4, giving 11. Both pointers then step to the next destination pixel.
                destBufPointer++;
                destCountBufPointer++;
            }

            // Unpins both arrays and releases the sum memory; the count array, now holding
            // averages, is the result.
            pinnedSourceBuf.Free();
            pinnedRet.Free();
            Marshal.FreeHGlobal(totalReserved);
            return retBuf;
        }


        /// <summary>
        /// tiffファイル読み込み
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static BitmapSource LoadTiffFileIntoBitmapSource(string fileName)
        {            
            // PreservePixelFormat keeps the file's own format, so 16-bit gray stays 16-bit for the
            // ushort copies, and OnLoad reads all pixel data during decoding. Only the first frame
            // is used.
            var decoder = new TiffBitmapDecoder(new Uri(fileName, UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);            
            return decoder.Frames[0];
        }

        /// <summary>
        /// tifファイル内に格納されたYCV-メタタグ情報から、画像情報を取得するメソッド
        /// </summary>
        /// <param name="tiffMetadata"></param>
        /// <returns></returns>
        public static ImageDescription GetImageDescription(BitmapMetadata tiffMetadata)
        {
            // もし古い記述方法の場合はこの記述
            var tagged = (string)tiffMetadata.GetQuery(Exif.MakerNote.ToString());            
            // A non-empty MakerNote string takes priority over the ImageDescription tag. If the
            // frame has no BitmapMetadata, the cast yields null and the GetQuery call above throws
            // NullReferenceException.
            if (!string.IsNullOrEmpty(tagged))
            {
                return ImageDescriptionDecoder.DecodeLegacy(tagged);
            }

            // 新しい記述方法の場合はこの記述 
            var timgStringData = (string)tiffMetadata.GetQuery(Exif.ImageDescription.ToString());
            var retDescription = ImageDescriptionDecoder.DecodeImageDescription(timgStringData);
            // Neither tag decoded to a description, so the file is rejected as not being in this
            // format.
            if (retDescription == null)
            {
                throw new FileFormatException("This imege is not valid CQ1 image. has not contains ImageDescription tag (270).");
            }

            return retDescription;
        }
        
        /// <summary>
        /// YCV画像を生成する．
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        private static YCVImage CreateYCVImage(BitmapSource bitmap, ImageDescription description)
        {
            // Cropping comes first, so the width, height and pixel data all describe the cropped
            // region.
            bitmap = Stitcher.Crop(bitmap, description);
            int stride = Stride.ConvertTo(bitmap);
            // stride/2 ushorts per row, matching the stride given to CopyPixels.
            ushort[] ycvImageData = new ushort[stride / 2 * bitmap.PixelHeight];
            bitmap.CopyPixels(Int32Rect.Empty, ycvImageData, stride, 0);

            YCVImage ret = new YCVImage()
            {
                Width = bitmap.PixelWidth,
                Height = bitmap.PixelHeight,
                data = ycvImageData,
                Description = description
            };
            return ret;
        }

        /// <summary>
        /// YCV画像を生成する．
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        private static YCVImage CreateYCVImageWithoutTrimming(BitmapSource bitmap, ImageDescription description)
        {
            // Same as CreateYCVImage but keeps the full decoded frame.
            int stride = Stride.ConvertTo(bitmap);
            ushort[] ycvImageData = new ushort[stride / 2 * bitmap.PixelHeight];
            bitmap.CopyPixels(Int32Rect.Empty, ycvImageData, stride, 0);

            YCVImage ret = new YCVImage()
            {
                Width = bitmap.PixelWidth,
                Height = bitmap.PixelHeight,
                data = ycvImageData,
                Description = description
            };
            return ret;
        }

        /// <summary>
        /// YCV画像を生成する．こちらは切り落とし部分を指定できる
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        private static YCVImage CreateYCVImage(BitmapSource bitmap, ImageDescription description, int para)
        {
            // The only difference from the two-argument overload is the para value handed to
            // Stitcher.Crop.
            bitmap = Stitcher.Crop(bitmap, description, para);
            int stride = Stride.ConvertTo(bitmap);
            ushort[] ycvImageData = new ushort[stride / 2 * bitmap.PixelHeight];
            bitmap.CopyPixels(Int32Rect.Empty, ycvImageData, stride, 0);

            YCVImage ret = new YCVImage()
            {
                Width = bitmap.PixelWidth,
                Height = bitmap.PixelHeight,
                data = ycvImageData,
                Description = description
            };
            return ret;
        }

        // Private fields

        private ushort[] imageBuffer;
        /// <summary>
        /// Backing field for the lazily created Stitcher property. It is static, so every loader
        /// shares it.
        /// </summary>
        private static Stitcher stitcher;
    }
}
