/*
 * Runs preview inference through a DeepLearningEngine. Initialize builds the engine and registers
 * a single parameter set whose key later calls reuse. Each analysis packs float images into a new
 * named memory-mapped file and passes its name and size to Analyze. It then reads the result back
 * from that same mapping once Analyze returns. Segmentation output becomes a paletted index image,
 * and detection output becomes boxes drawn on a transparent BGRA image. Initialize must run before
 * DeepAreaFinder or DeepDtection, since both use the engine field and paramKey.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using ImageType = Welbetor.LS.PFAnalysis.Image.ImageType;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class DeepLearningPreviewManager
    {
        /// <summary>
        /// Holds one engine at a time; it is replaced by InitializeDeepImageEngine and set to null
        /// by DisposeDeepImageEngine.
        /// </summary>
        private DeepLearningEngine deepLearningEngine;

        /// <summary>
        /// Key of the parameter set registered at initialization, passed to every Analyze call.
        /// </summary>
        private string paramKey;

        // プレビュー用ディープエンジンの準備
        public void Initialize(PythonSetting pythonSetting, DeepLearningEngineSetting setting, DeepParameter paramter)
        {
            InitializeDeepImageEngine(pythonSetting, setting, paramter);

        }

        // プレビュー用ディープエンジンの準備
        public void InitializeDeepImageEngine(PythonSetting pythonSetting, DeepLearningEngineSetting setting, DeepParameter parameter)
        {
            // 念のためDispose
            DisposeDeepImageEngine();

            // DeepEngine生成
            deepLearningEngine = new DeepLearningEngine(
                pythonSetting.PythonExe,
                setting.PredictPythonFile.Value,
                setting.GetTargetGPUListToDic(),
                setting.GetPortListToTupleList(),
                setting.ThreadMemorySize,
                setting.LogFolder.Value,
                ExeManager.Append);

            // パラメータ登録
            var filters = parameter;

            // A fresh GUID is registered under the name "Preview" each time, and GetKey then
            // builds the key used by Analyze.
            var guid = Guid.NewGuid().ToString();
            deepLearningEngine.AddParameter(guid, "Preview", ref filters.DeepParameterBinary.base64Str);
            var parameterKey = DeepLearningEngine.GetKey(guid, "Preview");

            List<Exception> errorList;
            // RunProcess is called with 1, and its error list is not inspected.
            deepLearningEngine.RunProcess(out errorList, 1);

            this.paramKey = parameterKey;
        }

        // プレビュー用ディープエンジンの破棄
        public void DisposeDeepImageEngine()
        {
            if (deepLearningEngine != null)
            {
                deepLearningEngine.Dispose();
                deepLearningEngine = null;
            }
        }

        /// <summary>
        /// Copies the images back to back as densely packed floats into a new named mapping. Each
        /// source pixel is read as a 32-bit float, and the row loop advances by Stride, so any row
        /// padding is skipped. The pointer is released and the view closed, but the
        /// MemoryMappedFile is returned open so the name stays valid for the engine. The caller
        /// owns it and must dispose it.
        /// </summary>
        private static Tuple<MemoryMappedFile, string> SetFloatImageDataToMap(List<YImage> images, int allocSize)
        {
            var name = Guid.NewGuid().ToString();
            var mapFile = MemoryMappedFile.CreateNew(name, allocSize);
            var mapStream = mapFile.CreateViewStream();

            unsafe
            {
                byte* ptr = null;
                mapStream.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);
                float* wPtr = (float*)ptr;

                foreach (var srcImg in images)
                {
                    var fpSrcData = (byte*)srcImg.ImageData.ToPointer();
                    int srcStride = srcImg.Stride;
                    // 画像データ書き込み
                    for (int x = 0; x < srcImg.Height; x++)
                    {
                        float* wxPtr = (float*)(fpSrcData + srcStride * x);
                        for (int y = 0; y < srcImg.Width; y++)
                        {
                            *wPtr = *wxPtr;
                            wxPtr++;
                            wPtr++;
                        }
                    }
                }

                mapStream.SafeMemoryMappedViewHandle.ReleasePointer();
                mapStream.Close();
                mapStream = null;
            }

            return new Tuple<MemoryMappedFile, string>(mapFile, name);
        }


        public WriteableBitmap DeepAreaFinder(List<YImage> srcList, int targetObjectPixelSize , Dictionary<int,Color> colorDic)
        {
            var srcImg = srcList[0];
            var imageCount = srcList.Count;
            var dataSize = sizeof(float);
            // This is width × height × 4 bytes for each image; for example, three 512×512 images
            // need 3,145,728 bytes. All images are assumed to share the first image's size.
            var allocSize = srcImg.Width * srcImg.Height * dataSize * imageCount;

            Tuple<MemoryMappedFile, string> mapfileInfo = null;
            try
            {
                mapfileInfo = SetFloatImageDataToMap(srcList, allocSize);
                if (!deepLearningEngine.Analyze(this.paramKey,
                    -1,
                    mapfileInfo.Item2,
                    allocSize,
                    new[] { srcImg.Width },
                    new[] { srcImg.Height },
                    1,
                    imageCount,
                    ImageType.RGB.ToString(), targetObjectPixelSize, 0.01f, 0.25f))
                {
                    throw new Exception("DeepAreaFinder occured error from python");
                }
                // The result is read from the start of the same mapping, one byte for each pixel
                // of the first image's size.
                return SetWritableBitmapFromMap_Byte_ForSegmentation(mapfileInfo.Item1, srcImg.Width, srcImg.Height, colorDic);
            }
            finally
            {
                // The mapping is disposed whether Analyze fails, throws or succeeds, after the
                // bitmap has been built from it.
                if (mapfileInfo != null && mapfileInfo.Item1 != null)
                {
                    mapfileInfo.Item1.Dispose();
                }
            }
        }

        unsafe private static WriteableBitmap SetWritableBitmapFromMap_Byte_ForSegmentation(MemoryMappedFile mapFile, int width, int height, Dictionary<int, Color> colorDic)
        {
            var mapStream = mapFile.CreateViewStream();

            byte* mapPtr = null;
            mapStream.SafeMemoryMappedViewHandle.AcquirePointer(ref mapPtr);
            var readDataPointer = mapPtr;

            // Entry 0 of the VOC color list is made transparent, so pixels with index 0 show no
            // overlay.
            var list = TrainImageUtil.GetVOCColorList();
            list[0] = Colors.Transparent;
            BitmapPalette bp = new BitmapPalette(list);


            var destWriteable = new WriteableBitmap(width, height, 96, 96, PixelFormats.Indexed8, bp);
            destWriteable.Lock();
            var fpDest = (byte*)destWriteable.BackBuffer.ToPointer();
            int destStride = destWriteable.BackBufferStride;

            // Copies width × height bytes in row order into the Indexed8 back buffer, with each
            // byte used as a palette index.
            for (var y = 0; y < destWriteable.Height; y++)
            {
                for (var x = 0; x < destWriteable.Width; x++)
                {
                    *fpDest = *readDataPointer;
                    fpDest++;
                    readDataPointer++;
                }
                // Skips the padding at the end of each destination row; for example, width 10 and
                // stride 12 skip 2 bytes.
                fpDest += destStride - width;
            }

            destWriteable.AddDirtyRect(new Int32Rect(0, 0, width, height));
            destWriteable.Unlock();

            mapStream.SafeMemoryMappedViewHandle.ReleasePointer();
            mapStream.Close();
            mapStream = null;


            return destWriteable;
        }

        public WriteableBitmap DeepDtection(List<YImage> srcList, int targetObjectPixelSize, Dictionary<int, Color> colorDic)
        {
            var srcImg = srcList[0];
            // Only the first image is sent, even when srcList holds more.
            var imageCount = 1;
            var dataSize = sizeof(float);
            var allocSize = srcImg.Width * srcImg.Height * dataSize * imageCount;

            var list = TrainImageUtil.GetVOCColorList();
            list[0] = Colors.Transparent;
            BitmapPalette bp = new BitmapPalette(list);

            Tuple<MemoryMappedFile, string> mapfileInfo = null;
            try
            {
                mapfileInfo = SetFloatImageDataToMap(srcList.Take(1).ToList(), allocSize);
                if (!deepLearningEngine.Analyze(this.paramKey,
                    -1,
                    mapfileInfo.Item2,
                    allocSize,
                    new[] { srcImg.Width },
                    new[] { srcImg.Height },
                    1,
                    imageCount,
                    ImageType.RGB.ToString(), targetObjectPixelSize, 0.01f, 0.25f))
                {
                    throw new Exception("DeepAreaFinder occured error from python");
                }
                return SetWritableBitmapFromMap_Byte_ForDetection(mapfileInfo.Item1, srcImg.Width, srcImg.Height, colorDic);
            }
            finally
            {
                if (mapfileInfo != null && mapfileInfo.Item1 != null)
                {
                    mapfileInfo.Item1.Dispose();
                }
            }
        }

        unsafe private static WriteableBitmap SetWritableBitmapFromMap_Byte_ForDetection(MemoryMappedFile mapFile, int width, int height, Dictionary<int, Color> colorDic)
        {
            var mapStream = mapFile.CreateViewStream();

            byte* mapPtr = null;
            mapStream.SafeMemoryMappedViewHandle.AcquirePointer(ref mapPtr);
            var readDataPointer = mapPtr;

            // The result starts with an int object count and a header of six ints in total.
            // Six-int records follow, one for each object.
            var objectCount = ((int*)readDataPointer)[0];
            readDataPointer += sizeof(int) * 6;

            Rect[] yoloResults = GetRectInfo((int*)readDataPointer, objectCount, width, height);


            var destWriteable = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            destWriteable.Lock();
            int destStride = destWriteable.BackBufferStride;

            var fpBufferStart = (byte*)destWriteable.BackBuffer.ToPointer();
            // Clears every pixel to 0,0,0,0 (transparent black), so only the drawn boxes are
            // visible.
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    fpBufferStart[(x * 4) + 0] = 0;
                    fpBufferStart[(x * 4) + 1] = 0;
                    fpBufferStart[(x * 4) + 2] = 0;
                    fpBufferStart[(x * 4) + 3] = 0;
                }
                fpBufferStart += destStride;
            }

            fpBufferStart = (byte*)destWriteable.BackBuffer.ToPointer();

            foreach (var target in yoloResults)
            {
                // Every returned label must be a key of colorDic; otherwise the indexer throws
                // KeyNotFoundException.
                var color = colorDic[target.label];
                BoxWindowViewModel.WriteRectangle(width, height, destStride, fpBufferStart, color,
                    target.xMin, target.yMin, target.xMax, target.yMax, 5);
            }
            destWriteable.AddDirtyRect(new Int32Rect(0, 0, width, height));
            destWriteable.Unlock();

            mapStream.SafeMemoryMappedViewHandle.ReleasePointer();
            mapStream.Close();
            mapStream = null;


            return destWriteable;
        }

        /// <summary>
        /// Reads objCount records of six 32-bit slots in the order yMin, xMin, yMax, xMax, label,
        /// score. The sixth slot is reinterpreted as a float.
        /// </summary>
        unsafe private static Rect[] GetRectInfo(int* dataPointer, int objCount, int width, int height)
        {
            var ret = new Rect[objCount];

            // 矩形抽出
            for (var i = 0; i < objCount; i++)
            {
                // Coordinates are clamped to [0, height] and [0, width], with the upper bounds
                // inclusive.
                var rect = new Rect
                {
                    yMin = CheckRange(0, height,dataPointer[0]),
                    xMin = CheckRange(0, width, dataPointer[1]),
                    yMax = CheckRange(0, height, dataPointer[2]),
                    xMax = CheckRange(0, width, dataPointer[3]),
                    label = dataPointer[4],
                    score = ((float*)(dataPointer))[5]
                };
                // Area counts both edges; for example, xMin 2, xMax 5, yMin 1 and yMax 3 give 4 ×
                // 3 = 12.
                rect.area = (rect.xMax - rect.xMin +1) * (rect.yMax - rect.yMin +1);
                ret[i] = rect;
                dataPointer += 6;
            }

            return ret;
        }

        /// <summary>
        /// Returns val limited to the closed range [min, max]; for example, CheckRange(0, 100, 120)
        /// returns 100 and CheckRange(0, 100, -3) returns 0.
        /// </summary>
        private static int CheckRange(int min,int max,int val)
        {
            if(val<min)
            {
                return min;
            }
            else if(val>max)
            {
                return max;
            }

            return val;
        }

        /// <summary>
        /// One decoded detection record, with its pixel box, label, score and computed area.
        /// </summary>
        private class Rect
        {
            public int label;
            public int xMin;
            public int yMin;
            public int xMax;
            public int yMax;
            public float score;
            public int area;
        }
    }

}
