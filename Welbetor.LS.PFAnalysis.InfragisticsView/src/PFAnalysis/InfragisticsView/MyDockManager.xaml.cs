/*
 * Hosts a XamDockManager whose panes show viewers handed in by the host as FrameworkElement
 * properties, and stores and restores their arrangement in .lay files. A layout file starts with a
 * structure version line, then, for versions other than "1.0" and "2.0", a user-name line, then
 * the layout text that SaveLayout produces and LoadLayout reads. Initialize loads Current.lay,
 * fills each known pane from its Name, makes closing hide it and applies the 3D viewer setting.
 * Closed panes are reported through ClosedPane. Enabling or disabling the dock unlocks or locks
 * its panes and its tracked floating tool windows.
 */
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// DockManager用UserControl用クラス
    /// </summary>
    public partial class MyDockManager : UserControl
    {
        /// <summary>
        /// レイアウトファイルバージョン（V3.04.01以降）
        /// </summary>
        public const string Lay_File_Struct_Version = "3.0";
        /// <summary>
        /// レイアウトファイルバージョン（V3.04.01）
        /// </summary>
        public const string Lay_File_Struct_Version_R3_04_01 = "3.0";
        /// <summary>
        /// レイアウトファイルバージョン（V3.03.01）
        /// </summary>
        public const string Lay_File_Struct_Version_R3_03_01 = "2.0";
        /// <summary>
        /// レイアウトファイルバージョン（V3.02.01）
        /// </summary>
        public const string Lay_File_Struct_Version_R3_02_01 = "1.0";

        /// <summary>
        /// クローズ通知
        /// </summary>
        public event Action<string> ClosedPane = (paneName) => { };

        #region private

        /// <summary>
        /// 3D Viewer表示アクティブ設定リセットフラグ
        /// </summary>
        private bool isReset3DViewerVisibility = false;
        /// <summary>
        /// PaneToolWindowリスト
        /// </summary>
        private List<PaneToolWindow> paneToolWindows = new List<PaneToolWindow>();

        #endregion
        #region プロパティ

        /// <summary>
        /// FrameworkElement生成関数
        /// </summary>
        public Func<DockManagerContent, FrameworkElement> GetFrameworkElement
        {
            get;
            set;
        }
        /// <summary>
        /// 画像Viewer　FrameworkElement
        /// </summary>
        public FrameworkElement ImageElement
        {
            get;
            set;
        }
        /// <summary>
        /// 小画像Viewer　FrameworkElement
        /// </summary>
        public FrameworkElement ThumbnailImageElement
        {
            get;
            set;
        }
        /// <summary>
        /// セル情報　FrameworkElement
        /// </summary>
        public FrameworkElement CellInformationElement
        {
            get;
            set;
        }
        /// <summary>
        /// Cellチャート FrameworkElement
        /// </summary>
        public FrameworkElement CellChartElement
        {
            get;
            set;
        }
        /// <summary>
        /// チャート FrameworkElement
        /// </summary>
        public FrameworkElement StatsChartElement
        {
            get;
            set;
        }
        /// <summary>
        /// トラッキングチャート FrameworkElement
        /// </summary>
        public FrameworkElement TrackingChartElement
        {
            get;
            set;
        }
        /// <summary>
        /// トラッキング情報チャート FrameworkElement
        /// </summary>
        public FrameworkElement TrackingStatsChartElement
        {
            get;
            set;
        }
        /// <summary>
        /// ログ　FrameworkElement
        /// </summary>
        public FrameworkElement LogElement
        {
            get;
            set;
        }
        /// <summary>
        /// プロパティ　FrameworkElement
        /// </summary>
        public FrameworkElement PropertyElement
        {
            get;
            set;
        }
        /// <summary>
        /// Navigation　FrameworkElement
        /// </summary>
        public FrameworkElement NavigationElement
        {
            get;
            set;
        }
        /// <summary>
        /// 3D Viewer　FrameworkElement
        /// </summary>
        public FrameworkElement Image3DElement
        {
            get;
            set;
        }
        /// <summary>
        /// 機能アクティブ設定
        /// </summary>
        public ActivateOptionSetting ActivateOptionSetting
        {
            // Looked up from AppProvider on every access; CheckActivateOption reads Enable3DViewer
            // from it.
            get { return AppProvider.Current.SettingProvider.ActivateOptionSetting; }
        }

        /// <summary>
        /// True when the latest LayoutRead loaded a layout file of version "1.0". LayoutRead and
        /// LayoutNameRead both clear it first, and CheckActivateOption then hides the 3D viewer
        /// pane.
        /// </summary>
        public bool IsReset3DViewerVisibility
        {
            get
            {
                return isReset3DViewerVisibility;
            }
        }
        #endregion
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MyDockManager()
        {
            InitializeComponent();

            // Subscribed right after the XAML is built, so each floating tool window opened later
            // is recorded in paneToolWindows for xamDockManager1_IsEnabledChanged.
            this.xamDockManager1.ToolWindowLoaded += XamDockManager1_ToolWindowLoaded;
            this.xamDockManager1.ToolWindowUnloaded += XamDockManager1_ToolWindowUnloaded;
        }
        /// <summary>
        /// PaneToolWindow読み込んだ時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XamDockManager1_ToolWindowLoaded(object sender, PaneToolWindowEventArgs e)
        {
            paneToolWindows.Add(e.Window);
        }
        /// <summary>
        /// PaneToolWindowアンロードした時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XamDockManager1_ToolWindowUnloaded(object sender, PaneToolWindowEventArgs e)
        {
            // Unloaded windows are removed, so the list holds only windows that are still loaded.
            paneToolWindows.Remove(e.Window);
        }

        /// <summary>
        /// Dock初期構成のBuild
        /// Initialize MyDockManager to the default
        /// </summary>
        public void Initialize()
        {
            // A null name reads Current.lay from the user layout folder. When that file is missing
            // or cannot be read, the panes already present stay as they are.
            LayoutRead(null);

            foreach (ContentPane item in this.xamDockManager1.GetPanes(PaneNavigationOrder.ActivationOrder).ToList())
            {
                // Enum.Parse is case-sensitive here and requires each pane Name to be a
                // DockManagerContent member name; any other name throws ArgumentException.
                DockManagerContent content = (DockManagerContent)Enum.Parse(typeof(DockManagerContent), item.Name.ToString());
                if (content == DockManagerContent.Image)
                {
                    item.Content = this.ImageElement;
                    // HidePane makes closing only hide the pane and keep its element, so HasViewr
                    // can show the same pane again later.
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.Image3D)
                {
                    item.Content = this.Image3DElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.ThumbnailImage)
                {
                    item.Content = this.ThumbnailImageElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.CellInformation)
                {
                    item.Content = this.CellInformationElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.Log)
                {
                    item.Content = this.LogElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.CellChart)
                {
                    item.Content = this.CellChartElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.StatsChart)
                {
                    item.Content = this.StatsChartElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.TrackingChart)
                {
                    item.Content = this.TrackingChartElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.TrackingStatsChart)
                {
                    item.Content = this.TrackingStatsChartElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.Property)
                {
                    item.Content = this.PropertyElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }
                else if (content == DockManagerContent.Navigation)
                {
                    item.Content = this.NavigationElement;
                    item.CloseAction = PaneCloseAction.HidePane;
                }

                // Every pane, whether matched above or not, reports its closing through
                // ClosedPane.
                item.Closed += Item_Closed;
            }

            // Runs after the layout is loaded, so a reset flag set by LayoutRead for an old file
            // takes effect.
            CheckActivateOption();
        }

        /// <summary>
        /// Initialize処理でのアクティブオプションチェック
        /// </summary>
        public void CheckActivateOption()
        {
            foreach (ContentPane item in this.xamDockManager1.GetPanes(PaneNavigationOrder.ActivationOrder).ToList())
            {
                // Only the Image3D pane is affected, and this method only collapses it, never
                // shows it; HasViewr makes it visible again.
                if ((DockManagerContent)Enum.Parse(typeof(DockManagerContent), item.Name.ToString()) == DockManagerContent.Image3D)
                {
                    //　3D Viewer表示アクティブ設定
                    if (isReset3DViewerVisibility || !ActivateOptionSetting.Enable3DViewer)
                    {
                        // Example: with Enable3DViewer true but a "1.0" layout just read, the
                        // reset flag alone collapses the pane.
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Close通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_Closed(object sender, PaneClosedEventArgs e)
        {
            ContentPane contentPane = sender as ContentPane;
            // A sender that is not a ContentPane gives null as the pane name.
            ClosedPane?.Invoke(contentPane?.Name.ToString());
        }

        /// <summary>
        /// viewerをアクティブにする
        /// </summary>
        /// <param name="type">アクティブにしたいviewer</param>
        /// <returns></returns>
        public bool HasViewr(string type)
        {
            // The name must match a pane Name exactly, and panes made by MakeViewer carry the
            // "Dock" suffix. SingleOrDefault throws if two panes share the name.
            ContentPane item = this.xamDockManager1.GetPanes(PaneNavigationOrder.ActivationOrder).ToList().Where(m => m.Name == type).SingleOrDefault();
            if (item != null)
            {
                // Visibility is set before Activate, so a pane hidden by closing or by
                // CheckActivateOption is shown and focused again.
                item.Visibility = Visibility.Visible;
                item.Activate();
                return true;
            }
            // False tells the caller that no pane by this name exists, so nothing was shown.
            return false;
        }

        /// <summary>
        /// DockManagerの生成
        /// </summary>
        /// <param name="type">作りたいviewer</param>
        /// <param name="element">viewerのelement</param>
        public void MakeViewer(string type, FrameworkElement element)
        {
            ContentPane item = this.xamDockManager1.AddDocument(type, element);
            // The new pane's Name becomes type plus "Dock", so "Chart" gives "ChartDock", which is
            // the name HasViewr must be given to find it.
            item.Name = type.ToString() + "Dock";
            item.Header = type.ToString();
            item.WindowPositionMenuVisibility = Visibility.Collapsed;
            item.Activate();
        }

        /// <summary>
        /// ローカルファイルからレイアウトの取得
        /// </summary>
        /// <param name="parameter">レイアウトファイル名</param>
        public void LayoutRead(string parameter)
        {
            // Any exception while reading or loading is swallowed, so a bad or locked file gives
            // no message and the method simply returns.
            try
            {
                string fileName = CreateFileName(parameter);
                // Cleared before the file check, so a missing file leaves the flag false.
                isReset3DViewerVisibility = false;

                if (File.Exists(fileName))
                {
                    MemoryStream mem = new MemoryStream();
                    using (StreamReader sr = File.OpenText(fileName))
                    {
                        string layout = "";

                        // The first line is the structure version. Files of version "1.0" and
                        // "2.0" go straight to the layout text; any other version has a user-name
                        // line, which is skipped here.
                        string ver = sr.ReadLine();
                        if(ver != Lay_File_Struct_Version_R3_02_01 && ver != Lay_File_Struct_Version_R3_03_01)
                        {
                            sr.ReadLine();
                        }
                        // Only a "1.0" file sets the flag; the first test always holds for it
                        // because the current version is "3.0".
                        if(Lay_File_Struct_Version != ver && ver == Lay_File_Struct_Version_R3_02_01)
                        {
                            isReset3DViewerVisibility = true;
                        }

                        // Everything after the header lines is the layout text written by
                        // LayoutSave.
                        layout = sr.ReadToEnd();
                        StreamWriter str = new StreamWriter(mem, Encoding.UTF8);
                        str.Write(layout);
                        // Flush pushes the buffered text into the memory stream, and rewinding to
                        // 0 lets LoadLayout read it from the start rather than from the end.
                        str.Flush();
                        mem.Position = 0;
                        this.xamDockManager1.LoadLayout(mem);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// ローカルファイルからレイアウトの取得
        /// </summary>
        /// <param name="parameter">レイアウトファイル名</param>
        public string LayoutNameRead(string parameter)
        {
            // Returns the user-name line of a layout file without loading it. For "1.0" and "2.0"
            // files, which have no such line, and for a missing file, the given name comes back.
            string layout = parameter;
            string fileName = CreateFileName(parameter);
            // Clears the reset flag, although this method never sets it.
            isReset3DViewerVisibility = false;

            if (File.Exists(fileName))
            {
                using (StreamReader sr = File.OpenText(fileName))
                {
                    string ver = sr.ReadLine();
                    if (ver != Lay_File_Struct_Version_R3_02_01 && ver != Lay_File_Struct_Version_R3_03_01)
                    {
                        // A file holding only a version line makes ReadLine return null, and that
                        // null is returned.
                        layout = sr.ReadLine();
                    }
                }

                return layout;
            }
            else
            {
                return parameter;
            }
        }

        /// <summary>
        /// ローカルレイアウトファイルの作成
        /// </summary>
        /// <param name="parameter">レイアウトファイル名</param>
        /// <param name="username">ユーザ名</param>
        public void LayoutSave(string parameter, string username)
        {
            MemoryStream mem = new MemoryStream();
            try
            {
                // レイアウト構造バージョン・ユーザ名・レイアウト情報の順で書き込む
                this.xamDockManager1.SaveLayout(mem);
                // Rewound so the reader gets the layout text SaveLayout just wrote, from its
                // start.
                mem.Position = 0;
                StreamReader reader = new StreamReader(mem);
                StringBuilder sb = new StringBuilder();
                // 後方互換性を保つため、バージョン&ユーザ名＋改行コードを挿し込む
                sb.Append(Lay_File_Struct_Version + Environment.NewLine + username + Environment.NewLine);
                sb.Append(reader.ReadToEnd());
                // File.CreateText replaces any existing file of that name. The path comes from
                // CreateFileName, so a name containing "User" lands in the user folder.
                using (StreamWriter sw = File.CreateText(CreateFileName(parameter)))
                {
                    sw.Write(sb.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any failure while saving is shown to the user in a message box and is not thrown
                // to the caller.
                MessageBox.Show("Exception during Save:" + System.Environment.NewLine + ex.Message, "SaveLayout Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                mem.Close();
            }
        }
        /// <summary>
        /// レイアウトファイル存在チェック
        /// </summary>
        /// <param name="parameter">レイアウトファイル名</param>
        public bool LayoutFileExist(string parameter)
        {
            // Checks the same path that LayoutRead and LayoutSave use for this name, with null
            // meaning Current.lay.
            return File.Exists(CreateFileName(parameter));
        }

        /// <summary>
        /// レイアウトファイルのファイル名作成
        /// </summary>
        /// <param name="parameter">レイアウトファイル名</param>
        /// 
        /// <returns>ファイルフルパス</returns>
        private static string CreateFileName(string parameter)
        {
            // レイアウトファイルの基本は「Current.lay」
            if (parameter != null)
            {
                // Contains is ordinal and case-sensitive, and it matches "User" anywhere in the
                // name. "User1" maps to UserDockManagerLayout/User1.lay, while "Default" or
                // "user1" map to the SystemDockManagerLayout folder.
                if (parameter.Contains("User"))
                {
                    return Path.Combine(FolderUtil.UserDockManagerLayout, parameter + ".lay");
                }
                else
                {
                    return Path.Combine(FolderUtil.SystemDockManagerLayout, parameter + ".lay");
                }
            }

            // Only a null name reaches here, giving the shared Current.lay in the user folder.
            return Path.Combine(FolderUtil.UserDockManagerLayout, "Current.lay");
        }

        /// <summary>
        /// 有効無効が変わった時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xamDockManager1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Every pane follows the new IsEnabled value, and docking and floating are allowed
            // only while enabled, so a disabled dock cannot be rearranged.
            foreach (ContentPane item in this.xamDockManager1.GetPanes(PaneNavigationOrder.ActivationOrder).ToList())
            {
                item.IsEnabled = (bool)e.NewValue;

                item.AllowDockingFloating = (bool)e.NewValue;
                item.AllowDocking = (bool)e.NewValue;
            }

            // Floating tool windows come from the list kept by the ToolWindowLoaded and
            // ToolWindowUnloaded handlers, and they can be resized only while the dock is enabled.
            foreach (var window in paneToolWindows)
            {
                window.ResizeMode = ((bool)e.NewValue) ? ResizeMode.CanResize : ResizeMode.NoResize;
            }
        }
    }
}
