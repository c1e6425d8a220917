/*
 * Starts a Python-backed deep-learning engine for cell-detection previews and runs detection on
 * image stacks with it. InitializeDeepImageEngine, reached through Initialize, first disposes any
 * running engine. It then builds the image processor once from the unit converter's
 * micron-per-pixel, registers the parameter blob under a fresh GUID and returns the key.
 * PreviewDetection converts the current stack and the optional neighbouring stacks, runs the
 * detector with that key, and converts the found regions to YRegions. DisposeDeepImageEngine ends
 * the engine and can be called repeatedly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// YRegion構築のプレビュー
    /// </summary>
    public class MLFilterDeepSSDPreviewManager
    {
        ImageProcessor imageProcessor;

        DeepLearningEngine deepLearningEngine;

        
        /// <summary>
        /// Enigne起動
        /// </summary>
        public string Initialize(PythonSetting pythonSetting, DeepLearningEngineSetting setting, DeepParameter paramter, Tuple<ChannelSetting, List<Channel>, SampleContainer, int> unitConverterParam)
        {
            return InitializeDeepImageEngine(pythonSetting, setting, paramter, unitConverterParam);
        }

        /// <summary>
        /// DLエンジンを起動
        /// </summary>
        public string InitializeDeepImageEngine(PythonSetting pythonSetting, DeepLearningEngineSetting setting, DeepParameter parameter, Tuple<ChannelSetting, List<Channel>, SampleContainer, int> unitConverterParam)
        {
            // Only one engine lives per manager. A second initialization shuts the previous one
            // down, so keys returned earlier no longer refer to a running engine.
            DisposeDeepImageEngine();

            // The processor is built only once, so later calls keep the first scale even if
            // unitConverterParam changes. That scale comes from the first entry of the created
            // unit converter collection.
            if(this.imageProcessor == null)
            {
                var param = unitConverterParam;
                var unitConvert = AnalysisSequencer.CreateUnitConverter(param.Item1, param.Item2, param.Item3, param.Item4);
                this.imageProcessor = new ImageProcessor(unitConvert.First().Value.GetMicronPerPixel());
            }

            string pythonExe = pythonSetting.PythonExe;
            string predictPartFileFullPath = setting.PredictPythonFile.Value;
            Dictionary<int, int> gpuList = setting.GetTargetGPUListToDic();
            List<Tuple<int, int>> portList = setting.GetPortListToTupleList();

            deepLearningEngine = new DeepLearningEngine(pythonExe, predictPartFileFullPath, gpuList, portList, setting.ThreadMemorySize, setting.LogFolder.Value, ExeManager.Append);

            // A new GUID per initialization keeps each parameter registration distinct. The
            // combined key from GetKey is what PreviewDetection must receive as parameterKey.
            var instanceKey = Guid.NewGuid().ToString();
            this.deepLearningEngine.AddParameter(instanceKey, "PreviewDetection", ref parameter.DeepParameterBinary.base64Str);
            var key = DeepLearningEngine.GetKey(instanceKey, "PreviewDetection");

            List<Exception> exceptions;
            deepLearningEngine.RunProcess(out exceptions, 1);

            return key;
        }


        /// <summary>
        /// Engine終了
        /// </summary>
        public void DisposeDeepImageEngine()
        {
            // Setting the field to null afterwards makes a second call a no-op.
            if (this.deepLearningEngine != null)
            {
                deepLearningEngine.Dispose();
                deepLearningEngine = null;
            }
        }

        /// <summary>
        /// Engineを起動後以下をコール
        /// </summary>
        public YRegions PreviewDetection(ImageStack imgStack1, ImageStack imgStack2, ImageStack imgStack3, List<Color> colors, string parameterKey, int size, double detectFactor, double splitFactor, double splitFactorZ,
            MeasurementBlock block, AnalysisProtocol protocol, int zStartIndex, int zStep)
        {
            // Requires a prior initialization, since imageProcessor is created there. imgStack1 is
            // the current stack, while imgStack2 and imgStack3 may be null and then reach the
            // detector as null.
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
            var yregions = DeepLearningMethod.DeepCellDetector(imageProcessor, curImgs, prevImgs, nextImgs, deepLearningEngine, parameterKey, size, detectFactor, splitFactor, splitFactorZ);


            return ImageDataIO.ConvertYRegions(yregions, "", "", "", zStartIndex, zStep, -1);
        }
    }
}
