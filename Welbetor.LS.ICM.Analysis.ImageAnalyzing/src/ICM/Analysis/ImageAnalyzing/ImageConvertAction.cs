/*
 * Holds source image settings and converts an image entry in a shared object dictionary into
 * IImageData. SourceImageInfo carries an offset, its reference string, a scale size, and the
 * IAnalysisImageConvertor that does the work. ImageConvertAction.Execution passes the entry at
 * InputImageKey, with ImageAnalyzer and SourceImageInfo, to that convertor. It then releases any
 * IImageData already stored at OutputImageKey through the analyzer's image processor and stores
 * the result there.
 */
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public class SourceImageInfo
    {
        private double baseIntensityImageOffset;
        public double BaseIntensityImageOffset
        {
            get
            {
                return this.baseIntensityImageOffset;
            }
            set
            {
                this.baseIntensityImageOffset = value;
            }
        }

        private string baseIntensityImageOffsetRefAddr;
        public string BaseIntensityImageOffsetRefAddr
        {
            get
            {
                return this.baseIntensityImageOffsetRefAddr;
            }
            set
            {
                this.baseIntensityImageOffsetRefAddr = value;
            }
        }
        /// <summary>
        /// Starts at 1, while the offset starts at 0.
        /// </summary>
        private double baseIntensityImageScaleSize = 1;
        public double BaseIntensityImageScaleSize
        {
            get
            {
                return this.baseIntensityImageScaleSize;
            }
            set
            {
                this.baseIntensityImageScaleSize = value;
            }
        }

        /// <summary>
        /// Execution and ToString call through this without a null check, so it must be set before
        /// either runs.
        /// </summary>
        private IAnalysisImageConvertor analysisImageConvertor;
        public IAnalysisImageConvertor AnalysisImageConvertor
        {
            get
            {
                return this.analysisImageConvertor;
            }
            set
            {
                this.analysisImageConvertor = value;
            }
        }
    }
    internal class ImageConvertAction : IUpdateObjectDicAction
    {
        private SourceImageInfo sourceImageInfo;
        public SourceImageInfo SourceImageInfo
        {
            get
            {
                return this.sourceImageInfo;
            }
            set
            {
                this.sourceImageInfo = value;
            }
        }

        private ImageAnalyzingMethods imageAnalyzer;
        public ImageAnalyzingMethods ImageAnalyzer
        {
            get
            {
                return this.imageAnalyzer;
            }
            set
            {
                this.imageAnalyzer = value;
            }
        }

        private string inputImageKey;
        public string InputImageKey
        {
            get
            {
                return this.inputImageKey;
            }
            set
            {
                this.inputImageKey = value;
            }
        }

        private string outputImageKey;
        public string OutputImageKey
        {
            get
            {
                return this.outputImageKey;
            }
            set
            {
                this.outputImageKey = value;
            }
        }

        /// <summary>
        /// All four settings are checked before the dictionary is read; an InputImageKey missing
        /// from the dictionary throws KeyNotFoundException.
        /// </summary>
        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            if (this.sourceImageInfo == null)
            {
                throw new Exception("Set SourceImageInfo Property");
            }
            if (this.imageAnalyzer == null)
            {
                throw new Exception("Set ImageAnalyzer Property");
            }
            if (this.inputImageKey == null)
            {
                throw new Exception("Set InputImageKey Property");
            }
            if (this.outputImageKey == null)
            {
                throw new Exception("Set OutputImageKey Property");
            }
            // Conversion happens before the old output is released, so a throwing convertor leaves
            // the existing output entry in place.
            object convertedObject = this.sourceImageInfo.AnalysisImageConvertor.ConvertImage(this.ImageAnalyzer, objectDic[this.inputImageKey], this.sourceImageInfo);
            // Only an IImageData output is released; any other object under that key is simply
            // overwritten. If the input and output keys are equal, this releases the source image
            // after it has been converted.
            if (objectDic.ContainsKey(this.outputImageKey) && objectDic[this.outputImageKey] is IImageData)
            {
                this.imageAnalyzer.ImageProcessor.ReleaseIImageData((IImageData)objectDic[this.outputImageKey]);
            }
            // The indexer adds or replaces, unlike Add, so repeated runs with the same output key
            // do not throw.
            objectDic[this.outputImageKey] = convertedObject;
        }
        public override string ToString()
        {
            // Labels the step by the convertor's runtime type name.
            return "Convert:" + sourceImageInfo.AnalysisImageConvertor.GetType().Name;
        }
    }
}
