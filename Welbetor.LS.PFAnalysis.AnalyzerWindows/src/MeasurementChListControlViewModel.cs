/*
 * Formats one channel's measurement settings for the measurement screen. Initialize stores the
 * channel, whose setter signals the three derived strings, and copies the channel's lens, light
 * sources and emission filter. It then builds the saved-image summary: "Slice" first when original
 * data is kept, followed by the name of each projection type, separated by commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 測定画面で使用するとかする計測条件を表示するコントロール
    /// </summary>
    public class MeasurementChListControlViewModel : ViewModelBase
    {
        private Channel ch;
        private ObjectiveLens objectiveLens;
        private List<Tuple<LightSource, LightSourceParameter>> lightSourceList = new List<Tuple<LightSource, LightSourceParameter>>();
        private EmissionFilter emissionFilter;
        private string saveImage;

        public Channel Ch
        {
            get { return ch; }
            set
            {
                ch = value;
                RaisePropertyChanged("Ch");
                // These strings are computed from ch on each read, so they are refreshed whenever
                // the channel changes.
                RaisePropertyChanged("ExposureTimeStr");
                RaisePropertyChanged("ZStepStr");
                RaisePropertyChanged("ZRangeStr");
            }
        }
        /// <summary>
        /// A missing exposure time is shown as "---".
        /// </summary>
        public string ExposureTimeStr { get { return ch.ExposureTime == null ? "---" : ch.ExposureTime.Value.ToString(); } }
        /// <summary>
        /// A non-positive Z step shows "---"; otherwise it uses one decimal place, so 2 shows as
        /// "2.0".
        /// </summary>
        public string ZStepStr { get { return ch.ZStep > 0 ? ch.ZStep.ToString("0.0") : "---"; } }
        public string ZRangeStr { get { return ch.ZRange == null ? "---" : ch.ZRange.Value.ToString("0.0"); } }

        public ObjectiveLens ObjectiveLens
        {
            get { return objectiveLens; }
            set { objectiveLens = value; RaisePropertyChanged("ObjectiveLens"); }
        }

        public List<Tuple<LightSource, LightSourceParameter>> LightSourceList
        {
            get { return lightSourceList; }
            set { lightSourceList = value; RaisePropertyChanged("LightSourceList"); }
        }

        public EmissionFilter EmissionFilter
        {
            get { return emissionFilter; }
            set { emissionFilter = value; RaisePropertyChanged("EmissionFilter"); }
        }

        public string SaveImage
        {
            get { return saveImage; }
            set { saveImage = value; RaisePropertyChanged("SaveImage"); }
        }

        public void Initialize(Channel ch)
        {
            this.Ch = ch;
            this.ObjectiveLens = ch.ObjectiveLens;
            this.LightSourceList = ch.LightSourceList;
            this.EmissionFilter = ch.EmissionFilter;

            StringBuilder msg = new StringBuilder();
            //## 保存画像
            if (ch.HasOriginalData)
            {
                msg.Append("Slice, ");
            }
            foreach (Projection p in ch.ProjectionList)
            {
                msg.Append(p.ProjectionType.ToString() + ", ");
            }
            // The trailing ", " is cut off, so "Slice, " becomes "Slice"; when nothing was
            // appended, the length is below 2 and the result is an empty string.
            this.SaveImage = msg.Length >= 2 ? msg.ToString(0, msg.Length - 2) : "";
        }
    }
}
