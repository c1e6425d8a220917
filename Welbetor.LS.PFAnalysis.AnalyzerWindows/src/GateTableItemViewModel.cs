using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ゲート表の項目のビューモデル
    /// </summary>
    public class GateTableItemViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// 番号
        /// </summary>
        int number;

        /// <summary>
        /// 番号
        /// </summary>
        public int Number
        {
            get { return number; }
            set
            {
                number = value;
                RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// ゲートノード
        /// </summary>
        IGateNodeViewModel gateNodeViewModel;

        /// <summary>
        /// ゲートノード
        /// </summary>
        public IGateNodeViewModel GateNodeViewModel
        {
            get { return gateNodeViewModel; }
            set
            {
                gateNodeViewModel = value;
                RaisePropertyChanged("GateNodeViewModel");
            }
        }

        /// <summary>
        /// 選択状態
        /// </summary>
        bool isSelected;

        /// <summary>
        /// 選択状態
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 子ゲートのゲート情報一覧を取得
        /// </summary>
        /// <returns>ゲート情報一覧</returns>
        public List<GateInfo> GateGateInfos()
        {
            var gateInfos = new List<GateInfo>();
            // Every child is cast to the concrete GateNodeViewModel, so a child of any other type
            // throws InvalidCastException. GateNodeViewModel must be set.
            foreach (GateNodeViewModel child in this.GateNodeViewModel.Children)
            {
                var gateInfo = new GateInfo();
                gateInfo.Caption = child.Caption;
                gateInfo.Name = child.Name;
                gateInfos.Add(gateInfo);
            }
            return gateInfos;
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public void Dispose()
        {
        }
    }
}
