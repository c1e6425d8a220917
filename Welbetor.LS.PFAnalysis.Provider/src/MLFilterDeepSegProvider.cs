using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// This class operates the MLFilter DeepSeg Preview function.
    /// </summary>
    public class MLFilterDeepSegProvider : IDisposable
    {
        // Preview function's contoroller.
        private MLFilterDeepSegPreviewManager previewManager = new MLFilterDeepSegPreviewManager();

        /// <summary>
        /// Initializes the DeepSegEngine.
        /// </summary>
        /// <param name="pythonSetting">Python setting.</param>
        /// <param name="setting">Deep learning engine setting.</param>
        /// <param name="paramter">Deep learning parameter.</param>
        /// <returns>The error thrown during processing.</returns>
        public string Initialize(
            PythonSetting pythonSetting,
            DeepLearningEngineSetting setting,
            DeepParameter paramter)
        {
            // The returned string is handed back unchanged, so callers must check it for the
            // failure text before running previews.
            return this.previewManager.Initialize(pythonSetting, setting, paramter);
        }

        /// <summary>
        /// Executes the preview.
        /// </summary>
        /// <param name="imgStack1">Image stack 1.</param>
        /// <param name="imgStack2">Image stack 2.</param>
        /// <param name="imgStack3">Image stack 3.</param>
        /// <param name="colors">The mapping color. <br/>
        /// color0:mask area color<br/>
        /// color1:other color</param>
        /// <param name="parameterKey">The Mask area filter key.</param>
        /// <param name="size"> The image size.</param>
        /// <returns>The each image result.</returns>
        public List<BitmapSource> MLFilterPreview(ImageStack imgStack1, ImageStack imgStack2, ImageStack imgStack3, List<Color> colors, string parameterKey, int size)
        {
            // For each image generation.
            return this.previewManager.PreviewAreaFinder(imgStack1, imgStack2, imgStack3, colors, parameterKey, size);
        }

        /// <summary>
        /// Releases the deep image engine held by the preview manager; previews after this call
        /// would use a released engine.
        /// </summary>
        public void Dispose()
        {
            // The manager lives for the whole provider and is not recreated, so Dispose does not
            // allow a fresh Initialize on a new engine.
            this.previewManager.DisposeDeepImageEngine();
        }
    }
}
