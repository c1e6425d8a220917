/*
 * Holds the analysis field type shown in a WPF view, along with the border brush and font size
 * used to draw it. Every setter raises change notification so bindings refresh. The field type is
 * nullable and is set through either Initialize overload, one taking it from a ChannelSetting and
 * one taking it directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Analyzer;
using Welbetor.LS.PFAnalysis.Model.Util;
using Welbetor.LS.PFAnalysis.FullAuto.Model;
using Welbetor.LS.PFAnalysis.FullAuto.View;
using Welbetor.LS.PFAnalysis.FullAuto.ViewModel;
using Welbetor.LS.PFAnalysis.Model.Provider;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.MultiLink;
using Welbetor.LS.PF.Control;
using System.Windows.Threading;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisFieldTypeViewModel : ViewModelBase
    {
        FTargetEnum? analysisFieldType = null;
        public FTargetEnum? AnalysisFieldType
        {
            get { return analysisFieldType; }
            set
            {
                // AnalysisFieldTypeStr has no setter of its own, so its change is raised here
                // whenever the underlying value changes.
                analysisFieldType = value;
                RaisePropertyChanged("AnalysisFieldType");
                RaisePropertyChanged("AnalysisFieldTypeStr");
            }
        }
        public string AnalysisFieldTypeStr
        {
            // Returns null while no field type is set, otherwise the enum member's name.
            get { return analysisFieldType?.ToString(); }
        }

        Brush borderBrush = Brushes.LightGray;
        public Brush BorderBrush
        {
            get { return borderBrush; }
            set
            {
                borderBrush = value;
                RaisePropertyChanged("BorderBrush");
            }
        }

        int fontSize = 12;
        public int FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                RaisePropertyChanged("FontSize");
            }
        }



        public void Initialize(ChannelSetting setting)
        {
            // A null setting clears the field type to null instead of throwing.
            AnalysisFieldType = setting?.FTarget;
        }

        public void Initialize(FTargetEnum target)
        {
            AnalysisFieldType = target;
        }
    }
}
