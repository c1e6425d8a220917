using System;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// This class operates the MLFilter DeepSSD Preview function.
    /// </summary>
    public class MLFilterDeepSSDProvider : IDisposable
    {
        // Preview function's contoroller.
        private MLFilterDeepSSDPreviewManager previewManager = new MLFilterDeepSSDPreviewManager();

        /// <summary>
        /// Initializes the DeepSSDEngine.
        /// </summary>
        /// <param name="pythonSetting">Python setting.</param>
        /// <param name="setting">Deep learning engine setting.</param>
        /// <param name="paramter">Deep learning parameter.</param>
        /// <param name="unitConverterParam">Unit converter parameter.</param>
        /// <returns>The error thrown during processing.</returns>
        public string Initialize(
            PythonSetting pythonSetting,
            DeepLearningEngineSetting setting,
            DeepParameter paramter,
            Tuple<ChannelSetting, System.Collections.Generic.List<Welbetor.LS.PFData.MetaData.Channel>, SampleContainer, int> unitConverterParam)
        {
            // Each provider owns its own preview manager, so the engine initialized here serves
            // only this provider's previews until Dispose. The returned string reports any
            // initialization failure to the caller rather than throwing it.
            return this.previewManager.Initialize(pythonSetting, setting, paramter, unitConverterParam);
        }

        /// <summary>
        /// Executed the exec preview, and return it's result.
        /// </summary>
        /// <param name="imgStack1">Image stack 1.</param>
        /// <param name="imgStack2">Image stack 2.</param>
        /// <param name="imgStack3">Image stack 3.</param>
        /// <param name="colors">The mapping color. <br/>
        /// color0:outer edge color <br/>
        /// color1:inter edge color <br/>
        /// color2:clear area color</param>
        /// <param name="parameterKey">The edge filter key.</param>
        /// <param name="size"> The image size.</param>
        /// <param name="detectFactor">The detect factor.</param>
        /// <param name="splitFactor">The split factor.</param>
        /// <param name="splitFactorZ">The split factor in Z.</param>
        /// <param name="block">Measurement block.</param>
        /// <param name="protocol">Analysis protocol.</param>
        /// <param name="zStartIndex">Start index of Z-step. Set to Z-proj</param>
        /// <param name="zStep">Count of Z-step</param>
        /// <returns>The region list of detected area.</returns>
        public YRegions MLFilterPreview(
            ImageStack imgStack1,
            ImageStack imgStack2,
            ImageStack imgStack3,
            System.Collections.Generic.List<System.Windows.Media.Color> colors,
            string parameterKey,
            int size,
            double detectFactor,
            double splitFactor,
            double splitFactorZ,
            MeasurementBlock block,
            AnalysisProtocol protocol,
            int zStartIndex,
            int zStep)
        {
            // For each image generation.
            return this.previewManager.PreviewDetection(imgStack1, imgStack2, imgStack3, colors, parameterKey, size, detectFactor, splitFactor, splitFactorZ, block, protocol, zStartIndex, zStep);
        }

        /// <summary>
        /// Releases the deep image engine held by the preview manager. Call it once previews are
        /// finished; later previews on this instance would use a released engine.
        /// </summary>
        public void Dispose()
        {
            // The manager is created with the field and never replaced, so this always reaches the
            // same engine that Initialize set up.
            this.previewManager.DisposeDeepImageEngine();
        }
    }
}
