/*
 * Runs deep-learning area segmentation previews and turns the result into palette-coloured
 * bitmaps. InitializeDeepImageEngine disposes any running engine, creates the image processor
 * once, registers the parameter blob under a fresh GUID and returns the key to pass to
 * PreviewAreaFinder. PreviewAreaFinder converts the current stack and the optional previous and
 * next stacks, then runs the area finder. It rebuilds a float ImageStack over the same buffer-id
 * range and renders each slice as an Indexed8 bitmap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// エリアファインダー
    /// 
    /// エリアファインダーを利用して繋がっているセルをきちんと切り出して
    /// 認識する。（連続処理）
    /// </summary>
    public class MLFilterDeepSegPreviewManager
    {
        ImageProcessor imageProcessor;

        DeepLearningEngine deepLearningEngine;

        public string Initialize(PythonSetting pythonSetting, DeepLearningEngineSetting setting, DeepParameter paramter)
        {
            return InitializeDeepImageEngine(pythonSetting, setting, paramter);
        }

        /// <summary>
        /// DLエンジンを起動
        /// </summary>
        public string InitializeDeepImageEngine(PythonSetting pythonSetting, DeepLearningEngineSetting setting, DeepParameter parameter)
        {
            // Shutting down an existing engine first keeps at most one engine per manager.
            DisposeDeepImageEngine();

            if (this.imageProcessor == null)
            {
                this.imageProcessor = new ImageProcessor();
            }

            string pythonExe = pythonSetting.PythonExe;
            string predictPartFileFullPath = setting.PredictPythonFile.Value;
            Dictionary<int, int> gpuList = setting.GetTargetGPUListToDic();
            List<Tuple<int, int>> portList = setting.GetPortListToTupleList();

            deepLearningEngine = new DeepLearningEngine(pythonExe, predictPartFileFullPath, gpuList, portList, setting.ThreadMemorySize, setting.LogFolder.Value, ExeManager.Append);

            var instanceKey = Guid.NewGuid().ToString();
            this.deepLearningEngine.AddParameter(instanceKey, "PreviewSegmentation", ref parameter.DeepParameterBinary.base64Str);
            var key = DeepLearningEngine.GetKey(instanceKey, "PreviewSegmentation");

            List<Exception> exceptions;
            deepLearningEngine.RunProcess(out exceptions, 1);

            return key;
        }


        /// <summary>
        /// Engine終了
        /// </summary>
        public void DisposeDeepImageEngine()
        {
            if (this.deepLearningEngine != null)
            {
                deepLearningEngine.Dispose();
                deepLearningEngine = null;
            }
        }

        /// <summary>
        /// Engineを起動後以下をコール
        /// </summary>
        public List<System.Windows.Media.Imaging.BitmapSource> PreviewAreaFinder(ImageStack imgStack1, ImageStack imgStack2, ImageStack imgStack3, List<Color> colors, string parameterKey, int size)
        {
            var curImgs = imageProcessor.ConvertImageStackToIImageData(imgStack1);
            IImageData prevImgs = null;
            if (imgStack2 != null)
            {
                prevImgs = imageProcessor.ConvertImageStackToIImageData(imgStack2);
            }
            IImageData nextImgs = null;
            if (imgStack3 != null)
            {
                nextImgs = imageProcessor.ConvertImageStackToIImageData(imgStack3);
            }
            var resultImg = DeepLearningMethod.DeepAreaFinder(imageProcessor, curImgs, prevImgs, nextImgs, deepLearningEngine, parameterKey, size);

            // Buffer ids are the stack's keys, and the first two give the spacing. For example,
            // keys 10, 12, 14 give stride 2 and the range (10, 14, 2), while a single key gives
            // stride 1. This relies on the keys coming in order and evenly spaced.
            var bufferIds = imgStack1.Keys.ToList();

            var stride = bufferIds.Count == 1 ? 1 : bufferIds[1] - bufferIds[0];
            ImageStack imageStack;
            // The result is rebuilt as 32-bit float data so the pixel loop below can read each
            // value as a float.
            imageProcessor.ConvertIImageDataToImageStack(resultImg, Image.ImageType.F32, new Tuple<int, int, int>(bufferIds.Min(), bufferIds.Max(), stride), null, out imageStack);

            return ConvertIImageDataToResultIndex8(imageStack, colors);
        }

        private List<System.Windows.Media.Imaging.BitmapSource> ConvertIImageDataToResultIndex8(ImageStack imageStack, List<Color> colors)
        {
            var result = new List<System.Windows.Media.Imaging.BitmapSource>();
            // One bitmap is made per slice, in the stack's enumeration order.
            foreach (var keyValue in imageStack)
            {
                var wb = ConvertIImageDataToResultIndex8(keyValue.Value, colors);
                result.Add(wb);
            }
            return result;
        }

        unsafe private System.Windows.Media.Imaging.WriteableBitmap ConvertIImageDataToResultIndex8(IImage src, List<Color> colors)
        {
            // Indexed8 makes each byte an index into the given colors palette, at 96 dpi.
            var wb = new System.Windows.Media.Imaging.WriteableBitmap(
                src.Width,
                src.Height,
                96,
                96,
                System.Windows.Media.PixelFormats.Indexed8,
                new System.Windows.Media.Imaging.BitmapPalette(colors));

            // The back buffer is locked while it is written and unlocked only after the whole area
            // is marked dirty, so the change is shown.
            wb.Lock();
            byte* pSrc = (byte*)src.ImageData.ToPointer();
            byte* pDst = (byte*)wb.BackBuffer.ToPointer();
            // The two strides differ because source rows hold 4-byte floats and either side may
            // carry row padding, so each pointer advances by its own stride.
            var srcStride = src.Stride;
            var dstStride = wb.BackBufferStride;

            for (int i = 0; i < src.Height; i++)
            {
                var pCol = (float*)pSrc;
                for (int j = 0; j < src.Width; j++)
                {

                    // The float is truncated to a palette index, e.g. 2.7 becomes 2 and selects
                    // colors[2].
                    byte col = (byte)pCol[j];
                    pDst[j] = col;
                }
                pSrc += srcStride;
                pDst += dstStride;
            }
            wb.AddDirtyRect(new System.Windows.Int32Rect(0, 0, src.Width, src.Height));
            wb.Unlock();


            return wb;
        }
    }
}
