using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Base of the image viewers' view models (AdvancedViewerViewModel, ImageViewBaseViewModel,
    /// ImageViewMLCommonViewModel, ImageViewRegionFilterViewModel, TexturePreviewWindowViewModel):
    /// the size of the shown image and its zoom, stepped by the views' mouse wheel through a scale key.
    /// The zoom steps are those of PFControlLibrary's ImageViewControl.
    /// </summary>
    public class ViewerBaseViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase
    {
        /// <summary>
        /// Zoom steps indexed by the scale key; key 0 is actual size.
        /// </summary>
        private static readonly Dictionary<int, double> scaleDic = new Dictionary<int, double>
        {
            { -13, 0.010d }, { -12, 0.014d }, { -11, 0.021d }, { -10, 0.031d }, { -09, 0.042d },
            { -08, 0.062d }, { -07, 0.083d }, { -06, 0.125d }, { -05, 0.167d }, { -04, 0.250d },
            { -03, 0.330d }, { -02, 0.500d }, { -01, 0.750d }, { 00, 1.000d }, { 01, 1.250d },
            { 02, 1.500d }, { 03, 2.000d }, { 04, 3.000d }, { 05, 4.000d }, { 06, 6.000d },
            { 07, 8.000d }, { 08, 12.000d }, { 09, 16.000d }, { 10, 24.000d }, { 11, 32.000d },
        };

        private int scaleKey = -2;
        private int scaleMinKey = -6;
        private int imageWidth;
        private int imageHeight;

        /// <summary>
        /// Raised when the scale key changes (unless suspended): the view model, the new scale, the image width and height.
        /// </summary>
        public event Action<ViewerBaseViewModel, double, int, int> ImageScale_Changed = (vm, scale, width, height) => { };

        /// <summary>
        /// The window items of the running program (the measurement shown, the protocol edited).
        /// </summary>
        public Welbetor.LS.PFAnalysis.Provider.WindowItemProvider WindowItemProvider { get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.WindowItem; } }

        /// <summary>Width of the shown image in pixels.</summary>
        public int ImageWidth
        {
            get { return this.imageWidth; }
            set
            {
                this.imageWidth = value;
                RaisePropertyChanged("ImageWidth");
            }
        }

        /// <summary>Height of the shown image in pixels.</summary>
        public int ImageHeight
        {
            get { return this.imageHeight; }
            set
            {
                this.imageHeight = value;
                RaisePropertyChanged("ImageHeight");
            }
        }

        /// <summary>Current scale key (see the zoom steps); a new key is kept in range as by SetScaleKey.</summary>
        public int ScaleKey
        {
            get { return this.scaleKey; }
            set { SetScaleKey(value - this.scaleKey); }
        }

        /// <summary>Current zoom of the image.</summary>
        public double ImageScale
        {
            get { return GetScaleValue(); }
        }

        /// <summary>
        /// Moves the scale key by delta steps, kept between the smallest key the image size allows and the largest step.
        /// Unless suspendChangeEvent is set, a change raises ImageScale_Changed (the viewers that follow another one pass true).
        /// </summary>
        public void SetScaleKey(int delta, bool suspendChangeEvent = false)
        {
            int oldValue = this.scaleKey;
            this.scaleKey += delta;
            if (this.scaleKey < this.scaleMinKey)
            {
                this.scaleKey = this.scaleMinKey;
            }
            int maxKey = scaleDic.Keys.Last();
            if (this.scaleKey > maxKey)
            {
                this.scaleKey = maxKey;
            }
            if (oldValue != this.scaleKey)
            {
                RaisePropertyChanged("ImageScale");
                if (!suspendChangeEvent)
                {
                    ImageScale_Changed(this, GetScaleValue(), this.ImageWidth, this.ImageHeight);
                }
            }
        }

        /// <summary>
        /// Zoom of the current scale key.
        /// </summary>
        public double GetScaleValue()
        {
            return scaleDic[this.scaleKey];
        }

        /// <summary>
        /// Sets the smallest zoom from the image size: images whose longer side exceeds 5000 pixels may zoom out to
        /// 0.010, others to 0.125; the current key is brought into the range.
        /// </summary>
        public void UpdateScaleRange()
        {
            this.scaleMinKey = Math.Max(this.ImageWidth, this.ImageHeight) > 5000 ? -13 : -6;
            SetScaleKey(0, true);
        }
    }
}
