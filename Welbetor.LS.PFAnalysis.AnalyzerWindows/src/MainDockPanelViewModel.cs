/*
 * Holds delegates that the view assigns, so this view model can ask a docking panel to add and
 * activate elements, save and read its layout, check for a layout file and read a layout name. It
 * keeps no state beyond these delegates. Dispose calls LayoutSave with a null first argument and
 * an empty second one.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Each member is a settable delegate and stays null until the view assigns it. Invoking one
    /// that was never assigned throws NullReferenceException.
    /// </summary>
    public class MainDockPanelViewModel:IDisposable
    {
        /// <summary>
        /// MainDockPanel_ViewにFrameworkElementを追加
        /// </summary>
        public Action<FrameworkElement> AddFrameworkElement_Execute { get; set; }

        /// <summary>
        /// MainDockPanel_ViewにFrameworkElementのアクティブ化のリクエスト
        /// </summary>

        public Action<string> ActiveFrameworkElement_Execute { get; set; }

        /// <summary>
        /// MainDockPanelViewよりも非アクティブ状態にあるWindowのエリアコードを取得
        /// </summary>
        public Action<List<string>> GetNonActiveElement_Execute { get; set; }

        /// <summary>
        /// MainDockPanelViewのレイアウト保存実行
        /// </summary>
        public Action<string, string> LayoutSave { get; set; }

        /// <summary>
        /// MainDockPanelViewのレイアウト読込み実行
        /// </summary>
        public Action<string> LayoutRead { get; set; }
        /// <summary>
        /// MainDockPanelViewのレイアウトファイルの有無を確認
        /// </summary>
        public Func<string, bool> LayoutFileExit { get; set; }
        /// <summary>
        /// MainDockPanelのレイアウトファイルの名前を取得
        /// </summary>
        public Func<string, string> LayoutNameRead { get; set; }
        #region IDisposable メンバー

        public void Dispose()
        {
            // LayoutSave must be assigned before Dispose is called.
            LayoutSave(null,"");
        }

        #endregion
    }
}
