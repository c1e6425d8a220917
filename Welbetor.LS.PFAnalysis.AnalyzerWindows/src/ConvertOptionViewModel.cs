/*
 * Exposes a ConvertParameter to the view and lets the view read or change its default imaging time
 * mode through SelectedTimeMode. SelectedTimeMode keeps no value of its own and reads and writes
 * the parameter's CQ1ConvertParameter directly. Replacing the parameter therefore also raises a
 * change for SelectedTimeMode.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.CQ1;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ConvertOptionViewModel : ViewModelBase
    {
        ConvertParameter convertParameter = null;
        public ConvertParameter ConvertParameter
        {
            get
            {
                return convertParameter;
            }
            set
            {
                convertParameter = value;
                RaisePropertyChanged("ConvertParameter");

                // 撮影時刻参照モードを指すプロパティを変更して通知を発する
                RaisePropertyChanged("SelectedTimeMode");
            }
        }

        /// <summary>
        /// 撮影時刻の参照モードを返す/設定する
        /// </summary>
        public CQ1MetaDataConvertParameter.ImagingTimeMode SelectedTimeMode
        {
            get
            {
                // With no parameter set yet, the view sees LastModifiedDate as the mode.
                if (convertParameter == null)
                {
                    return CQ1MetaDataConvertParameter.ImagingTimeMode.LastModifiedDate;
                }
                else
                {
                    return convertParameter.CQ1ConvertParameter.DefaultImagingTimeMode;
                }
            }
            set
            {
                // While no parameter is set, a new mode is dropped and no change is raised, so the
                // next read falls back to LastModifiedDate.
                if (convertParameter != null)
                {
                    convertParameter.CQ1ConvertParameter.DefaultImagingTimeMode = value;

                    RaisePropertyChanged("SelectedTimeMode");
                }
            }
        }
    }
}
