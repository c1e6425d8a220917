/*
 * Builds one corrected image for a well position, either by stitching the fields of a tile into
 * one 16-bit mosaic or, for non-tile settings, by handing the whole image to the wrapped
 * VirtualChannelCreator. CreateCorrectionImage picks the path. The tile path finds the reference
 * channel, takes the first tile description, checks its binned size, pairs the tile's locations
 * with their image metadata, and pastes each overlapping field's corrected image at its binned,
 * averaged position. The run and stop flags and the log callback belong to the wrapped creator, so
 * a stop request set through either object is seen by both. Pixel filling and copying run
 * row-parallel over raw 16-bit buffers through unsafe pointers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;

namespace Welbetor.LS.PFAnalysis.Controller
{
    class TileImageCreator
    {
        /// <summary>
        /// Does the per-field correction work for both paths and holds the shared run, stop and log
        /// state that this class only forwards.
        /// </summary>
        private VirtualChannelCreator imageCreator;

        /// <summary>
        /// Upper and lower bounds, in pixels, that CheckImageSize applies to the binned width and
        /// height; both bounds are inclusive.
        /// </summary>
        private int maxImageSize = 20000;
        private int minImageSize = 10;

        internal VirtualChannelCreator ImageCreator
        {
            get { return this.imageCreator; }
        }

        /// <summary>
        /// The creator is stored as given and is used for every per-field image and for the whole
        /// non-tile image, so it must be ready before any Create method is called.
        /// </summary>
        public TileImageCreator(VirtualChannelCreator imageCreator)
        {
            this.imageCreator = imageCreator;
        }

        /// <summary>
        /// Forwards to the wrapped creator, so reading or setting it here and there reads or sets
        /// one value.
        /// </summary>
        internal bool IsRunning
        {
            get { return this.imageCreator.IsRunning; }
            set { this.imageCreator.IsRunning = value; }
        }

        /// <summary>
        /// Checked between the main steps and after each pasted field; it is the only way a running
        /// build is cut short.
        /// </summary>
        internal bool IsStop
        {
            get { return this.imageCreator.IsStop; }
            set { this.imageCreator.IsStop = value; }
        }

        internal Action<object, ILogObject> OccurredLog
        {
            get { return this.imageCreator.OccurredLog; }
        }


        /// <summary>
        /// Returns null when the reference channel or its image information cannot be found, or
        /// when a stop was requested. An out-of-range binned size throws ImageSizeException, which
        /// propagates to the caller.
        /// </summary>
        public ImageData CreateCorrectionImage(int paramKey, ExMeasurementBlock block, ChannelSetting chSetting, Channel virtualCh, int col, int row, int field, int time, int z, ref List<Exception> exceptionList)
        {
            ImageData image = null;

            if (chSetting.FTarget == FTargetEnum.Tile)
            {
                // Only the registration target (TTarget == Registration) selects registered tile positions.
                // Any FTarget other than Tile takes the non-tile path.
                image = this.CreateTileImage(paramKey, block, virtualCh, col, row, field, time, z, chSetting, chSetting.TTarget == TTargetEnum.Registration, ref exceptionList);
            }
            else
            {
                image = this.CreateTRegImage(block, virtualCh, col, row, field, time, z, chSetting, ref exceptionList);
            }

            return image;
        }

        /// <summary>
        /// Tile画像を作成する
        /// </summary>
        /// <param name="block">N.D.2ファイルの情報が内包されたクラス</param>
        /// <param name="virtualCh">どのグループ(CHGroup)で行う演算か</param>
        /// <param name="chSetting">演算の設定</param>
        /// <param name="exceptionList">Exceptionを格納するリスト</param>
        /// <returns>撮影場所と、そこでの補正画像</returns>
        public ImageData CreateTileImage(int paramKey, ExMeasurementBlock block, Channel virtualCh, int col, int row, int field, int time, int z, ChannelSetting chSetting, bool isReg, ref List<Exception> exceptionList)
        {
            // The reference channel is the metadata channel whose Index equals the virtual
            // channel's ReferenceChannel; all lookups below use its index.
            var metCch = block.ChannelList.Where(item => item.Index == virtualCh.ReferenceChannel).FirstOrDefault();
            if (metCch == null || this.IsStop)
            {
                return null;
            };

            // Only the first tile description is used; any others for the same position are
            // ignored.
            var tileImageInfoList = block.GetTileImageInfoList(paramKey, col, row, field, time, metCch.Index, isReg);
            var tileImageInfo = tileImageInfoList.Count > 0 ? tileImageInfoList.First() : null;
            if (tileImageInfo == null || this.IsStop)
            {
                return null;
            };

            // Throws before any buffer is allocated, so a tile that is too large or too small
            // after binning never reaches the pixel code.
            this.CheckImageSize(tileImageInfo, chSetting.BinningFactor);

            var tileLocationList = this.GetTileLocationList(tileImageInfo, block, virtualCh, metCch, z);
            if (tileImageInfo == null || tileLocationList.Count == 0 || this.IsStop)
            {
                return null;
            }

            // Reads the ImageInfo of every pair, so the disposals below must come after this call.
            var tileImage = this.CreateTileImageWithBinningFactor(block, virtualCh, tileImageInfo, tileLocationList, col, row, time, z, chSetting, ref exceptionList);

            // The ImageInfo objects belong to this method once GetTileLocationList has paired
            // them, and they are released here on the success path.
            foreach (var item in tileLocationList)
            {
                item.Item2.Dispose();
            }

            return tileImage;
        }

        /// <summary>
        /// The non-tile path checks the reference image's binned size and then lets the wrapped
        /// creator build the whole image for the given z.
        /// </summary>
        public ImageData CreateTRegImage(ExMeasurementBlock block, Channel virtualCh, int col, int row, int field, int time, int z, ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            var metCch = block.ChannelList.Where(item => item.Index == virtualCh.ReferenceChannel).FirstOrDefault();
            if (metCch == null || this.IsStop)
            {
                return null;
            };

            // The first matching image info serves only for the size check; the image itself comes
            // from the wrapped creator.
            var imageInfoList = block.GetCorrectionImageInfoList(col, row, field, time, z, metCch.Index, null);
            var imageInfo = imageInfoList.Count > 0 ? imageInfoList.First() : null;
            if (imageInfo == null || this.IsStop)
            {
                return null;
            };

            this.CheckImageSize(imageInfo, chSetting.BinningFactor);

            return this.ImageCreator.CreateVirtualChannel_Main(block, virtualCh, col, row, field, time, z, false, chSetting, ref exceptionList);
        }

        private List<Tuple<TileLocation, ImageInfo>> GetTileLocationList(TileImageInfo tileInfo, ExMeasurementBlock block, Channel virtualCh, PFData.MetaData.Channel metCch, int z)
        {
            // An unset projection is looked up under the name "NotSpecified"; any other projection
            // uses its enum name.
            var projection = virtualCh.ZProjection == ProjectionType.None ? "NotSpecified" : virtualCh.ZProjection.ToString();
            var locationList = block.GetTileLocationList(tileInfo.ID, z, projection);

            // For a reference channel with original data, a lookup that finds no locations for
            // this z and projection is retried with neither, so the tile falls back to its stored
            // locations.
            if (metCch.HasOriginalData && projection != null)
            {
                if (locationList == null || locationList.Count == 0)
                {
                    locationList = block.GetTileLocationList(tileInfo.ID, null, null);
                }
            }

            var list = new List<Tuple<TileLocation, ImageInfo>>();
            if (locationList != null)
            {
                // Each location is kept only if its ImageKey has an entry in the dictionary;
                // locations without image information are dropped without error.
                var imageInfoDic = block.GetImageInfoDic(locationList);
                foreach (var loc in locationList)
                {
                    if (imageInfoDic.ContainsKey(loc.ImageKey))
                    {
                        list.Add(new Tuple<TileLocation, ImageInfo>(loc, imageInfoDic[loc.ImageKey]));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Diviの設定によって得られる画像の大きさが変わったTile画像を作成する
        /// </summary>
        /// <param name="block">N.D.2ファイルの情報が内包されたクラス</param>
        /// <param name="locationList">メタデータのイメージ番号, 位置補正された座標情報, taleInfoなどのリスト</param>
        /// <param name="virtualCh">どのグループ(CHGroup)で行う演算か</param>
        /// <param name="chSetting">演算の設定</param>
        /// <param name="tileInfo">metaDataから取得したTile画像のイメージ情報</param>
        /// <returns>Tileの画像情報と、Tile画像</returns>
        private ImageData CreateTileImageWithBinningFactor(ExMeasurementBlock block, Channel virtualCh, TileImageInfo tileInfo, List<Tuple<TileLocation, ImageInfo>> locationList, int col, int row, int time, int z, ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // The tile description is changed in place, and the same object is returned as the
            // Info of the result.
            tileInfo.ZIndex = z;
            tileInfo.IsProjection = virtualCh.ZProjection != ProjectionType.None;
            if (!tileInfo.IsProjection)
            {
                // For a plain (non-projected) tile the reported Z is the mean Z of its field
                // images, e.g. images at 10.0 and 12.0 give 11.0.
                tileInfo.Z = locationList.Average(item => item.Item2.Z);
            }

            var useSingleZ = true;
            // The ZIndex of the first location is the reference; a single differing ZIndex clears
            // useSingleZ.
            var zIndex = locationList != null && locationList.Count > 0 ? locationList.First().Item2.ZIndex : 1;
            foreach (var item in locationList)
            {
                if (zIndex != item.Item2.ZIndex)
                {
                    useSingleZ = false;
                    break;
                }
            }

            // 指定ZIndexが含まれていないもしくは2D
            if (useSingleZ || tileInfo.IsProjection)
            {
                return this.CreateTileImageSingleZ(block, virtualCh, tileInfo, locationList, col, row, time, z, chSetting, ref exceptionList);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Integer division truncates, so 1001 at factor 4 gives 250. A factor of zero throws
        /// DivideByZeroException.
        /// </summary>
        private int CalculateBinnedValue(int valueToConvert, int binningFactor)
        {
            return valueToConvert / binningFactor;
        }

        private ImageData CreateTileImageSingleZ(ExMeasurementBlock block, Channel virtualCh, TileImageInfo tileInfo, List<Tuple<TileLocation, ImageInfo>> locationList, int col, int row, int time, int z, ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // The tile is the ROI rectangle when one is enabled, otherwise the whole tile from
            // origin (0, 0).
            int width, height, left, top;

            if (tileInfo.Size.EnabledROI)
            {
                width = tileInfo.Size.ROIWidth.Value;
                height = tileInfo.Size.ROIHeight.Value;
                left = tileInfo.Size.ROIX.Value;
                top = tileInfo.Size.ROIY.Value;
            }
            else
            {
                width = tileInfo.Width;
                height = tileInfo.Height;
                left = 0;
                top = 0;
            }

            // The ROI origin (left, top) is binned along with the width and height, so the later
            // comparison uses the same scale as the binned field positions. Example: ROI width
            // 1000 at factor 4 gives a 250-pixel tile.
            width = this.CalculateBinnedValue(width, chSetting.BinningFactor);
            height = this.CalculateBinnedValue(height, chSetting.BinningFactor);
            left = this.CalculateBinnedValue(left, chSetting.BinningFactor);
            top = this.CalculateBinnedValue(top, chSetting.BinningFactor);

            // Right and bottom are exclusive edges in binned pixels, e.g. left 100 and width 250
            // give right 350.
            int right = left + width;
            int bottom = top + height;

            // The mosaic is 16-bit, and a zero data pointer means the buffer could not be
            // allocated, in which case the method returns null.
            var tileImage = new YImage(Image.ImageType.U16, width, height);
            if (tileImage.ImageData == IntPtr.Zero)
            {
                return null;
            }
            // Pixels that no field image covers keep this default value in the result.
            this.SetDefVal(tileImage, (ushort)tileInfo.DefaultPixelValue);

            if (this.IsStop)
            {
                tileImage.Dispose();
                return null;
            }

            // All locations of one field form one group and are pasted once. Groups come in order
            // of the field's first appearance, so where fields overlap the later field overwrites
            // the earlier one.
            foreach (var group in locationList.GroupBy(locInfo => new { locInfo.Item2.FieldIndex }))
            {
                double xLoc = 0;
                double yLoc = 0;
                double xOffset = 0;
                double yOffset = 0;
                double imageWidth = 0;
                double imageHeight = 0;

                int count = 0;

                // 1filedに対し複数イメージが設定されている場合はポジションを補正する
                foreach (var item in group)
                {
                    // Positions and sizes are binned before averaging, but offsets stay unbinned
                    // and are handed to the creator as they are.
                    xLoc += this.CalculateBinnedValue(item.Item1.XLoc, chSetting.BinningFactor);
                    yLoc += this.CalculateBinnedValue(item.Item1.YLoc, chSetting.BinningFactor);
                    xOffset += item.Item1.XOffset;
                    yOffset += item.Item1.YOffset;

                    imageWidth += this.CalculateBinnedValue((int)item.Item2.Width, chSetting.BinningFactor);
                    imageHeight += this.CalculateBinnedValue((int)item.Item2.Height, chSetting.BinningFactor);

                    count++;
                }

                // Each group has at least one location, so count is never zero here. Example:
                // binned x positions 100 and 104 average to 102.
                xLoc /= count;
                yLoc /= count;
                xOffset /= count;
                yOffset /= count;
                imageWidth /= count;
                imageHeight /= count;

                // Tile画像の指定範囲内にイメージがあるかどうか
                if (!(xLoc + imageWidth < left || right < xLoc || yLoc + imageHeight < top || bottom < yLoc))
                {
                    int imageField = group.Key.FieldIndex;
                    // A field whose images all share one ZIndex uses that ZIndex. A field with
                    // mixed ZIndex values falls back to 1.
                    int imageCh = group.All(g => g.Item2.ZIndex == group.First().Item2.ZIndex) ? group.First().Item2.ZIndex : 1;

                    // Builds the corrected image for just this field at the averaged sub-pixel
                    // offset; a null result or null data leaves that area at the default value.
                    var image = this.imageCreator.CreateVirtualChannel_Main(block.BaseBlock, virtualCh, col, row, imageField, time, imageCh, xOffset, yOffset, chSetting, ref exceptionList);

                    if (image != null)
                    {
                        if (image.Data != null)
                        {
                            // The paste position is the rounded average converted to tile
                            // coordinates. Example: binned left 100 and xLoc 130.5 round to 131,
                            // so the field lands at column 31.
                            this.PasteImage(tileImage, image.Data, (int)Math.Round(xLoc, MidpointRounding.AwayFromZero) - left, (int)Math.Round(yLoc, MidpointRounding.AwayFromZero) - top);
                            // The field image and its info are released right after pasting, so
                            // only one field image is held at a time.
                            image.Data.Dispose();
                        }
                        image.Info.Dispose();
                    }
                    // After a stop the partly filled tile is still returned, not null.
                    if (this.IsStop) break;
                }
            }

            return new ImageData() { Info = tileInfo, Data = tileImage };
        }

        /// <summary>
        /// Copies the part of a 16-bit image that falls inside the tile, with its top-left corner
        /// at (x, y), clipping on all four sides. Example: x = -3, y = 5, a 10x10 image and a 20x12
        /// tile copy image columns 3 to 9 into tile columns 0 to 6, and image rows 0 to 6 into tile
        /// rows 5 to 11.
        /// </summary>
        private unsafe void PasteImage(IImage tileImage, IImage image, int x, int y)
        {
            var startImageWidth = x < 0 ? Math.Abs(x) : 0;
            var startImageHeight = y < 0 ? Math.Abs(y) : 0;
            var endImageWidth = x + image.Width > tileImage.Width ? image.Width - (x + image.Width - tileImage.Width) : image.Width;
            var endImageHeight = y + image.Height > tileImage.Height ? image.Height - (y + image.Height - tileImage.Height) : image.Height;
            var tilePointerOffsetX = startImageWidth == 0 ? x : 0;
            // For a negative y the offset equals y, so image row startImageHeight lands on tile
            // row 0; for a negative x the column start in the image does the same and the tile
            // column offset is 0.
            var tilePointerOffsetY = startImageHeight == 0 ? y : -1*startImageHeight;

            var tile_pointer_byte = (byte*)tileImage.ImageData.ToPointer();
            var tile_stride = tileImage.Stride;
            var image_pointer_byte = (byte*)image.ImageData.ToPointer();
            var image_stride = image.Stride;
            // Each row is written by only one partition, so the parallel loop needs no locking.
            // An empty row range (start >= end) returns before the loop, so an image entirely
            // above or below the tile copies nothing.
            if (startImageHeight >= endImageHeight)
            {
                return;
            }
            Parallel.ForEach(Partitioner.Create(startImageHeight, endImageHeight), (range, loopState) =>
            {
                for (int row = range.Item1; row < range.Item2; row++)
                {
                    // Casting to short* before adding the offset moves two bytes per pixel, which
                    // matches the 16-bit layout of both buffers.
                    ushort* tile_pointer_u16 = (ushort*)((short*)(tile_pointer_byte + tile_stride * (row + tilePointerOffsetY)) + tilePointerOffsetX);
                    ushort* image_pointer_u16 = (ushort*)((short*)(image_pointer_byte + image_stride * row) + startImageWidth);
                    for (int col = startImageWidth; col < endImageWidth; col++)
                    {
                        *tile_pointer_u16 = *image_pointer_u16;
                        tile_pointer_u16++;
                        image_pointer_u16++;
                    }
                }
            });
        }

        /// <summary>
        /// Writes defVal into every pixel of a 16-bit image, one row band per parallel partition,
        /// with each row found by its stride.
        /// </summary>
        private unsafe void SetDefVal(IImage image, ushort defVal)
        {
            var image_pointer_byte = (byte*)image.ImageData.ToPointer();
            var image_stride = image.Stride;

            Parallel.ForEach(Partitioner.Create(0, image.Height), (range, loopState) =>
            {
                for (int row = range.Item1; row < range.Item2; row++)
                {
                    ushort* image_pointer_u16 = (ushort*)(image_pointer_byte + image_stride * row);
                    for (int col = 0; col < image.Width; col++)
                    {
                        *image_pointer_u16 = defVal;
                        image_pointer_u16++;
                    }
                }
            });
        }

        // byte配列を直接操作して画像を作成する
        private ImageData CreateTileImageMultiZ(ExMeasurementBlock block, Channel virtualCh, TileImageInfo tileInfo, List<Tuple<TileLocation, ImageInfo>> locationList, int col, int row, int time, int z, ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // Positions and size here are taken directly from the locations and the tile info,
            // without binning or ROI.
            var tileImage = new YImage(Image.ImageType.I32, tileInfo.Width, tileInfo.Height);
            if (tileImage.ImageData == IntPtr.Zero)
            {
                return null;
            }

            var tileCountImage = new YImage(Image.ImageType.U16, tileInfo.Width, tileInfo.Height);
            if (tileCountImage.ImageData == IntPtr.Zero)
            {
                return null;
            }

            // Both buffers must start at zero because PasteImage adds to them instead of
            // overwriting.
            tileImage.SetZero();
            tileCountImage.SetZero();

            if (this.IsStop)
            {
                tileImage.Dispose();
                tileCountImage.Dispose();
                return null;
            }

            foreach (var group in locationList.GroupBy(locInfo => new { locInfo.Item2.FieldIndex, locInfo.Item2.ZIndex }))
            {
                double xLoc = 0;
                double yLoc = 0;
                double xOffset = 0;
                double yOffset = 0;

                int count = 0;

                foreach (var item in group)
                {
                    xLoc += item.Item1.XLoc;
                    yLoc += item.Item1.YLoc;
                    xOffset += item.Item1.XOffset;
                    yOffset += item.Item1.YOffset;

                    count++;
                }

                xLoc /= count;
                yLoc /= count;
                xOffset /= count;
                yOffset /= count;

                int imageField = group.Key.FieldIndex;
                int imageCh = group.Key.ZIndex;

                var image = this.imageCreator.CreateVirtualChannel_Main(block.BaseBlock, virtualCh, col, row, imageField, time, imageCh, xOffset, yOffset, chSetting, ref exceptionList);

                if (image != null)
                {
                    if (image.Data != null)
                    {
                        this.PasteImage(tileImage, tileCountImage, image.Data, (int)Math.Round(xLoc, MidpointRounding.AwayFromZero), (int)Math.Round(yLoc, MidpointRounding.AwayFromZero));
                        image.Data.Dispose();
                    }
                    image.Info.Dispose();
                }

                if (this.IsStop) break;
            }

            // Turns the sums into averages in place inside the count image; uncovered pixels get
            // the default value.
            this.CreateAverageImage(tileImage, tileCountImage, (ushort)tileInfo.DefaultPixelValue);

            tileImage.Dispose();

            // The count image now holds the averaged pixels and is the one returned; the 32-bit
            // sum buffer has been released just above.
            return new ImageData() { Info = tileInfo, Data = tileCountImage };
        }

        /// <summary>
        /// Uses the same clipping as the copying overload, but each covered tile pixel gains the
        /// image value in the sum buffer and one in the count buffer, e.g. two fields with 100 and
        /// 300 give a sum of 400 and a count of 2.
        /// </summary>
        private unsafe void PasteImage(IImage tileImage, IImage tileCountImage, IImage image, int x, int y)
        {
            var startImageWidth = x < 0 ? Math.Abs(x) : 0;
            var startImageHeight = y < 0 ? Math.Abs(y) : 0;
            var endImageWidth = x + image.Width > tileImage.Width ? image.Width - (x + image.Width - tileImage.Width) : image.Width;
            var endImageHeight = y + image.Height > tileImage.Height ? image.Height - (y + image.Height - tileImage.Height) : image.Height;
            var tilePointerOffsetX = startImageWidth == 0 ? x : 0;
            var tilePointerOffsetY = startImageHeight == 0 ? y : -1 * startImageHeight;

            var tile_pointer_byte = (byte*)tileImage.ImageData.ToPointer();
            var tile_stride = tileImage.Stride;
            var tileCount_pointer_byte = (byte*)tileCountImage.ImageData.ToPointer();
            var tileCount_stride = tileCountImage.Stride;
            var image_pointer_byte = (byte*)image.ImageData.ToPointer();
            var image_stride = image.Stride;

            Parallel.ForEach(Partitioner.Create(startImageHeight, endImageHeight), (range, loopState) =>
            {
                for (int row = range.Item1; row < range.Item2; row++)
                {
                    // The sum buffer holds 32-bit pixels, so its column offset is applied on an
                    // int pointer, while the count and source use 16-bit steps.
                    int* tile_pointer_int = (int*)(tile_pointer_byte + tile_stride * (row + tilePointerOffsetY)) + tilePointerOffsetX;
                    ushort* tileCount_pointer_u16 = (ushort*)((short*)(tileCount_pointer_byte + tileCount_stride * (row + tilePointerOffsetY)) + tilePointerOffsetX);
                    ushort* image_pointer_u16 = (ushort*)((short*)(image_pointer_byte + image_stride * row) + startImageWidth);
                    for (int col = startImageWidth; col < endImageWidth; col++)
                    {
                        *tile_pointer_int = *tile_pointer_int + *image_pointer_u16;
                        *tileCount_pointer_u16 = (ushort)(*tileCount_pointer_u16 + 1);
                        tile_pointer_int++;
                        tileCount_pointer_u16++;
                        image_pointer_u16++;
                    }
                }
            });
        }

        /// <summary>
        /// For each pixel, divides the 32-bit sum by its count and writes the result over the
        /// count, e.g. 400 / 2 gives 200. A zero count takes defVal, which also avoids dividing by
        /// zero.
        /// </summary>
        private unsafe void CreateAverageImage(IImage image, IImage countImage, ushort defVal)
        {
            var image_pointer_byte = (byte*)image.ImageData.ToPointer();
            var image_stride = image.Stride;
            var countImage_pointer_byte = (byte*)countImage.ImageData.ToPointer();
            var countImage_stride = countImage.Stride;

            Parallel.ForEach(Partitioner.Create(0, image.Height), (range, loopState) =>
            {
                for (int row = range.Item1; row < range.Item2; row++)
                {
                    int* image_pointer_int = (int*)(image_pointer_byte + image_stride * row);
                    ushort* countImage_pointer = (ushort*)(countImage_pointer_byte + countImage_stride * row);
                    for (int col = 0; col < image.Width; col++)
                    {
                        *countImage_pointer = (*countImage_pointer == 0) ? defVal : (ushort)(*image_pointer_int / *countImage_pointer);
                        image_pointer_int++;
                        countImage_pointer++;
                    }
                }
            });
        }

        /// <summary>
        /// Applies integer division by the binning factor and requires each binned side to lie
        /// between minImageSize and maxImageSize inclusive. Example: 8000 at factor 4 gives 2000,
        /// which passes, while 30 at factor 4 gives 7 and throws.
        /// </summary>
        private void CheckImageSize(ImageInfo imageInfo, int binningFactor)
        {
            int binnedWidth = imageInfo.Width / binningFactor;

            int binnedHeight = imageInfo.Height / binningFactor;

            if (binnedWidth > maxImageSize || binnedHeight > maxImageSize || binnedWidth < minImageSize || binnedHeight < minImageSize)
            {
                // The message reports the unbinned width and height, not the binned values that
                // failed the check.
                throw new ImageSizeException("The size is " + imageInfo.Width + " * " + imageInfo.Height);
            }
        }

        /// <summary>
        /// Thrown only by CheckImageSize and not caught in this class, so callers of the Create
        /// methods see it directly.
        /// </summary>
        public class ImageSizeException : Exception
        {
            public ImageSizeException(string message)
                : base(message)
            {
            }
        }
    }
}
