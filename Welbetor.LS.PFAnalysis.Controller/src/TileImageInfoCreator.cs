/*
 * Builds the list of image records for one virtual channel at a given column, row, field, time and
 * z, either as the tiles that make up a tiled image or as the projected correction image. A
 * virtual channel is resolved through its reference channel in the block's channel list. Both
 * lookup paths return null when that channel or the first record is missing, or when the stop flag
 * is set, and throw when the first record's size is out of range. The running and stop flags and
 * the log callback are not held here but read and written straight through to the wrapped
 * VirtualChannelImageInfoCreator, so a stop set through either object is seen by both. The private
 * pixel routines work on images in place: plain 16-bit pasting with edge clipping, filling with a
 * default value, and summing overlapping tiles into a 32-bit image with a per-pixel count that is
 * later turned into an average.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Utility;
using System.Threading.Tasks;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 仮想チャンネルのタイル画像情報を作成するクラス
    /// </summary>
    internal class TileImageInfoCreator
    {
        /// <summary>仮想チャンネルの画像情報を作成するクラス</summary>
        private VirtualChannelImageInfoCreator imageCreator;

        /// <summary> 仮想チャンネルのタイル画像情報作成で使用する最大画像サイズ </summary>
        private int maxImageSize = 20000;
        /// <summary>
        /// Either side under 10 or over 20000 pixels is rejected by CheckImageSize.
        /// </summary>
        private int minImageSize = 10;

        #region プロパティ

        /// <summary>
        /// The creator is stored without a null check, and every property below dereferences it, so
        /// a null argument only fails when a property is first read or set.
        /// </summary>
        public TileImageInfoCreator(VirtualChannelImageInfoCreator imageCreator)
        {
            this.imageCreator = imageCreator;
        }

        internal VirtualChannelImageInfoCreator ImageCreator
        {
            get { return imageCreator; }
        }

        internal bool IsRunning
        {
            get
            {
                return imageCreator.IsRunning;
            }
            set
            {
                imageCreator.IsRunning = value;
            }
        }
        /// <summary>
        /// The create methods check this flag between lookup steps, so setting it during a call
        /// makes the next check return null instead of a partial list.
        /// </summary>
        internal bool IsStop
        {
            get
            {
                return imageCreator.IsStop;
            }
            set
            {
                imageCreator.IsStop = value;
            }
        }

        internal Action<object, ILogObject> OccurredLog { get { return imageCreator.OccurredLog; } }

        #endregion
        #region Publicメソッド

        /// <summary>
        /// paramKey reaches only the tile path; the projected path does not take it.
        /// </summary>
        public List<ImageInfo> CreateCorrectionImage(int paramKey, ExMeasurementBlock block, ChannelSetting chSetting, Channel virtualCh, int col, int row, int field, int time, int z, ref List<Exception> exceptionList)
        {
            List<ImageInfo> imageList = null;
            // 投影Fの場合は、tileの画像情報を作成
            if (chSetting.FTarget == FTargetEnum.Tile)
            {
                // Registered tiles are requested only when the T target is Reg.
                imageList = CreateTileImage(paramKey, block, virtualCh, col, row, field, time, z, chSetting.TTarget == TTargetEnum.Registration, ref exceptionList);
            }
            else
            {
                // tileでない場合は、投影後画像の画像情報を作成
                imageList = CreateTRegImage(block, virtualCh, col, row, field, time, z, ref exceptionList);
            }
            // A non-null result always holds at least one record, because both branches return
            // null rather than an empty list.
            return imageList;
        }

        /// <summary>
        /// 仮想チャンネルのtileギャラリ画像を作成する
        /// </summary>
        public List<ImageInfo> CreateTileImage(int paramKey, ExMeasurementBlock block, Channel virtualCh, int col, int row, int field, int time, int z, bool isReg, ref List<Exception> exceptionList)
        {
            #region 基本情報の取得
            MeasurementBlock metBlock = block;//ブロック情報
            // The virtual channel's data is read from its reference channel; without a match
            // nothing is returned.
            Welbetor.LS.PFData.MetaData.Channel metCch = metBlock.ChannelList.Where(item => item.Index == virtualCh.ReferenceChannel).FirstOrDefault();
            if (metCch == null || IsStop) return null;

            // Tile records are fetched by the reference channel's index, not the virtual
            // channel's, and isReg selects the registered set.
            List<TileImageInfo> tileInfoList = block.GetTileImageInfoList(paramKey, col, row, field, time, metCch.Index, isReg);
            // Only the first tile record is used for the size check and the tile lookup.
            TileImageInfo tileInfo = tileInfoList.Count > 0 ? tileInfoList.First() : null;
            if (tileInfo == null || IsStop) return null;

            // Throws ImageSizeException rather than returning null, so callers get an exception
            // for implausible sizes.
            CheckImageSize(tileInfo);

            // タイルの情報を取得し、取得した情報に画像を貼り付ける
            var tilelocationList = GetTileLocationList(tileInfo, block, virtualCh, metCch, z);
            // An empty location list, after any fallback in GetTileLocationList, also ends the
            // call with null.
            if (tileInfo == null || tilelocationList.Count == 0 || IsStop) return null;

            List<ImageInfo> imageList = new List<ImageInfo>();
            // Only the image record of each pair is kept, in the order of the location list.
            foreach (var tileLocation in tilelocationList)
            {
                imageList.Add(tileLocation.Item2);
            }

            return imageList;

            #endregion

        }

        /// <summary>
        /// 投影後画像の画像情報を作成する
        /// </summary>
        public List<ImageInfo> CreateTRegImage(ExMeasurementBlock block, Channel virtualCh, int col, int row, int field, int time, int z, ref List<Exception> exceptionList)
        {

            #region 基本情報の取得
            MeasurementBlock metBlock = block;//ブロック情報
            // Same reference-channel lookup as the tile path; a virtual channel with no matching
            // reference yields null.
            Welbetor.LS.PFData.MetaData.Channel metCch = metBlock.ChannelList.Where(item => item.Index == virtualCh.ReferenceChannel).FirstOrDefault();

            if (metCch == null || IsStop) return null;

            // Correction records are looked up by z directly, with the last argument passed as
            // null; there is no registration flag on this path.
            List<ImageInfo> imageInfoList = block.GetCorrectionImageInfoList(col, row, field, time, z, metCch.Index, null);
            ImageInfo imageInfo = imageInfoList.Count > 0 ? imageInfoList.First() : null;
            if (imageInfo == null || IsStop) return null;
            // Only the first record is size-checked, and an oversized or undersized first record
            // throws before anything is returned.
            CheckImageSize(imageInfo);

            // The whole list is returned, not only the first record that was checked.
            return imageInfoList;

            #endregion

        }


        /// <summary>
        /// Returns location and image-record pairs in the order the block's lookup gives them; a
        /// projection other than None is passed as its enum name.
        /// </summary>
        private List<System.Tuple<TileLocation, ImageInfo>> GetTileLocationList(TileImageInfo tileInfo, ExMeasurementBlock block, Channel virtualCh, Welbetor.LS.PFData.MetaData.Channel metCch, int z)
        {
            // タイルの位置情報を取得
            var zProjection = virtualCh.ZProjection == ProjectionType.None ? "NotSpecified" : virtualCh.ZProjection.ToString();
            // An undefined projection is passed to the lookup as "NotSpecified".
            List<TileLocation> tileLocationList = block.GetTileLocationList(tileInfo.ID, z, zProjection);

            // The fallback applies only to channels with original data; for other channels an
            // empty lookup stays empty and the caller returns null.
            if (metCch.HasOriginalData && zProjection != null)
            {
                if (tileLocationList == null || tileLocationList.Count == 0)
                {
                    // For channels with original data, an empty projected lookup falls back to a
                    // lookup without z or projection.
                    tileLocationList = block.GetTileLocationList(tileInfo.ID, null, null);
                }
            }

            List<System.Tuple<TileLocation, ImageInfo>> locationList = new List<System.Tuple<TileLocation, ImageInfo>>();

            if (tileLocationList != null)
            {
                // Image records for all locations are fetched at once as a dictionary keyed by
                // image key, then matched per location below.
                var imageInfoDic = block.GetImageInfoDic(tileLocationList);
                foreach (var tileLocation in tileLocationList)
                {
                    // Locations whose image key has no image record are dropped silently.
                    if (imageInfoDic.ContainsKey(tileLocation.ImageKey))
                    {
                        locationList.Add(new System.Tuple<TileLocation, ImageInfo>(tileLocation, imageInfoDic[tileLocation.ImageKey]));
                    }
                }
            }

            return locationList;

        }

        /// <summary>
        /// 画像を指定位置に貼り付ける
        /// </summary>
        /// <param name="tileImage">貼り付け先の画像</param>
        /// <param name="image">貼り付ける画像</param>
        /// <param name="x">貼り付け位置X</param>
        /// <param name="y">貼り付け位置Y</param>
        private unsafe void PasteImage(IImage tileImage, IImage image, int x, int y)
        {
            //画像を張り付ける位置
            int startImageWidth = x < 0 ? Math.Abs(x) : 0;
            // Negative offsets skip the source's leading columns and rows, e.g. x = -5 starts
            // copying at source column 5.
            int startImageHeight = y < 0 ? Math.Abs(y) : 0;

            // End columns and rows are clipped to the destination, e.g. x = 90, width 20,
            // destination width 100 copies source columns 0 to 9.
            int endImageWidth = x + image.Width > tileImage.Width ? image.Width - (x + image.Width - tileImage.Width) : image.Width;
            // Rows are clipped against the destination height the same way columns are clipped
            // against its width.
            int endImageHeight = y + image.Height > tileImage.Height ? image.Height - (y + image.Height - tileImage.Height) : image.Height;

            //画像の貼り付け先
            int tilePointerOffsetX = startImageWidth == 0 ? x : 0;
            // With a negative y, starting at source row -y and offsetting by +y again maps that
            // row to destination row 0.
            int tilePointerOffsetY = startImageHeight == 0 ? y : -startImageHeight;

            //画像情報の取得
            byte* tile_pointer_byte = (byte*)tileImage.ImageData.ToPointer();
            int tile_stride = tileImage.Stride;

            byte* image_pointer_byte = (byte*)image.ImageData.ToPointer();
            // Partitioner.Create throws when the end row is not past the start row, so the pasted
            // image must overlap the destination by at least one row.
            int image_stride = image.Stride;

            // 範囲を分割して並列実行による高速化
            Parallel.ForEach(Partitioner.Create(startImageHeight, endImageHeight), range =>
            {
                for (int image_line = range.Item1; image_line < range.Item2; image_line++)
                {
                    // Each worker handles its own rows, so destination writes from parallel
                    // partitions never overlap.
                    ushort* tipoint = (ushort*)(tile_pointer_byte + (tile_stride * (image_line + tilePointerOffsetY))) + tilePointerOffsetX;
                    // The source starts at column startImageWidth while the destination starts at
                    // tilePointerOffsetX, so with x = -5 source column 5 lands on destination
                    // column 0.
                    ushort* imipoint = (ushort*)(image_pointer_byte + (image_stride * image_line)) + startImageWidth;
                    for (int image_x = startImageWidth; image_x < endImageWidth; image_x++)
                    {
                        *tipoint = *imipoint;
                        // Both pointers step as ushort, so both images are read and written as
                        // 16-bit pixels.
                        tipoint++;
                        imipoint++;
                    }
                }
            });


        }

        /// <summary>
        /// Fills every pixel of a 16-bit image with defVal, one band of rows per worker; each row
        /// starts at its stride, so bytes past the width are left untouched.
        /// </summary>
        private unsafe void SetDefVal(IImage image, ushort defVal)
        {
            byte* image_pointer_byte = (byte*)image.ImageData.ToPointer();
            int image_stride = image.Stride;

            // 範囲を分割して並列実行による高速化
            Parallel.ForEach(Partitioner.Create(0, image.Height), range =>
            {
                for (int image_line = range.Item1; image_line < range.Item2; image_line++)
                {
                    ushort* imipoint = (ushort*)(image_pointer_byte + (image_stride * image_line));
                    for (int image_x = 0; image_x < image.Width; image_x++)
                    {
                        *imipoint = defVal;
                        imipoint++;
                    }
                }
            });
        }

        /// <summary>
        /// Accumulating paste: each covered destination pixel gains the source value in a 32-bit
        /// sum and one in the 16-bit count, e.g. two tiles of 100 and 300 over one pixel leave sum
        /// 400 and count 2.
        /// </summary>
        private unsafe void PasteImage(IImage tileImage, IImage tileCountImage, IImage image, int x, int y)
        {
            //画像を張り付ける位置
            int startImageWidth = x < 0 ? Math.Abs(x) : 0;
            int startImageHeight = y < 0 ? Math.Abs(y) : 0;

            int endImageWidth = x + image.Width > tileImage.Width ? image.Width - (x + image.Width - tileImage.Width) : image.Width;
            int endImageHeight = y + image.Height > tileImage.Height ? image.Height - (y + image.Height - tileImage.Height) : image.Height;

            //画像の貼り付け先
            int tilePointerOffsetX = startImageWidth == 0 ? x : 0;
            // Offsets follow the same clipping rule as the plain paste above.
            int tilePointerOffsetY = startImageHeight == 0 ? y : -startImageHeight;

            //画像情報の取得
            byte* tile_pointer_byte = (byte*)tileImage.ImageData.ToPointer();
            int tile_stride = tileImage.Stride;

            byte* tileCount_pointer_byte = (byte*)tileCountImage.ImageData.ToPointer();
            int tileCount_stride = tileCountImage.Stride;

            byte* image_pointer_byte = (byte*)image.ImageData.ToPointer();
            int image_stride = image.Stride;

            Parallel.ForEach(Partitioner.Create(startImageHeight, endImageHeight), range =>
            {
                for (int image_line = range.Item1; image_line < range.Item2; image_line++)
                {
                    // The destination holds 32-bit sums so adding many 16-bit tiles does not
                    // overflow; the count image stays 16-bit.
                    int* tipoint = (int*)(tile_pointer_byte + (tile_stride * (image_line + tilePointerOffsetY))) + tilePointerOffsetX;
                    // The count image is addressed with the same offsets as the sum image, but
                    // only tileImage's size drives the clipping, so both must share its width and
                    // height.
                    ushort* tCipoint = (ushort*)(tileCount_pointer_byte + (tileCount_stride * (image_line + tilePointerOffsetY))) + tilePointerOffsetX;
                    ushort* imipoint = (ushort*)(image_pointer_byte + (image_stride * image_line)) + startImageWidth;
                    for (int image_x = startImageWidth; image_x < endImageWidth; image_x++)
                    {
                        *tipoint = *tipoint + *imipoint;
                        *tCipoint = (ushort)(*tCipoint + 1);
                        tipoint++;
                        tCipoint++;
                        imipoint++;
                    }
                }
            });


        }

        /// <summary>
        /// Writes the average into the count image, not the sum image; a pixel no tile covered,
        /// with count 0, gets defVal instead of a division by zero.
        /// </summary>
        private unsafe void CreateAverageImage(IImage image, IImage countImage, ushort defVal)
        {
            byte* image_pointer_byte = (byte*)image.ImageData.ToPointer();
            int image_stride = image.Stride;

            byte* countImage_pointer_byte = (byte*)countImage.ImageData.ToPointer();
            int countImage_stride = countImage.Stride;

            Parallel.ForEach(Partitioner.Create(0, image.Height), range =>
            {
                for (int image_line = range.Item1; image_line < range.Item2; image_line++)
                {
                    int* imipoint = (int*)(image_pointer_byte + (image_stride * image_line));
                    ushort* cipoint = (ushort*)(countImage_pointer_byte + (countImage_stride * image_line));
                    for (int image_x = 0; image_x < image.Width; image_x++)
                    {
                        *cipoint = (*cipoint == 0) ? defVal : (ushort)(*imipoint / *cipoint);
                        imipoint++;
                        cipoint++;
                    }
                }
            });
        }

        /// <summary>
        /// 画像サイズが適正かどうか判断する
        /// </summary>
        /// <param name="imageInfo">判定対象の画像情報</param>
        private void CheckImageSize(ImageInfo imageInfo)
        {
            // The size check applies to width and height independently; both must lie within 10 to
            // 20000.
            if (imageInfo.Width > maxImageSize || imageInfo.Height > maxImageSize || imageInfo.Width < minImageSize || imageInfo.Height < minImageSize)
            {
                // The message gives width then height, e.g. "The size is 5 * 300" for a
                // 5-pixel-wide image.
                throw new ImageSizeException("The size is " + imageInfo.Width + " * " + imageInfo.Height);
            }
        }

        #endregion

        /// <summary>
        /// Nested in TileImageInfoCreator, so outside code names it
        /// TileImageInfoCreator.ImageSizeException; it only carries a message.
        /// </summary>
        public class ImageSizeException : Exception
        {
            public ImageSizeException(string message) : base(message)
            {
            }

        }
    }
}
