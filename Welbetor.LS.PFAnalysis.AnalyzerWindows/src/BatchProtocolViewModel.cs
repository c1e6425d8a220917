/*
 * Holds an analysis protocol's path and its row number as a bindable value, raising change
 * notification through the ViewModelBase helper.
 */
using System;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Region;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 解析プロトコル情報を保持するViewModelクラス
    /// </summary>
    public class BatchProtocolViewModel : ViewModelBase
    {
        /// <summary>
        /// 解析系列若いの行數取得，設定
        /// </summary>
        public int Index
        {
            get { return this.index; }
            // Unlike ProtocolPath, setting Index raises no PropertyChanged, so a bound view does
            // not see later changes.
            set { this.index = value; }
        }

        /// <summary>
        /// プロトコルのパスを取得／設定する
        /// </summary>
        public string ProtocolPath
        {
            get { return this.protocolPath; }
            set
            {
                this.protocolPath = value;
                this.RaisePropertyChanged("ProtocolPath");
            }
        }

        #region--variable--
        private int index;
        private string protocolPath;
        #endregion
    }
}
