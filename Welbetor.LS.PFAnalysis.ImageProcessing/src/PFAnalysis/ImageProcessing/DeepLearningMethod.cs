/*
 * Sends F32 image data to an external deep-learning engine and turns its answers into images or
 * per-object class lists. Every request follows the same steps: pack the pixels into a new named
 * memory-mapped file, call DeepLearningEngine.Analyze with the map name and size, read the result
 * back from the same map, and dispose the map in a finally block. The area finder copies a
 * per-pixel result image back for each Z slice. The cell detector reads bounding boxes, draws them
 * into two byte images and merges the divided regions into dst. The gate flow starts with
 * CreateGateLabelImageAndMinRect, whose label image, rectangles and ID-to-UID map have the same
 * shapes as the inputs of DeepImageGate; DeepImageGate then sorts object UIDs and scores by class.
 */
using OpenCvSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;

using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public class DeepLearningMethod
    {
        /// <summary>
        /// One detection box decoded from the engine result. After clamping, its bounds are
        /// inclusive pixel coordinates.
        /// </summary>
        private class Rect
        {
            public int label;
            public int xMin;
            public int yMin;
            public int xMax;
            public int yMax;
            public float score;

            /// <summary>
            /// Inclusive area, used to draw larger boxes first. Example: xMin 10, xMax 19, yMin 5,
            /// yMax 8 gives 10 * 4 = 40.
            /// </summary>
            public int area;

            public override string ToString()
            {
                return "xMin=" + xMin.ToString() + ", yMin=" + yMin +
                    ", xMax=" + xMax + ", yMax=" + yMax + ", label=" + label + ", score=" + score;
            }
        }

        #region CheckSource

        /// <summary>
        /// Requires src to be F32. src2 and src3 are optional but must also be F32 when given, and
        /// src3 is accepted only together with src2. All given images must match in width, height
        /// and NumImages. src3 is compared with src2, which has already been compared with src, so
        /// all three agree.
        /// </summary>
        private static void CheckSourceError(IImageData src, IImageData src2, IImageData src3)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (src2 != null && src2.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (src3 != null && src3.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src3");
            }

            if (src3 != null && src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2 and src3");
            }

            if (src2 != null)
            {
                if (src.Width != src2.Width)
                {
                    throw new ArgumentException("Invalid Parameter", "width difference");
                }

                if (src.Height != src2.Height)
                {
                    throw new ArgumentException("Invalid Parameter", "Height difference");
                }

                if (src.NumImages != src2.NumImages)
                {
                    throw new ArgumentException("Invalid Parameter", "NumImages difference");
                }
            }

            if (src3 != null)
            {
                if (src2.Width != src3.Width)
                {
                    throw new ArgumentException("Invalid Parameter", "width difference");
                }

                if (src2.Height != src3.Height)
                {
                    throw new ArgumentException("Invalid Parameter", "Height difference");
                }

                if (src2.NumImages != src3.NumImages)
                {
                    throw new ArgumentException("Invalid Parameter", "NumImages difference");
                }
            }
        }
        #endregion

        #region DeepArea

        /// <summary>
        /// Allocates an F32 output with the same size and slice count as src, then fills it through
        /// the overload that takes dst.
        /// </summary>
        public static IImageData DeepAreaFinder(ImageProcessor imageProcessor, IImageData src, IImageData src2, IImageData src3,
            DeepLearningEngine deepEngine, string paramKey, int size)
        {
            //Function PreException
            if (imageProcessor == null)
            {
                throw new ArgumentException("Invalid Parameter", "imageProcessor");
            }

            CheckSourceError(src, src2, src3);

            if (deepEngine == null)
            {
                throw new ArgumentException("Invalid Parameter", "deepEngine");
            }

            if (paramKey == null)
            {
                throw new ArgumentException("Invalid Parameter", "paramKey");
            }

            var dst = imageProcessor.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            DeepAreaFinder(imageProcessor, src, src2, src3, dst, deepEngine, paramKey, size);

            return dst;
        }

        public static void DeepAreaFinder(ImageProcessor imageProcessor, IImageData src, IImageData src2, IImageData src3, IImageData dst,
            DeepLearningEngine deepEngine, string paramKey, int size)
        {
            //Function PreException
            if (imageProcessor == null)
            {
                throw new ArgumentException("Invalid Parameter", "imageProcessor");
            }

            CheckSourceError(src, src2, src3);

            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (deepEngine == null)
            {
                throw new ArgumentException("Invalid Parameter", "deepEngine");
            }

            if (paramKey == null)
            {
                throw new ArgumentException("Invalid Parameter", "paramKey");
            }

            // These casts are used without a null check, so the sources and dst must be
            // OcvImageData instances.
            var o_src1 = src as OcvImageData;
            var o_src2 = src2 as OcvImageData;
            var o_src3 = src3 as OcvImageData;
            var o_dst = dst as OcvImageData;

            // Each Z slice (one OImage entry) is processed on its own, with
            // imageProcessor.IsStoping passed as the stop check. Every slice gets its own map and
            // its own engine call.
            ImageProcessor.ParallelFor(0, o_src1.OImage.Count, imageProcessor.NumThread, () => imageProcessor.IsStoping, i =>
               {
                   var tmpSrc2 = (o_src2 != null) ? o_src2.OImage[i] : null;
                   var tmpSrc3 = (o_src3 != null) ? o_src3.OImage[i] : null;
                   DeepAreaFinder_Main(imageProcessor, o_src1.OImage[i], tmpSrc2, tmpSrc3, o_dst.OImage[i], deepEngine, paramKey, size);
               });
        }

        /// <summary>
        /// Packs one slice of up to three channel images, in the order src1, src2, src3, into a
        /// map, runs the engine on it, and reads the per-pixel result back from the same map into
        /// dst.
        /// </summary>
        private static void DeepAreaFinder_Main(ImageProcessor imageProcessor, IplImage src1, IplImage src2, IplImage src3, IplImage dst,
            DeepLearningEngine deepEngine, string paramKey, int size)
        {
            var images = new List<IplImage>()
            {
                src1
            };
            if (src2 != null)
            {
                images.Add(src2);
            }
            if (src3 != null)
            {
                images.Add(src3);
            }

            var numInImages = images.Count;
            var sizeChannel = 4; // float:4Byte
            // Four bytes per float pixel per channel. Example: a 512x512 slice with three channels
            // needs 512 * 512 * 4 * 3 = 3,145,728 bytes. dst is used for the size, and it matches
            // src because the sizes were already checked.
            var allocSize = dst.Width * dst.Height * sizeChannel * numInImages;
            Tuple<MemoryMappedFile, string> map = null;
            // Analyze receives the map name and byte size, single-entry width and height arrays,
            // an image count of 1, the channel count, the type name "F32", size, and two fixed
            // float arguments, 0.01 and 0.25.
            try
            {
                //Create Src MapFile
                map = SetFloatImageDataToMap(images, allocSize);

                //Request Deep Leaning
                if (!deepEngine.Analyze(paramKey, -1, map.Item2, allocSize, new int[] { src1.Width }, new int[] { src1.Height }, 1, numInImages, ImageType.F32.ToString(),
                    size, 0.01f, 0.25f))
                {
                    // A false return from the engine becomes a plain Exception. The finally block
                    // still disposes the map.
                    throw new Exception("DeepAreaFinder occured error from python");
                }

                //Get Dst Image from Result MapFile
                SetFloatImageDataFromMap_Byte(map.Item1, dst);
            }

            finally
            {
                // The map must outlive the Analyze call and the result read, so it is disposed
                // only here.
                if (map != null && map.Item1 != null)
                {
                    map.Item1.Dispose();
                    map = null;
                }
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Creates a map with a fresh GUID name, so parallel slices never share a name. Each image
        /// is copied row by row without the WidthStep padding, one full plane after another: all
        /// rows of image 0, then all rows of image 1, and so on. Only the view stream is closed
        /// here. The returned MemoryMappedFile stays open so the engine can open the map by name.
        /// allocSize must cover width * height * 4 bytes for every image.
        /// </summary>
        private static unsafe Tuple<MemoryMappedFile, string> SetFloatImageDataToMap(List<IplImage> images, int allocSize)
        {
            var mapID = Guid.NewGuid().ToString();
            var mapFile = MemoryMappedFile.CreateNew(mapID, allocSize);
            var mapStream = mapFile.CreateViewStream();

            byte* srcPointer = null;

            mapStream.SafeMemoryMappedViewHandle.AcquirePointer(ref srcPointer);
            var dstPointer = (float*)srcPointer;
            foreach (var image in images)
            {
                var pImage = image.ImageDataPtr;

                var widthStep = image.WidthStep;
                for (int j = 0; j < image.Height; j++)
                {
                    // WidthStep counts bytes per row, including padding, so the row start is
                    // computed on the byte pointer before the cast to float*.
                    var curLine = (float*)(pImage + widthStep * j);
                    for (int i = 0; i < image.Width; i++)
                    {
                        *dstPointer = *curLine;
                        curLine++;
                        dstPointer++;
                    }
                }
            }
            // The pointer is released before the view is closed. The mapping itself stays alive
            // through mapFile.
            mapStream.SafeMemoryMappedViewHandle.ReleasePointer();
            mapStream.Close();
            mapStream = null;
            return new Tuple<MemoryMappedFile, string>(mapFile, mapID);
        }

        /// <summary>
        /// The result is read as one byte per pixel, packed row by row from the start of the map
        /// with no padding. Each byte is widened into the float destination pixel, so a map byte of
        /// 200 becomes 200.0f.
        /// </summary>
        private static unsafe void SetFloatImageDataFromMap_Byte(MemoryMappedFile mapFile, IplImage image)
        {
            var mapStream = mapFile.CreateViewStream();

            byte* srcPointer = null;

            mapStream.SafeMemoryMappedViewHandle.AcquirePointer(ref srcPointer);
            var pSrc = srcPointer;
            var pDst = image.ImageDataPtr;
            var widthStep = image.WidthStep;
            for (int j = 0; j < image.Height; j++)
            {
                var curLine = (float*)(pDst + widthStep * j);
                for (int i = 0; i < image.Width; i++)
                {
                    *curLine = *pSrc;
                    curLine++;
                    pSrc++;
                }
            }

            mapStream.SafeMemoryMappedViewHandle.ReleasePointer();
            mapStream.Close();
            mapStream = null;
        }
        #endregion

        #region Deep Cell Detector

        /// <summary>
        /// Adds range checks to the usual source checks: detectFactor must lie in [0.01, 1.0], and
        /// splitFactor and splitFactorZ in [0.0, 1.0]. Then it allocates an F32 output the size of
        /// src and delegates.
        /// </summary>
        public static IImageData DeepCellDetector(ImageProcessor imageProcessor, IImageData src, IImageData src2, IImageData src3,
            DeepLearningEngine deepEngine, string paramKey, int size, double detectFactor, double splitFactor, double splitFactorZ)
        {
            //Function PreException
            if (imageProcessor == null)
            {
                throw new ArgumentException("Invalid Parameter", "imageProcessor");
            }

            CheckSourceError(src, src2, src3);

            if (deepEngine == null)
            {
                throw new ArgumentException("Invalid Parameter", "deepEngine");
            }

            if (paramKey == null)
            {
                throw new ArgumentException("Invalid Parameter", "paramKey");
            }

            if (detectFactor < 0.01 || detectFactor > 1.0)
            {
                throw new ArgumentException("Invalid Parameter", "detectFactor");
            }

            if (splitFactor < 0.0 || splitFactor > 1.0)
            {
                throw new ArgumentException("Invalid Parameter", "splitFactor");
            }

            if (splitFactorZ < 0.0 || splitFactorZ > 1.0)
            {
                throw new ArgumentException("Invalid Parameter", "splitFactorZ");
            }

            var dst = imageProcessor.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            DeepCellDetector(imageProcessor, src, src2, src3, dst, deepEngine, paramKey, size, detectFactor, splitFactor, splitFactorZ);

            return dst;
        }

        public static void DeepCellDetector(ImageProcessor imageProcessor, IImageData src, IImageData src2, IImageData src3, IImageData dst,
            DeepLearningEngine deepEngine, string paramKey, int size, double detectFactor, double splitFactor, double splitFactorZ)
        {
            //Function PreException
            if (imageProcessor == null)
            {
                throw new ArgumentException("Invalid Parameter", "imageProcessor");
            }

            CheckSourceError(src, src2, src3);

            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (deepEngine == null)
            {
                throw new ArgumentException("Invalid Parameter", "deepEngine");
            }

            if (paramKey == null)
            {
                throw new ArgumentException("Invalid Parameter", "paramKey");
            }

            if (detectFactor < 0.01 || detectFactor > 1.0)
            {
                throw new ArgumentException("Invalid Parameter", "detectFactor");
            }

            if (splitFactor < 0.0 || splitFactor > 1.0)
            {
                throw new ArgumentException("Invalid Parameter", "splitFactor");
            }

            if (splitFactorZ < 0.0 || splitFactorZ > 1.0)
            {
                throw new ArgumentException("Invalid Parameter", "splitFactorZ");
            }

            var o_src1 = src as OcvImageData;
            var o_src2 = src2 as OcvImageData;
            var o_src3 = src3 as OcvImageData;
            // Two byte work images per call. detectImage receives box interiors with zeroed
            // borders. expandImage receives the filled boxes. Both are disposed at the end.
            var detectImage = imageProcessor.CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
            var expandImage = imageProcessor.CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;

            // Each slice runs its own engine request. The per-slice results are combined across Z
            // afterwards.
            ImageProcessor.ParallelFor(0, o_src1.OImage.Count, imageProcessor.NumThread, () => imageProcessor.IsStoping, i =>
            {
                var tmpSrc2 = (o_src2 != null) ? o_src2.OImage[i] : null;
                var tmpSrc3 = (o_src3 != null) ? o_src3.OImage[i] : null;
                DeepCellDetector_Main(imageProcessor, o_src1.OImage[i], tmpSrc2, tmpSrc3, detectImage.OImage[i], expandImage.OImage[i],
                    deepEngine, paramKey, size, detectFactor, splitFactor);
            });

            //StructureElementSize
            var expSplitZ = splitFactorZ * 0.7 + 0.1; //splitFactorZ:0.0-1.0, expSplit:0.1-0.8
            // splitFactorZ is mapped linearly onto 0.1–0.8 of size, then forced odd by rounding
            // down to an even number and adding 1. Example: size 32 with splitFactorZ 0.5 gives 32
            // * 0.45 = 14.4, then 14, then 15. With splitFactorZ 0.0 it gives 3.2, then 2, then 3.
            var structureSizeZ = (int)(size * expSplitZ) / 2 * 2 + 1;

            var divExpand = imageProcessor.DivideEachRegion(expandImage) as IImageData;
            IImageData divDetect;
            // Erosion is used only for real stacks with more than one slice and a kernel of at
            // least 3. A single slice, or a kernel of 1, divides the detected regions as they are.
            // The eroded image is needed only for the division, so it is disposed right away.
            if (src.NumImages > 1 && structureSizeZ >= 3)
            {
                var erosionImg = imageProcessor.ErosionCircle(detectImage, structureSizeZ);
                divDetect = imageProcessor.DivideEachRegion(erosionImg);
                erosionImg.Dispose();
            }
            else
            {   //OnlyZ1
                divDetect = imageProcessor.DivideEachRegion(detectImage);
            }
            // The divided detection and expansion regions are combined and written into the
            // caller's dst.
            imageProcessor.OrExpandRegion3D(divDetect, divExpand, true, dst);

            // Every intermediate image is released here. dst is the only output.
            detectImage.Dispose();
            divDetect.Dispose();
            expandImage.Dispose();
            divExpand.Dispose();
        }

        /// <summary>
        /// Runs one slice through the engine and decodes the returned boxes into dst (interiors)
        /// and dst_expand (filled boxes).
        /// </summary>
        private static void DeepCellDetector_Main(ImageProcessor imageProcessor, IplImage src1, IplImage src2, IplImage src3, IplImage dst,
            IplImage dst_expand, DeepLearningEngine deepEngine, string paramKey, int size, double detectFactor, double splitFactor)
        {
            var images = new List<IplImage>()
            {
                src1
            };
            if (src2 != null)
            {
                images.Add(src2);
            }
            if (src3 != null)
            {
                images.Add(src3);
            }

            // Turns detectFactor into the threshold sent to the engine. Example: detectFactor 1.0
            // gives 0.01, 0.5 gives 0.51, and 0.01 gives 1.0. A larger detectFactor therefore
            // sends a smaller value. splitFactor is passed through unchanged.
            var minLimit = (float)(1.01 - detectFactor);

            var numInImages = images.Count;
            var sizeChannel = 4; // float:4Byte
            var allocSize = dst.Width * dst.Height * sizeChannel * numInImages;
            Tuple<MemoryMappedFile, string> map = null;
            try
            {
                //Create Src MapFile
                map = SetFloatImageDataToMap(images, allocSize);

                //Request Deep Leaning
                if (!deepEngine.Analyze(paramKey, -1, map.Item2, allocSize, new int[] { src1.Width }, new int[] { src1.Height }, 1, numInImages, ImageType.F32.ToString(),
                    size, minLimit, (float)splitFactor))
                {
                    throw new Exception("DeepCellDetector occured error from python");
                }

                //Get BinaryImage from Result MapFile
                SetBinaryImageDataFromMap_Rect(map.Item1, dst, dst_expand, imageProcessor);
            }

            finally
            {
                if (map != null && map.Item1 != null)
                {
                    map.Item1.Dispose();
                }
            }
        }

        /// <summary>
        /// The result starts with the object count in the first int. The first record begins six
        /// ints in. Each record is six ints: yMin, xMin, yMax, xMax, label, and a score stored as
        /// float bits. Both images are cleared, then boxes are drawn from largest to smallest.
        /// allImage marks every pixel of each box with 255. baseImage marks interior pixels with
        /// 255 only where allImage was still 0 before this box, and sets borders and overlaps to 0.
        /// This keeps touching or overlapping detections apart in baseImage.
        /// </summary>
        private static unsafe void SetBinaryImageDataFromMap_Rect(MemoryMappedFile mapFile, IplImage baseImage, IplImage allImage,
            ImageProcessor processor)
        {
            //Mapファイルより値を取得
            var mapStream = mapFile.CreateViewStream();
            byte* pointer = null;
            mapStream.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);

            var pInt = (int*)pointer;
            // GetRectInfo copies every record into managed objects, so the pointer can be released
            // and the view closed before drawing starts.
            var objCount = *pInt;
            pInt += 6;
            var resultArr = GetRectInfo(pInt, objCount, baseImage.Width, baseImage.Height);

            mapStream.SafeMemoryMappedViewHandle.ReleasePointer();
            mapStream.Close();

            //合成
            baseImage.SetZero();
            var pBaseImage = baseImage.ImageDataPtr;
            var sBaseImage = baseImage.WidthStep;
            allImage.SetZero();
            var pAllImage = allImage.ImageDataPtr;
            var sAllImage = allImage.WidthStep;
            foreach (var item in resultArr.OrderByDescending(obj => obj.area))
            {
                // Clamped boxes with a computed area of exactly zero (a max bound one below its
                // min) draw nothing.
                if (item.area == 0)
                {
                    continue;
                }
                // Walks only the rows strictly between yMin and yMax. The left column is zeroed in
                // baseImage and marked in allImage, and the right column is handled after the
                // inner loop. The top and bottom rows are drawn afterwards. Offsets add xMin
                // directly because both images hold one byte per pixel.
                for (int i = item.yMin + 1; i < item.yMax; i++)
                {
                    var pBase = pBaseImage + (sBaseImage * i) + item.xMin;
                    var pAll = pAllImage + (sAllImage * i) + item.xMin;
                    *pBase = 0;
                    pBase++;
                    *pAll = 255;
                    pAll++;
                    // An interior pixel becomes 255 in baseImage only if no earlier, larger box
                    // has covered it. Pixels it shares with an earlier box are set back to 0, even
                    // where that box had set them to 255.
                    for (int j = item.xMin + 1; j < item.xMax; j++)
                    {
                        *pBase = (*pAll == 0) ? (byte)255 : (byte)0;
                        pBase++;
                        *pAll = 255;
                        pAll++;
                    }
                    *pBase = 0;

                    *pAll = 255;
                }
                {
                    // Top edge, inclusive from xMin to xMax.
                    var pBase = pBaseImage + sBaseImage * item.yMin + item.xMin;
                    var pAll = pAllImage + sAllImage * item.yMin + item.xMin;
                    for (int i = item.xMin; i <= item.xMax; i++)
                    {
                        *pBase = 0;
                        pBase++;
                        *pAll = 255;
                        pAll++;
                    }
                }
                {
                    // Bottom edge. When yMin equals yMax, it rewrites the same row as the top
                    // edge.
                    var pBase = pBaseImage + sBaseImage * item.yMax + item.xMin;
                    var pAll = pAllImage + sAllImage * item.yMax + item.xMin;
                    for (int i = item.xMin; i <= item.xMax; i++)
                    {
                        *pBase = 0;
                        pBase++;
                        *pAll = 255;
                        pAll++;
                    }
                }
            }
        }

        /// <summary>
        /// Decodes objCount six-int records, clamping each coordinate into the image. Example: yMin
        /// -5 becomes 0, and xMax width + 10 becomes width - 1. The score is the sixth int
        /// reinterpreted as a float, not converted from it.
        /// </summary>
        private static unsafe Rect[] GetRectInfo(int* dataPointer, int objCount, int width, int height)
        {
            var resultArr = new Rect[objCount];
            for (int i = 0; i < objCount; i++)
            {
                var obj = new Rect();
                obj.yMin = CheckRange(0, height - 1, *dataPointer);
                obj.xMin = CheckRange(0, width - 1, *(dataPointer + 1));
                obj.yMax = CheckRange(0, height - 1, *(dataPointer + 2));
                obj.xMax = CheckRange(0, width - 1, *(dataPointer + 3));
                obj.label = *(dataPointer + 4);
                obj.score = *((float*)(dataPointer + 5));
                obj.area = (obj.xMax - obj.xMin + 1) * (obj.yMax - obj.yMin + 1);
                resultArr[i] = obj;
                dataPointer += 6;
            }
            return resultArr;
        }

        /// <summary>
        /// Clamps val to [min, max]. The lower bound is tested first, so if max is below min (for
        /// example width 0 gives max -1), a val under min still returns min. Example: (0, 511, 600)
        /// returns 511.
        /// </summary>
        private static int CheckRange(int min, int max, int val)
        {
            if (val < min)
            {
                return min;
            }
            else if (val > max)
            {
                return max;
            }
            return val;
        }
        #endregion

        #region DeepGate

        /// <summary>
        /// Creates an empty UID list and an empty score list for each output label from 0 to
        /// outputLabelCount - 1, so result lookups by class or score index find a list. Then it
        /// runs one engine request per Z slice that has at least one rectangle, one slice after
        /// another. The lists are finally added to dst and dstScore with Add, so those dictionaries
        /// must not already contain these keys.
        /// </summary>
        public static void DeepImageGate(List<IImageData> src, IImageData labelImage, Dictionary<int, Dictionary<int, int[]>> minRectInfo, Dictionary<int, long[]> dst, Dictionary<int, float[]> dstScore,
            DeepLearningEngine deepEngine, string paramKey, int size, int outputLabelCount, Dictionary<int, long> analysisIDToUIDDic)
        {
            var workDict = new Dictionary<int, List<long>>();
            var workScoreDict = new Dictionary<int, List<float>>();

            for (int i = 0; i < outputLabelCount; i++)
            {
                workDict.Add(i, new List<long>());
                workScoreDict.Add(i, new List<float>());
            }

            // Outer keys are Z slice indices. Inner keys are object label keys mapped to [minY,
            // minX, maxY, maxX].
            foreach (var info in minRectInfo)
            {
                if (info.Value.Count == 0)
                {
                    continue;
                }
                DeepImageGate_Main(src, labelImage, deepEngine, paramKey, size, info.Key, info.Value, analysisIDToUIDDic, workDict, workScoreDict);

            }

            foreach (var item in workDict)
            {
                dst.Add(item.Key, item.Value.ToArray());
            }

            foreach (var item in workScoreDict)
            {
                dstScore.Add(item.Key, item.Value.ToArray());
            }
        }

        /// <summary>
        /// Packs slice zIndex of every source, the label image and the rectangles into one map. The
        /// number of channels sent equals src.Count. The decoded results are appended to the shared
        /// lists.
        /// </summary>
        private static void DeepImageGate_Main(List<IImageData> src, IImageData labelImage, DeepLearningEngine deepEngine, string paramKey, int size,
            int zIndex, Dictionary<int, int[]> minRect, Dictionary<int, long> analysisIDToUIDDic, Dictionary<int, List<long>> dst, Dictionary<int, List<float>> dstScore)
        {
            Tuple<MemoryMappedFile, string, int, int[]> map = null;
            try
            {
                //Create Src MapFile
                int width, height;
                map = SetGateDataToMap(deepEngine, src, labelImage, minRect, zIndex, out width, out height);

                //Request Deep Leaning
                if (!deepEngine.Analyze(paramKey, -1, map.Item2, map.Item3, new int[] { width }, new int[] { height }, 1, src.Count, ImageType.F32.ToString(),
                    size, 0.01f, 0.25f))
                {
                    throw new Exception("DeepImageGate occured error from python");
                }

                //Get Result from MapFile
                SetGateResultFromMap(map.Item1, map.Item4, analysisIDToUIDDic, dst, dstScore);
            }

            finally
            {
                if (map != null && map.Item1 != null)
                {
                    map.Item1.Dispose();
                }
            }
        }
        /// <summary>
        /// Layout: src.Count float planes of width * height from slice zIndex; a three-int header
        /// of 1, the rectangle count and a label flag; an optional int label plane; then five ints
        /// per rectangle (key, minY, minX, maxY, maxX). Example: 256x256, two sources, a label
        /// image and three rectangles gives 524,288 + 12 + 262,144 + 60 = 786,504 bytes. Width and
        /// height come from the first source and are used for every plane.
        /// </summary>
        private static unsafe Tuple<MemoryMappedFile, string, int, int[]> SetGateDataToMap(DeepLearningEngine deepEngine, List<IImageData> src, IImageData labelImage,
            Dictionary<int, int[]> minRect, int zIndex, out int width, out int height)
        {
            var firstData = src.First();
            width = firstData.Width;
            height = firstData.Height;
            var sizeChannel = 4; // float:4Byte
            var imageMapSize = width * height * sizeChannel * src.Count;

            var headerSize = sizeof(int) * 3;

            var labelMapSize = (labelImage != null) ? (width * height * sizeChannel) : 0;

            var minRectMapSize = (sizeof(int) * 5) * minRect.Count;
            var allocSize = imageMapSize + headerSize + labelMapSize + minRectMapSize;

            var mapID = Guid.NewGuid().ToString();
            var mapFile = MemoryMappedFile.CreateNew(mapID, allocSize);
            var mapStream = mapFile.CreateViewStream();

            byte* srcPointer = null;

            mapStream.SafeMemoryMappedViewHandle.AcquirePointer(ref srcPointer);
            var dstPointer = (float*)srcPointer;

            //Image
            for (int k = 0; k < src.Count; k++)
            {
                // Every source must be an OcvImageData that has a slice at zIndex.
                var image = (src[k] as OcvImageData).OImage[zIndex];
                var pImage = image.ImageDataPtr;

                var widthStep = image.WidthStep;
                for (int j = 0; j < image.Height; j++)
                {
                    var curLine = (float*)(pImage + widthStep * j);
                    for (int i = 0; i < image.Width; i++)
                    {
                        *dstPointer = *curLine;
                        curLine++;
                        dstPointer++;
                    }
                }
            }

            //Header
            var pInt = (int*)dstPointer;
            *pInt = 1;
            *(pInt + 1) = minRect.Count;
            *(pInt + 2) = (labelImage == null) ? 0 : 1;
            pInt += 3;

            //BinaryImage
            if (labelImage != null)
            {
                var pLabelImg = labelImage as OcvImageData;
                var img = pLabelImg.OImage[zIndex];

                var fImage = img.ImageDataPtr;
                var sImage = img.WidthStep;
                for (int j = 0; j < img.Height; j++)
                {
                    // Label pixels are copied as raw 32-bit ints, so the label image must store
                    // four bytes per pixel.
                    var curLine = (int*)(fImage + sImage * j);
                    for (int i = 0; i < img.Width; i++)
                    {
                        *pInt = *curLine;
                        curLine++;
                        pInt++;
                    }
                }
            }

            // idList keeps the keys in the order they were written. Result record i is matched
            // back to idList[i] by position.
            var idList = new int[minRect.Count];
            var cnt = 0;
            foreach (var item in minRect)
            {
                *pInt = item.Key;
                pInt++;
                idList[cnt] = item.Key;
                cnt++;
                *pInt = item.Value[0];
                pInt++;
                *pInt = item.Value[1];
                pInt++;
                *pInt = item.Value[2];
                pInt++;
                *pInt = item.Value[3];
                pInt++;
            }

            mapStream.SafeMemoryMappedViewHandle.ReleasePointer();
            mapStream.Close();
            mapStream = null;
            return new Tuple<MemoryMappedFile, string, int, int[]>(mapFile, mapID, allocSize, idList);
        }

        /// <summary>
        /// Reads the record count and the number of scores per record. Each record is one class int
        /// followed by that many float scores. Score j is appended to dstScore[j], and the object's
        /// UID to dst[class]. Example: two scores, class 1, scores 0.2 and 0.8 add 0.2 to
        /// dstScore[0], 0.8 to dstScore[1], and the UID to dst[1]. Classes and score indices must
        /// be keys that DeepImageGate created.
        /// </summary>
        private static unsafe void SetGateResultFromMap(MemoryMappedFile mapFile, int[] idList, Dictionary<int, long> analysisIDToUIDDic,
            Dictionary<int, List<long>> dst, Dictionary<int, List<float>> dstScore)
        {
            //Mapファイルより値を取得
            var mapStream = mapFile.CreateViewStream();
            byte* pointer = null;
            mapStream.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);

            var pInt = (int*)pointer;
            var numData = *pInt;
            var numLabel = *(pInt + 1);
            pInt += 2;

            for (int i = 0; i < numData; i++)
            {
                var objLabelId = *pInt;
                pInt++;
                for (int j = 0; j < numLabel; j++)
                {
                    var score = *((float*)pInt);
                    dstScore[j].Add(score);
                    pInt++;
                }
                // Assumes the engine returns records in the same order as the rectangles were
                // sent.
                dst[objLabelId].Add(analysisIDToUIDDic[idList[i]]);
            }

            mapStream.SafeMemoryMappedViewHandle.ReleasePointer();
            mapStream.Close();
            mapStream = null;
        }

        /// <summary>
        /// For each checked UID, gets that tree's per-Z rectangles, keeps the largest one at its
        /// middle Z, and groups the rectangles by that Z. analysisIDToUIDDic.Add throws if two
        /// trees give the same key.
        /// </summary>
        private static Dictionary<int, Dictionary<int, int[]>> GetMinRect(IList targetNodeInfoList, LinkTrees tree, long[] checkUIDList,
            Func<IList, LinkTree, Dictionary<int, int[]>> getMinRectFunc, out Dictionary<int, long> analysisIDToUIDDic)
        {
            var minRectDic = new Dictionary<int, Dictionary<int, int[]>>();
            analysisIDToUIDDic = new Dictionary<int, long>();

            //Target決定
            foreach (var uid in checkUIDList)
            {
                var targetTree = tree.TreeUIDDic[uid];
                var minRect = GetMaxMinRect(getMinRectFunc(targetNodeInfoList, targetTree), out var zIndex);
                if (!minRectDic.ContainsKey(zIndex))
                {
                    minRectDic.Add(zIndex, new Dictionary<int, int[]>());
                }

                // Example: ObjectID 0 gets key 1. GetLabelImage subtracts 1 again to find the tree
                // in TreeIDDic.
                var rectKey = targetTree.ObjectID + 1; //ObjectIDが0始まり,Pythonの背景値が0
                minRectDic[zIndex][rectKey] = minRect;
                analysisIDToUIDDic.Add(rectKey, targetTree.UniqueID);
            }
            return minRectDic;
        }

        /// <summary>
        /// Area uses the inclusive [minY, minX, maxY, maxX] bounds. All slices that tie for the
        /// largest area are kept, and the middle one in sorted Z order is returned. Example: ties
        /// on Z 2, 3, 4, 7 pick index 2, which is Z 4. Ties on Z 3 and 5 pick Z 5. targetRectDic
        /// must not be empty, because indexing the empty key list throws.
        /// </summary>
        private static int[] GetMaxMinRect(Dictionary<int, int[]> targetRectDic, out int zIndex)
        {
            //Z一律になった際の矩形を意味するためZも出力する
            var maxArea = -1;
            var maxRectDic = new Dictionary<int, int[]>();
            foreach (var item in targetRectDic)
            {
                var rectArea = (item.Value[2] - item.Value[0] + 1) * (item.Value[3] - item.Value[1] + 1);
                if (maxArea > rectArea)
                {
                    continue;
                }
                else if (maxArea < rectArea)
                {
                    maxArea = rectArea;
                    maxRectDic.Clear();
                }
                maxRectDic.Add(item.Key, item.Value);
            }

            //中心のZIndexを基準値にする
            var zVal = maxRectDic.Keys.OrderBy(key => key).ToList();
            zIndex = zVal[zVal.Count / 2];
            return maxRectDic[zIndex];
        }

        /// <summary>
        /// Each dictionary key is looked up in tree.LinkNodeInfoOfLink, so every key must exist
        /// there. Its node path is paired with its label image before the rectangles and the label
        /// image are built.
        /// </summary>
        public static Tuple<IImageData, Dictionary<int, Dictionary<int, int[]>>> CreateGateLabelImageAndMinRect(ImageProcessor processor,
            Dictionary<string, IImageData> labelImageDic, LinkTrees tree, long[] checkUIDList, out Dictionary<int, long> analysisIDToUIDDic)
        {
            var targetNodeInfoList = new List<Tuple<List<int>, OcvImageData>>();
            foreach (var item in labelImageDic)
            {
                var nodeInfo = tree.LinkNodeInfoOfLink[item.Key];
                targetNodeInfoList.Add(new Tuple<List<int>, OcvImageData>(nodeInfo.NodePath, item.Value as OcvImageData));
            }
            var minRect = GetMinRect(targetNodeInfoList, tree, checkUIDList, GetMinRectOfIplImage, out analysisIDToUIDDic);
            return new Tuple<IImageData, Dictionary<int, Dictionary<int, int[]>>>(GetLabelImage(processor, targetNodeInfoList, tree, minRect), minRect);
        }

        /// <summary>
        /// The IList must really be a List&lt;Tuple&lt;List&lt;int&gt;, OcvImageData&gt;&gt;. Any
        /// other type casts to null.
        /// </summary>
        private static Dictionary<int, int[]> GetMinRectOfIplImage(IList targetList, LinkTree targetTree)
        {
            return GetMinRectEachZ(targetList as List<Tuple<List<int>, OcvImageData>>, targetTree);
        }

        /// <summary>
        /// Grows one box per Z slice over all blobs of the tree's node in every label image. Blobs
        /// are found through ZstackLink, and their extents come from Feature2D, indexed by the same
        /// zInfo. Each box is stored as [minY, minX, maxY, maxX], with values truncated to int.
        /// </summary>
        private static Dictionary<int, int[]> GetMinRectEachZ(List<Tuple<List<int>, OcvImageData>> targetNodeInfoList, LinkTree targetTree)
        {
            var rectDic = new Dictionary<int, int[]>();
            foreach (var nodeInfo in targetNodeInfoList)
            {
                foreach (var item in targetTree.GetNode(nodeInfo.Item1).ObjectIndices)
                {
                    var zList = nodeInfo.Item2.ZstackLink.Values[item];
                    var feature = nodeInfo.Item2.Feature2D;
                    foreach (var zInfo in zList)
                    {
                        if (rectDic.ContainsKey(zInfo.Z))
                        {
                            //情報更新用
                            var workRect = rectDic[zInfo.Z];
                            if (workRect[0] > feature.BlobsMinY[zInfo])
                            {
                                workRect[0] = (int)feature.BlobsMinY[zInfo];
                            }
                            if (workRect[1] > feature.BlobsMinX[zInfo])
                            {
                                workRect[1] = (int)feature.BlobsMinX[zInfo];
                            }
                            if (workRect[2] < feature.BlobsMaxY[zInfo])
                            {
                                workRect[2] = (int)feature.BlobsMaxY[zInfo];
                            }
                            if (workRect[3] < feature.BlobsMaxX[zInfo])
                            {
                                workRect[3] = (int)feature.BlobsMaxX[zInfo];
                            }
                        }
                        else
                        {
                            //追加用
                            rectDic.Add(zInfo.Z, new int[] {(int)feature.BlobsMinY[zInfo], (int)feature.BlobsMinX[zInfo], (int)feature.BlobsMaxY[zInfo],
                                (int)feature.BlobsMaxX[zInfo]});
                        }
                    }
                }
            }
            return rectDic;
        }

        /// <summary>
        /// Builds a zeroed image of the first label image's type. For each object key, it writes
        /// the key only on the object's chosen Z slice, inside its rectangle, where the source
        /// label matches one of the object's 2D labels on that slice. WriteLabelImage reads and
        /// writes int pixels, so the label images must be 32-bit.
        /// </summary>
        private static IImageData GetLabelImage(ImageProcessor processor, List<Tuple<List<int>, OcvImageData>> targetNodeInfoList, LinkTrees treeList,
            Dictionary<int, Dictionary<int, int[]>> minRectInfo)
        {
            var firstSrc = targetNodeInfoList.First().Item2;
            var dstImage = processor.CreateIImageData(firstSrc.Type, firstSrc.Width, firstSrc.Height, firstSrc.NumImages);
            var dst = dstImage as OcvImageData;
            foreach (var item in dst.OImage)
            {
                item.SetZero();
            }
            var workLabel = new HashSet<int>();
            foreach (var imgInfo in minRectInfo)
            {
                var dstImg = dst.OImage[imgInfo.Key];
                foreach (var item in imgInfo.Value)
                {
                    var targetTree = treeList.TreeIDDic[item.Key - 1];
                    foreach (var nodeInfo in targetNodeInfoList)
                    {
                        var node = targetTree.GetNode(nodeInfo.Item1);
                        var src = nodeInfo.Item2.OImage[imgInfo.Key];
                        foreach (var objIndex in node.ObjectIndices)
                        {
                            // Cleared for every object, so labels from the previous object cannot
                            // mark its pixels.
                            workLabel.Clear();
                            foreach (var zInfo in nodeInfo.Item2.ZstackLink.Values[objIndex])
                            {
                                if (zInfo.Z != imgInfo.Key)
                                {
                                    continue;
                                }
                                workLabel.Add((int)zInfo.Label2D);
                            }
                            WriteLabelImage(src, dstImg, workLabel, item.Key, item.Value);
                        }
                    }
                }
            }
            return dstImage;
        }

        /// <summary>
        /// Writes writeVal into the int label pixels of dst wherever src carries one of the target
        /// labels. The larger value wins, so overlapping objects keep the higher key. The loops
        /// run through minRect[2] and minRect[3], so the last row and column of the inclusive box
        /// are visited.
        /// </summary>
        private static unsafe void WriteLabelImage(IplImage src, IplImage dst, HashSet<int> targetLabel, int writeVal, int[] minRect)
        {
            var widthStepSrc = src.WidthStep;
            var widthStepDst = dst.WidthStep;

            // Byte offset of the rectangle's top-left pixel: row times WidthStep plus column times
            // bits per pixel over 8. Example: for 32-bit F32, column 10 is 40 bytes in.
            var pSrc = (src.ImageDataPtr) + widthStepSrc * minRect[0] + minRect[1] * (int)src.Depth / 8;
            var pDst = (dst.ImageDataPtr) + widthStepDst * minRect[0] + minRect[1] * (int)dst.Depth / 8;
            for (int i = minRect[0]; i <= minRect[2]; i++)
            {
                var workSrc = (int*)pSrc;
                var workDst = (int*)pDst;
                for (int j = minRect[1]; j <= minRect[3]; j++)
                {
                    if (targetLabel.Contains(*workSrc) && *workDst < writeVal)
                    {
                        *workDst = writeVal;
                    }
                    workSrc++;
                    workDst++;
                }
                pSrc += widthStepSrc;
                pDst += widthStepDst;
            }
        }

        /// <summary>
        /// Walks tree.LinkNodeInfoOfInfoKey and keeps only the entries whose SourceObject has a
        /// region set in labelImageDic. It then builds the rectangles and the label image in the
        /// same way as the OcvImageData overload.
        /// </summary>
        public static Tuple<IImageData, Dictionary<int, Dictionary<int, int[]>>> CreateGateLabelImageAndMinRect(ImageProcessor processor,
            Dictionary<string, YRegions> labelImageDic, LinkTrees tree, long[] checkUIDList, out Dictionary<int, long> analysisIDToUIDDic)
        {
            var targetNodeInfoList = new List<Tuple<List<int>, YRegions>>();
            foreach (var item in tree.LinkNodeInfoOfInfoKey)
            {
                if (!labelImageDic.ContainsKey(item.Value.SourceObject))
                {
                    continue;
                }
                var label = labelImageDic[item.Value.SourceObject];
                targetNodeInfoList.Add(new Tuple<List<int>, YRegions>(item.Value.NodePath, label));
            }
            var minRect = GetMinRect(targetNodeInfoList, tree, checkUIDList, GetMinRectOfYRegion, out analysisIDToUIDDic);
            return new Tuple<IImageData, Dictionary<int, Dictionary<int, int[]>>>(GetLabelImage(processor, targetNodeInfoList, tree, minRect), minRect);
        }

        /// <summary>
        /// The IList must really be a List&lt;Tuple&lt;List&lt;int&gt;, YRegions&gt;&gt;.
        /// </summary>
        private static Dictionary<int, int[]> GetMinRectOfYRegion(IList targetList, LinkTree targetTree)
        {
            return GetMinRectEachZ(targetList as List<Tuple<List<int>, YRegions>>, targetTree);
        }

        /// <summary>
        /// Boxes are keyed by the step index i, not by the region's own Z index. GetLabelImage maps
        /// i back with BeginZIndex + i * ZIndexStep. Example: BeginZIndex 2 and ZIndexStep 3 give
        /// region Z 5 for i = 1, stored under key 1. Outline ends are inclusive, so LocationBaseX
        /// 10 with Width 5 ends at 14.
        /// </summary>
        private static Dictionary<int, int[]> GetMinRectEachZ(List<Tuple<List<int>, YRegions>> targetNodeInfoList, LinkTree targetTree)
        {
            var rectDic = new Dictionary<int, int[]>();
            foreach (var nodeInfo in targetNodeInfoList)
            {
                foreach (var item in targetTree.GetNode(nodeInfo.Item1).ObjectIndices)
                {
                    var feature = nodeInfo.Item2[item];
                    for (int i = 0; i < feature.Count; i++)
                    {
                        var regionZIndex = feature.BeginZIndex + (i * feature.ZIndexStep);

                        var labelRect = feature[regionZIndex];
                        var regionEndX = labelRect.LocationBaseX + labelRect.Width - 1;
                        var regionEndY = labelRect.LocationBaseY + labelRect.Height - 1;
                        // Empty outlines on a step leave that step's box unchanged.
                        if (labelRect.Area == 0)
                        {
                            continue;
                        }

                        if (rectDic.ContainsKey(i))
                        {
                            //情報更新用
                            var workRect = rectDic[i];
                            if (workRect[0] > labelRect.LocationBaseY)
                            {
                                workRect[0] = labelRect.LocationBaseY;
                            }
                            if (workRect[1] > labelRect.LocationBaseX)
                            {
                                workRect[1] = labelRect.LocationBaseX;
                            }
                            if (workRect[2] < regionEndY)
                            {
                                workRect[2] = regionEndY;
                            }
                            if (workRect[3] < regionEndX)
                            {
                                workRect[3] = regionEndX;
                            }
                        }
                        else
                        {
                            //追加用
                            rectDic.Add(i, new int[] {labelRect.LocationBaseY, labelRect.LocationBaseX, regionEndY, regionEndX});
                        }
                    }
                }
            }
            return rectDic;
        }

        /// <summary>
        /// Builds a zeroed F32 image. For each object key on its chosen step, it paints every
        /// outline of the tree's node at that step with the key. The step index is also used as the
        /// output slice index. Unlike the OcvImageData overload, the painted area is the outline
        /// itself, not clipped to the rectangle.
        /// </summary>
        private static IImageData GetLabelImage(ImageProcessor processor, List<Tuple<List<int>, YRegions>> targetNodeInfoList, LinkTrees treeList,
            Dictionary<int, Dictionary<int, int[]>> minRectInfo)
        {
            var firstSrc = targetNodeInfoList.First().Item2;
            var dstImage = processor.CreateIImageData(ImageType.F32, firstSrc.Width, firstSrc.Height, firstSrc.NumImages);
            var dst = dstImage as OcvImageData;
            foreach (var item in dst.OImage)
            {
                item.SetZero();
            }
            foreach (var imgInfo in minRectInfo)
            {
                var dstImg = dst.OImage[imgInfo.Key];
                foreach (var item in imgInfo.Value)
                {
                    var targetTree = treeList.TreeIDDic[item.Key - 1];
                    foreach (var node in targetNodeInfoList)
                    {
                        foreach (var objIndex in targetTree.GetNode(node.Item1).ObjectIndices)
                        {
                            var feature = node.Item2[objIndex];
                            var regionZIndex = feature.BeginZIndex + (imgInfo.Key * feature.ZIndexStep);
                            WriteLabelImage(feature[regionZIndex], dstImg, item.Key);
                        }
                    }
                }
            }
            return dstImage;
        }

        /// <summary>
        /// GetOutlineImage is read as a row-major mask of Width * Height entries, placed at the
        /// outline's base location in dst. A pixel is written only where the mask is set and the
        /// current value is lower, so the higher key wins overlaps. Example: key 3 over an existing
        /// 5 leaves 5.
        /// </summary>
        private static unsafe void WriteLabelImage(Outline src, IplImage dst, int writeVal)
        {
            var srcImg = src.GetOutlineImage();
            var widthStepDst = dst.WidthStep;
            var pDst = (dst.ImageDataPtr) + widthStepDst * src.LocationBaseY + src.LocationBaseX * (int)dst.Depth / 8;
            for (int i = 0; i < src.Height; i++)
            {
                var srcStep = i * src.Width;
                // Each row starts from pDst plus whole WidthSteps, so dst padding is skipped. The
                // mask itself has no padding.
                var workDst = (int*)(pDst + i * widthStepDst);
                for (int j = 0; j < src.Width; j++)
                {
                    if (srcImg[srcStep] && *workDst < writeVal)
                    {
                        *workDst = writeVal;
                    }
                    srcStep++;
                    workDst++;
                }
            }
        }
        #endregion
    }
}
