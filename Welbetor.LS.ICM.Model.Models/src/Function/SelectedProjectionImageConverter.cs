/*
 * Builds Z-projected images from dynamically captured Z slices stored in an ImageDatabase. The
 * creator fills a converter from a Measurement's database, the analysis protocol's selected Z
 * values and the channel's source image info. The instance Convert loads each selected slice, may
 * prepare a dark image for offset handling, and hands the slices to GetSelectedProjectionImage.
 * That method produces an intensity projection and a summed projection, using images fetched from
 * the database as output buffers. The static Convert decides from a file's cursor whether to
 * return one of these projections or simply the TIFF file itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing.MeasurementImage;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models.Function
{
    /// <summary>
    /// 動的に撮影されたZインデックスをもつ画像に対して、指定したZスライスを指定した投影方式で、投影した画像を生成する
    /// ここで生成される投影画像は静的な画像であるため、超解像は投影後に行われるべきである
    /// </summary>
    public class SelectedProjectionImageConverterCreator
    {
        #region Methods

        /// <summary>
        /// Copies the database, the selected Z values and the channel's SourceImageInfo, looked up
        /// by channel number, out of the measurement. The resulting converter is ready for the
        /// instance Convert.
        /// </summary>
        public static SelectedProjectionImageConverter Create(Measurement measurement, ImageCursor cursor, Channel ch, bool doCrop = true)
        {
            return new SelectedProjectionImageConverter()
            {
                ImageDatabase = measurement.RecordingItems.ImageDatabase,
                SrcImageCursor = cursor,
                SelectedZItemValues = measurement.Protocol.Analysis.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ItemValues,
                SourceImageInfo = measurement.SourceImageInfoDic[ch.Number],
                SourceChannel = ch,
                DoCrop = doCrop
            };
        }

        #endregion
    }

    /// <summary>
    /// Holds everything the instance Convert dereferences without null checks: ImageDatabase,
    /// SrcImageCursor, SelectedZItemValues, SourceImageInfo and SourceChannel must all be set
    /// first.
    /// </summary>
    public class SelectedProjectionImageConverter
    {
        #region Property

        /// <summary>
        /// 投影元の動的画像を含むデータベース
        /// </summary>
        public ImageDatabase ImageDatabase { get; set; }

        /// <summary>
        /// 投影先の静的な画像の情報
        /// </summary>
        public ImageCursor SrcImageCursor = null;

        /// <summary>
        /// 選択したZ値
        /// </summary>
        public int[] SelectedZItemValues;

        /// <summary>
        /// 光量補正情報
        /// </summary>
        public SourceImageInfo SourceImageInfo = null;

        /// <summary>
        /// 画像をトリミングするかどうかを設定する。
        /// </summary>
        public bool DoCrop = true;

        /// <summary>
        /// Its Number becomes the channel index of every database lookup, and its Method chooses
        /// between minimum and maximum projection.
        /// </summary>
        public Channel SourceChannel = null;

        #endregion

        #region Method

        /// <summary>
        /// TIFFファイルの画像情報から画像カーソルを作成する
        /// </summary>
        public static ImageCursor GetCursor(string path)
        {
            // The whole TIFF is loaded only to read its Description. No Z index is copied, so the
            // cursor names a position and channel but no single slice.
            var description = YCVImageLoader.LoadFromTiffFileOrg(path).Description;

            return new ImageCursor
            {
                TimePointIndex = description.T,
                FieldIndex = description.F,
                WellNumber = description.WellNumber,
                WellIndex = description.W,
                ChannelIndex = description.C,
                Mip = description.Mip,
                Sum = description.Sum
            };

        }//GetCursorメソッドの終わり


        /// <summary>
        /// キーの示す場所画像（始め要素）を投影したうえで、そのImageを取得する
        /// 投影方式の指定がない場合　-> 通常の画像を取得
        /// </summary>
        public static YCVImage Convert(Measurement measurement, KeyValuePair<string, ImageCursor> filePathCursor, List<Channel> channels,　bool determined,  bool doCrop = true)
        {
            var cursor = filePathCursor.Value;
            var selectedZItemValues = measurement.Protocol.Analysis.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ItemValues;

            // A missing Mip or Sum flag counts as false.
            var hasMIPMethod = cursor.Mip.HasValue ? cursor.Mip.Value : false;
            var hasSUMMethod = cursor.Sum.HasValue ? cursor.Sum.Value : false;

            // A projection is returned only when determined is true, the protocol has selected Z
            // values, and the cursor asks for MIP or SUM. Every other case falls through to
            // loading the file at the key path.
            if (determined && selectedZItemValues != null)
            {
                if ( hasMIPMethod || hasSUMMethod)
                {
                    // The channel number is taken from the file path. Single throws when no
                    // channel, or more than one channel, has that number.
                    var ch = channels.Single(c => c.Number == ImageUtility.GetChannelNumber(filePathCursor.Key));
                    var converter = SelectedProjectionImageConverterCreator.Create(measurement, cursor, ch,doCrop);
                    var projectedImages = converter.Convert();

                    YCVImage projectedImage = null;

                    // MIP wins when both flags are set. The result can be null when no projection
                    // buffer was found in the database.
                    if (hasMIPMethod)
                    {
                        projectedImage = projectedImages.MIPImage;
                    }
                    else if (hasSUMMethod)
                    {
                        projectedImage = projectedImages.SumImage;
                    }
                  
                    return projectedImage;
                }
            }

            // doCrop selects between the trimmed loader and the untrimmed one.
            if (doCrop)
            {
                return YCVImageLoader.LoadFromTiffFileOrg(filePathCursor.Key);
            }
            else
            {
                return YCVImageLoader.LoadFromTiffFileOrgWithoutTrimming(filePathCursor.Key);
            }

        }//Convertメソッドの終わり


        /// <summary>
        /// 選択した投影方式でImageStackを作成し、ImageStackのMipImage,SumImageのどちらかに値が入ったものを返す
        /// </summary>
        public ImageStack<YCVImage> Convert()
        {
            var result = new ImageStack<YCVImage>();

            // Position comes from SrcImageCursor, but the channel comes from SourceChannel. Zindex
            // is filled in per slice below, and GetSelectedProjectionImage later changes this same
            // cursor's Mip and Sum flags.
            var dynamicCursor = new ImageCursor
            {
                TimePointIndex = SrcImageCursor.TimePointIndex,
                FieldIndex = SrcImageCursor.FieldIndex,
                WellIndex = SrcImageCursor.WellIndex,
                WellNumber = SrcImageCursor.WellNumber,
                ChannelIndex = SourceChannel.Number
            };


            // Slices are renumbered 1..n in the order of SelectedZItemValues, whatever their real
            // Z values. For example, selected values {4,7,9} become keys 1, 2 and 3, so key 1 is
            // always the first selected slice.
            var refIndex = 1;
            foreach (var index in SelectedZItemValues)
            {
                dynamicCursor.Zindex = index;
                var images = ImageDatabase.GetDyanmicImage(dynamicCursor, DoCrop);
                foreach (var image in images)
                {
                    image.Description.Z = refIndex;
                    result.Add(image.Description.Z, image);
                }
                refIndex++;
            }

            var info = SourceImageInfo;

            //明視野だけベースオフセット対応
            var addr = info.BaseIntensityImageOffsetRefAddr;
            // The dark image, if one is loaded, is read at this scale with downscale binning.
            var scale = info.BaseIntensityImageScaleSize;
            YCVImage darkImg = null;

            // A dark image is considered only when the offset is nonzero and the first slice
            // exists. It is loaded only if the reference file exists and that slice is not
            // flat-field corrected; otherwise darkImg stays null.
            if (info.BaseIntensityImageOffset != 0 && result.ContainsKey(1))
            {
                var stageDarkImg = result[1].Description;
                if (System.IO.File.Exists(addr) && !stageDarkImg.IsFlatFieldCorrectedImage)
                {
                    darkImg = new YCVImageLoader().LoadFromTiffFileScaled(addr, scale, null,
                        YCVImageLoader.BinningMethod.Downscale);

                    var tImg = darkImg.Description;

                    // For cropping, the dark image temporarily takes the first slice's description
                    // so that Stitch runs with that slice's metadata. The stitched result then
                    // gets the dark image's own description back.
                    if (DoCrop)
                    {
                        darkImg.Description = stageDarkImg;
                        darkImg = YCVImageLoader.Stitcher.Stitch(darkImg);
                        darkImg.Description = tImg;
                    }

                }
            }

            // For channels whose method uses the lamp, the intensity projection takes the
            // per-pixel minimum instead of the maximum.
            var isShadingProtectionChannel = SourceChannel.Method.UsesLamp();
            var cashImages = GetSelectedProjectionImage(isShadingProtectionChannel, dynamicCursor, result.Values.ToList(), darkImg, info.BaseIntensityImageOffset);
           
            //投影方式をキャッシュする
            if (cashImages.Count > 0)
            {
                result.MIPImage = cashImages[0];
            }
            if (cashImages.Count > 1)
            {
                result.SumImage = cashImages[1];
            }

            return result;

        }//Convertメソッドの終わり


        /// <summary>
        /// 指定した投影方式のキャッシュキーの作成と、投影画像の生成を行う。
        /// </summary>
        private List<YCVImage> GetSelectedProjectionImage(bool isminProjection, ImageCursor baseCursor, List<YCVImage> sourceImages, YCVImage darkImg, double baseIntenSityOffset)
        {
            // Both dictionary entries refer to the same cursor object, so setting the flags
            // changes baseCursor itself. Each pass sets the flags before its database lookup, and
            // the cursor ends with Mip false and Sum true.
            List<YCVImage> result = new List<YCVImage>();

            var projectionDic = new Dictionary<string, ImageCursor>();
            projectionDic.Add("MIP", baseCursor);
            projectionDic.Add("SUM", baseCursor);


            foreach (var data in projectionDic)
            {
                // The flags select which stored projection image the database returns as the
                // output buffer.
                if(data.Key.Equals("MIP"))
                {
                    data.Value.Mip = true;
                    data.Value.Sum = false;
                }

                if (data.Key.Equals("SUM"))
                {
                    data.Value.Mip = false;
                    data.Value.Sum = true;
                }

                if (data.Key.Equals("SUM"))//SUM投影だった場合
                {

                    SumImageProjector projector = null;
                    YCVImage projectedImage = null;


                    var index = 0;
                    foreach (var sourceImage in sourceImages)
                    {
                        // Each slice is worked on through a clone that is disposed at the end of
                        // its iteration.
                        var tmpImg = sourceImage.Clone() as DynamicYCVImage;

                        // The first slice seeds the projector with its raw data. Only the later
                        // slices are passed the dark image's pixels or, without one, the offset
                        // truncated to int (for example 99.7 becomes 99).
                        if (index > 0)
                        {
                            if (darkImg != null)
                            {
                                projector.AddImage(((YCVImage)tmpImg).Data, darkImg.data);
                            }
                            else
                            {
                                projector.AddImage(((YCVImage)tmpImg).Data, (int)baseIntenSityOffset);
                            }
                        }
                        else
                        {
                            // The first pass fetches the stored sum image as the output buffer,
                            // loads it and zeroes it. If the database has none, the loop stops,
                            // projector stays null and null is added to the result.
                            var cachedImages = ImageDatabase.GetDyanmicImage(data.Value, DoCrop);
                            if (cachedImages.Count > 0)
                            {
                                projectedImage = cachedImages[0];
                                (projectedImage as DynamicYCVImage).Load();
                                Array.Clear(projectedImage.data, 0, projectedImage.data.Length);
                                projector = new SumImageProjector(((YCVImage)tmpImg).Data);
                            }
                            else
                            {
                                break;
                            }
                        }

                        tmpImg?.Dispose();
                        index++;
                    }

                    if (projector != null && projector.IsCreatedLatestData == false)
                    {
                        // Writes the accumulated sum into the buffer's data through the ref
                        // parameter.
                        projector.SetSumImageToUshort(ref projectedImage.data);
                    }

                    result.Add(projectedImage);
                }//SUM投影の場合の終わり


                if (data.Key.Equals("MIP"))//MIP投影だった場合                
                {                
                    YCVImage projectedImage = null;

                    var index = 0;
                    foreach (var sourceImage in sourceImages)
                    {
                        var tmpImg = sourceImage.Clone() as DynamicYCVImage;

                        if (index == 0)
                        {
                            // The buffer is zeroed and then filled with a copy of the first slice.
                            // The slice data must have at least as many elements as the buffer.
                            var cachedImages = ImageDatabase.GetDyanmicImage(data.Value, DoCrop);
                            if (cachedImages.Count > 0)
                            {
                                projectedImage = cachedImages[0];
                                (projectedImage as DynamicYCVImage).Load();
                                Array.Clear(projectedImage.data, 0, projectedImage.data.Length);
                                Array.Copy(((YCVImage)tmpImg).Data, projectedImage.data, projectedImage.data.Length);///始めのデータをクローンするため
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Every slice, including the first, is folded in pixel by pixel, which is
                        // harmless because min(a,a)=a. For example, pixel values 10, 30 and 20
                        // give 30 as maximum or 10 as minimum.
                        if (isminProjection)
                        {
                            Projection_ushort.GetMinimumIntensityProjectedImage2Para(projectedImage.data, ((YCVImage)tmpImg).Data);///ボトムの計算
                        }
                        else
                        {
                            Projection_ushort.GetMaxmumIntensityProjectedImage2Para(projectedImage.data, ((YCVImage)tmpImg).Data);///最大値の計算
                        }

                        tmpImg?.Dispose();
                        index++;
                    }

                    // Null is added when there are no slices or no stored buffer, because
                    // projectedImage is then never assigned.
                    result.Add(projectedImage);

                }//MIP投影の場合の終わり

            }//MIP、SUM切り替わるループの終わり

            // The list always holds exactly two entries, one for each dictionary key.
            return result;

        }//GetSelectedProjectionImageメソッドの終わり


        #endregion
    }
}
