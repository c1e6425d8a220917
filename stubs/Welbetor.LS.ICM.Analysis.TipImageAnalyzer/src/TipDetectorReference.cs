// Stand-in for the tip-rack image analyser library (Welbetor.LS.ICM.Analysis.TipImageAnalyzer):
// the members that the engineering tool's tip-rack panel calls. No image analysis is available: the
// analyser checks what it can honestly check, the size of the camera image (1280 x 960, else
// ImageSizeError), detects nothing (Unknown) and returns empty tip-rack and buffer maps. The
// detection settings themselves are the real DetectionParameters of ModelData.
using System;
using System.Collections.Generic;
using System.Drawing;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Utility.WpfControlLibrary.ViewModels;

namespace Welbetor.LS.ICM.Analysis.TipImageAnalyzer
{
    public class TipDetectorReference
    {
        /// <summary>Size of the tip-rack camera image that the analyser takes.</summary>
        private static readonly Size ValidImageSize = new Size(1280, 960);

        /// <summary>Nothing is detected here, so the detection settings are not kept.</summary>
        public void SetParameter(DetectionParameters param)
        {
        }

        public TipDetectionResult AnalyzeTipImage(IntPtr hIcon, ShowedKind showedKind, int tipOffset, int blackOffset)
        {
            return IsValidSize(hIcon) ? TipDetectionResult.Unknown : TipDetectionResult.ImageSizeError;
        }

        public BufferDetectionResult AnalyzeBufferImage(IntPtr hIcon, int bufferOffset, int leftRightInitialAngle)
        {
            return IsValidSize(hIcon) ? BufferDetectionResult.Unknown : BufferDetectionResult.ImageSizeError;
        }

        public List<SS2kTipInfo> GetTipRackMap()
        {
            return new List<SS2kTipInfo>();
        }

        public List<SS2kBufferInfo> GetBufferMap()
        {
            return new List<SS2kBufferInfo>();
        }

        private static bool IsValidSize(IntPtr hIcon)
        {
            using (var image = Bitmap.FromHicon(hIcon))
            {
                return image.Size == ValidImageSize;
            }
        }
    }
}
