/*
 * Holds a selected folder path and a replaceable ResearchFolder action for binding, raising
 * PropertyChanged when either is set. ResearchFolder starts as a no-op, so invoking it before
 * assignment does nothing.
 */
using System;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ReportFolderControlViewModel: ViewModelBase
    {
        #region Property

        private string selectedFolder; public string SelectedFolder { get { return selectedFolder; } set { selectedFolder = value; RaisePropertyChanged("SelectedFolder"); } }

        private Action researchFolder = () => { }; public Action ResearchFolder { get { return researchFolder; } set { researchFolder = value; RaisePropertyChanged("ResearchFolder"); } }



        #endregion
    }
}
