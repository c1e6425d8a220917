/*
 * Wraps an SVM-based area finder by copying MLParameter values into an AreaFinderParam. That
 * AreaFinderParam initializes either a protocol builder for feature extraction or a preview object
 * that renders segmentation images. Initialize must run before GetFeatureVectors, while
 * PreviewAreaFinder re-initializes its preview from the parameters given on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using RecognitionArea = Welbetor.LS.PFAnalysis.ImageProcessing.RecognitionArea;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// ML SVM構築
    /// </summary>
    public class MLFilterSVMSegBuildPreviewManager
    {
        AreaFinderProtocolBuilder protocolBuilder = new AreaFinderProtocolBuilder();

        AreaFinderPreview areaFinderPreview = new AreaFinderPreview();

        private static AreaFinderParam ConvertParamter(MLParameter mlParamter)
        {
            var areaFinderParam = new AreaFinderParam();
            areaFinderParam.averageSizeOut = mlParamter.AverageSizeOut;
            areaFinderParam.averageSizeIn = mlParamter.AverageSizeIn;
            areaFinderParam.calculateSize = mlParamter.CalculateSize;
            areaFinderParam.binning = mlParamter.Binning;
            areaFinderParam.isIntensity = mlParamter.IsIntensity;
            // Region settings are converted between the two enums by name, so Enum.Parse throws if
            // a name has no match in RecognitionArea.
            areaFinderParam.intensityArea = (RecognitionArea)Enum.Parse(typeof(RecognitionArea), mlParamter.IntensityArea.ToString());

            areaFinderParam.isMorophology = mlParamter.IsMorophology;
            areaFinderParam.morophologyArea = (RecognitionArea)Enum.Parse(typeof(RecognitionArea), mlParamter.MorophologyArea.ToString());

            areaFinderParam.featureVectors = new List<Tuple<int, float[]>>();
            // Each feature vector keeps its label and a copied float array of its data values.
            foreach (var featureVector in mlParamter.FeatureVectorList)
            {
                int label = featureVector.Label;
                float[] features = featureVector.DataList.ToArray();
                areaFinderParam.featureVectors.Add(new Tuple<int, float[]>(label, features));
            }

            areaFinderParam.gamma = mlParamter.Gamma;
            return areaFinderParam;
        }

        public void Initialize(MLParameter mlParamter)
        {
            var areaFinderParam = ConvertParamter(mlParamter);
            protocolBuilder.Initialize(areaFinderParam, mlParamter.DisplayWidth, mlParamter.SaveWidth);
        }

        public List<List<float>> GetFeatureVectors(YImage img)
        {
            // Any failure in feature calculation yields null instead of an exception, so callers
            // must check for null.
            try
            {
                return protocolBuilder.CalcFeature(img);
            }
            catch
            {
                return null;
            }
        }

        public List<System.Windows.Media.Imaging.BitmapSource> PreviewAreaFinder(MLParameter mlParamter, List<IImage> imgs, List<Color> colors)
        {
            // The preview is rebuilt from mlParamter on each call and does not use the state set
            // by Initialize.
            var areaFinderParam = ConvertParamter(mlParamter);
            this.areaFinderPreview.Initialize(areaFinderParam);
            return areaFinderPreview.PreviewAreaFinder(imgs, colors);
        }
    }
}
