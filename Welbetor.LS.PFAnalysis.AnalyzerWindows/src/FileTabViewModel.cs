/*
 * Holds the index of the selected control panel tab and an about view model that is created when
 * the object is built. The tab index starts at 1 and notifies bindings when it changes. Initialize
 * only forwards to the about view model's Initialize. Dispose does nothing and does not dispose
 * the about view model.
 */
using Welbetor.LS.PF.ControlLibrary;
using System;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// FileTabViewModel
    /// </summary>
    public class FileTabViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// 制御パネルで選択されているタブのインデックス
        /// </summary>
        public int ControlPanelSelectedTabIndex
        {
            get
            {
                return controlPanelSelectedTabIndex;
            }
            set
            {
                controlPanelSelectedTabIndex = value;
                // Notifies bindings so the tab control follows the new index.
                RaisePropertyChanged("ControlPanelSelectedTabIndex");
            }
        }

        /// <summary>
        /// メニューバー情報確認画面
        /// </summary>
        public AboutTabViewModel AboutTabViewModel
        {
            get { return aboutTabViewModel; }
            // No notification is raised, and a replacement instance is not initialized here;
            // Initialize must be called again for it to get an activation code.
            set { aboutTabViewModel = value;}
        }

        /// <summary>
        /// Initialization processing.
        /// </summary>
        public void Initialize()
        {
            // If AboutTabViewModel has been set to null, this line throws NullReferenceException.
            AboutTabViewModel.Initialize();
        }

        #region メンバ

        /// <summary>
        /// 制御パネルで選択されているタブのインデックス
        /// </summary>
        private int controlPanelSelectedTabIndex = 1;
        
        /// <summary>
        /// メニューバー情報確認画面
        /// </summary>
        private AboutTabViewModel aboutTabViewModel = new AboutTabViewModel();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// All state comes from the field initializers, which run before this constructor body.
        /// </summary>
        public FileTabViewModel()
        {
        }

        #endregion

        #region IDispose メソッドを実装する

        /// <summary>
        /// リソースの開放を行うメソッド
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

    }
}
