/*
 * Abstract base for gate class view models. It holds a label, validity, color and sample images,
 * with change notification on the scalar properties, and forwards the IMLClass name and caption
 * members to the base view model. The nested MLSampleImage turns a sample bitmap into a Base64 PNG
 * string and back, so samples can be stored as text.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public abstract class MLGateCommonClassViewModel : AssembleGateInfoViewModelBase, IMLClass
    {
        public class MLSampleImage : MLCommonSampleImage
        {
            /// <summary>
            /// Encodes the bitmap as a single-frame PNG and returns the bytes as Base64;
            /// FromBinaryString reverses this.
            /// </summary>
            public string ToBinaryString()
            {
                var ms = new System.IO.MemoryStream();
                var bmpFrame = BitmapFrame.Create(BitmapSource);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(bmpFrame);
                encoder.Save(ms);

                var binary = ms.ToArray();
                ms.Dispose();

                return Convert.ToBase64String(binary);
            }
            /// <summary>
            /// Invalid Base64 makes Convert throw a FormatException. Only the first frame is
            /// returned.
            /// </summary>
            public static BitmapSource FromBinaryString(string s)
            {
                var binary = Convert.FromBase64String(s);
                var ms = new System.IO.MemoryStream(binary);
                // OnLoad decodes the pixels immediately, so the frame stays usable after the
                // stream is disposed below.
                var decoder = new PngBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                var frame = decoder.Frames[0];

                ms.Dispose();
                return frame;
            }
        }

        int label;
        public int Label { get { return label; } set { label = value; RaisePropertyChanged("Label"); } }

        /// <summary>
        /// Classes start out valid.
        /// </summary>
        private bool isValid = true;
        public bool IsValid { get { return isValid; } set { isValid = value; RaisePropertyChanged("IsValid"); } }

        Color color;
        public Color Color { get { return color; } set { color = value; RaisePropertyChanged("Color"); } }

        private ObservableCollection<MLCommonSampleImage> sampleViews = new ObservableCollection<MLCommonSampleImage>();
        public ObservableCollection<MLCommonSampleImage> SampleViews { get { return sampleViews; } set { sampleViews = value; } }

        /// <summary>
        /// Stored separately from SampleViews; adding samples does not change it, so callers set it
        /// themselves.
        /// </summary>
        int sampleCount;
        public int SampleCount { get { return sampleCount; } set { sampleCount = value; RaisePropertyChanged("SampleCount"); } }
        /// <summary>
        /// Wraps the bitmap in a square MLSampleImage of side imageWidth, which gives the sample
        /// the Base64 conversion, and appends it to SampleViews.
        /// </summary>
        public void CreateViewAndRegistrateSample(long objectID, BitmapSource bitmap, int imageWidth)
        {
            var viewSample = new MLGateCommonClassViewModel.MLSampleImage()
            {
                Width = imageWidth,
                Height = imageWidth,
                BitmapSource = bitmap,
                IsSelected = false,
                ObjectID = objectID
            };
            SampleViews.Add(viewSample);
        }

        protected MLGateCommonClassViewModel() : base()
        {
        }

        #region Implement interface IMLClass
        /// <summary>
        /// The explicit implementations forward to base members, so callers using IMLClass and
        /// callers using the base class see the same values.
        /// </summary>
        string IMLClass.Name { get { return base.Name; } set { base.Name = value; } }

        string IMLClass.Caption { get { return base.Caption; } set { base.Caption = value; } }

        Action IMLClass.UpdateCaptionAction { get { return base.UpdateCaptionAction; } set { base.UpdateCaptionAction = value; } }
        bool IMLClass.IsCaptionError { get { return base.IsCaptionError; } set { base.IsCaptionError = value; } }
        #endregion
    }
}
