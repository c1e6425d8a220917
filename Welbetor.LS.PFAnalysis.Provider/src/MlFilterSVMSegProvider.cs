using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// This clas operates the preview function for image segmentation builder.
    /// </summary>
    public class MLFilterSVMSegProvider
    {
        /// <summary>
        /// MLFilter SVM Seg Build preview manager.
        /// </summary>
        private MLFilterSVMSegBuildPreviewManager mlFilterSVMSegBuildPreviewManager = new MLFilterSVMSegBuildPreviewManager();

        /// <summary>
        /// Initialize the process.
        /// </summary>
        /// <param name="paramter">The parameters.</param>
        public void Initialize(MLParameter paramter)
        {
            // Must run before CalcFeatureVector or MLFilterPreview, which both rely on the
            // manager's state set here.
            this.mlFilterSVMSegBuildPreviewManager.Initialize(paramter);
        }

        /// <summary>
        /// Calculate the feature vector from image.
        /// </summary>
        /// <param name="img">The image.</param>
        /// <param name="label">The label.</param>
        /// <param name="sampleIndex">The sample index.</param>
        /// <returns>The feature vector list.</returns>
        public List<FeatureVector> CalcFeatureVector(YImage img, int label, int sampleIndex)
        {
            // One FeatureVector is built per entry the manager returns, each tagged with the same
            // label and sample index. For example, three entries with label 2 and sample 5 give
            // three vectors all carrying 2 and 5.
            List<FeatureVector> fvList = new List<FeatureVector>();
            var tmpList = this.mlFilterSVMSegBuildPreviewManager.GetFeatureVectors(img);
            // A null result from the manager is passed on as null instead of an empty list, so
            // callers must tell "no result" apart from "no vectors".
            if (tmpList != null)
            {
                foreach (var item in tmpList)
                {
                    FeatureVector fv = new FeatureVector()
                    {
                        Label = label,
                        SampleIndex = sampleIndex,
                        DataList = item
                    };

                    fvList.Add(fv);
                }

                // An empty manager result gives an empty list here, not null.
                return fvList;
            }

            return null;
        }

        /// <summary>
        /// Preview the area finding.
        /// </summary>
        /// <param name="imgs">The images.</param>
        /// <param name="paramter">The parameters.</param>
        /// <param name="colors">The color list.</param>
        /// <returns>The color mapped sample.</returns>
        public List<BitmapSource> MLFilterPreview(List<IImage> imgs, MLParameter paramter, List<Color> colors)
        {
            // The argument order differs from this method's own signature: the manager takes
            // parameters first, then images.
            return this.mlFilterSVMSegBuildPreviewManager.PreviewAreaFinder(paramter, imgs, colors);
        }
    }
}
