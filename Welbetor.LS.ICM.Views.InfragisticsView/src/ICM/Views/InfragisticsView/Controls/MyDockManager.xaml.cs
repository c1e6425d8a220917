/*
 * Hosts an Infragistics XamDockManager whose panes are found by headers that match
 * DockManagerContent names. Initialize first restores the saved layout, then fills each visible
 * pane with the element built by the GetFrameworkElement callback, so that callback must be set
 * before Initialize runs. ChangeVisibility creates document panes for requested contents that have
 * none and shows only the requested panes. LayoutSave writes the layout to a file in the user
 * setting folder, and LayoutRead loads it back.
 */
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Controls
{
    /// <summary>
    /// Interaction logic for MyDockManager.xaml
    /// </summary>
    public partial class MyDockManager : UserControl
    {
        public MyDockManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Factory set by the owner that builds the view for a content. Initialize and
        /// ChangeVisibility both call it, so it must be assigned before either one runs.
        /// </summary>
        public Func<DockManagerContent, FrameworkElement> GetFrameworkElement { get; set; }

        public void Initialize()
        {
            //レイアウトを読み込み
            LayoutRead();

            // ToList takes a snapshot of the panes before the loop changes their content and
            // visibility.
            foreach (var pane in xamDockManager1.GetPanes(PaneNavigationOrder.VisibleOrder).ToList())
            {
                // Closing a pane only hides it, so later lookups by header still find it and can
                // show it again.
                pane.CloseAction = PaneCloseAction.HidePane;
                // Each header must be the exact name of a DockManagerContent member, or Enum.Parse
                // throws.
                DockManagerContent content = (DockManagerContent)Enum.Parse(typeof(DockManagerContent), pane.Header.ToString());
                pane.Content = GetFrameworkElement(content);
                // FeatureTable starts hidden even when the restored layout showed it.
                if (content == DockManagerContent.FeatureTable) pane.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ウインドウを表示する
        /// </summary>
        /// <param name="parameters">表示するウインドウ</param>
        public void ChangeVisibility(List<DockManagerContent> parameters)
        {
            // The panes are captured before any new documents are created, so panes added in the
            // first loop are not touched by the second loop.
            List<ContentPane> panes = xamDockManager1.GetPanes(PaneNavigationOrder.ActivationOrder).ToList();
            var panelist = panes.Select(item => (DockManagerContent)Enum.Parse(typeof(DockManagerContent), item.Header.ToString())).ToList();

            foreach (var item in parameters)
            {
                string header = item.ToString();
                // Passing false only checks whether a pane with this header exists. It does not
                // show or activate the pane.
                if (!HasViewr(header, false))
                {
                    var element = this.GetFrameworkElement(item);
                    MakeViewer(header, element);
                }
            }

            foreach (var pane in panes)
            {
                DockManagerContent content = (DockManagerContent)Enum.Parse(typeof(DockManagerContent), pane.Header.ToString());
                // For example, with parameters {A}, a pane headed A becomes visible and a pane
                // headed B is collapsed.
                if (parameters.Contains(content))
                {
                    pane.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    pane.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 該当のContentsが表示されているかどうか
        /// </summary>
        /// <param name="type">Contents</param>
        /// <returns>該当Contentsが表示中なら true、それ以外は false</returns>
        public bool IsVisibleViewer(string type)
        {
            // SingleOrDefault gives null when no header matches and throws when two panes share
            // the header.
            var item = xamDockManager1.GetPanes(Infragistics.Windows.DockManager.PaneNavigationOrder.ActivationOrder).ToList()
                       .Where(i => (string)i.Header == type).SingleOrDefault();
            return item != null && item.Visibility == System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Reports whether a pane with the header exists. By default it also makes that pane
        /// visible and activates it.
        /// </summary>
        public bool HasViewr(string type, bool isActivate = true)
        {
            var item = xamDockManager1.GetPanes(Infragistics.Windows.DockManager.PaneNavigationOrder.ActivationOrder).ToList()
                        .Where(i => (string)i.Header == type).SingleOrDefault();
            if (item != null)
            {
                if (isActivate)
                {
                    item.Visibility = System.Windows.Visibility.Visible;
                    item.Activate();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public void MakeViewer(string type, FrameworkElement element)
        {
            var result = this.xamDockManager1.AddDocument(type, element);
            // The header is set to the type text because the header lookups and Enum.Parse depend
            // on it.
            result.Name = type.ToString() + "Dock";
            result.Header = type.ToString();
            result.WindowPositionMenuVisibility = Visibility.Collapsed;
            result.Activate();
        }

        public void MakeViewerBottom(string type, FrameworkElement element)
        {
            this.xamDockManager1.AddDocument(type, element);
        }

        private void xamDockManager1_PaneDragOver_1(object sender, PaneDragOverEventArgs e)
        {
        }

        /// <summary>
        /// レイアウトを読み込む
        /// </summary>
        public void LayoutRead()
        {
            // Any exception is swallowed, so Initialize continues with whatever layout is in
            // place.
            try
            {
                string dataDir = FolderUtil.GetUserSettingFolder();
                string filetxt = Path.Combine(dataDir, "DockManagerLayout.lay");
                if (File.Exists(filetxt))
                {
                    // The file text is written as UTF-8 into a memory stream, which is rewound to
                    // 0 so LoadLayout reads from the start.
                    MemoryStream stream = new MemoryStream();
                    using (StreamReader sr = File.OpenText(filetxt))
                    {
                        string s = "";
                        s = sr.ReadToEnd();
                        StreamWriter writer = new StreamWriter((Stream)stream, System.Text.Encoding.UTF8);
                        writer.Write(s);
                        writer.Flush();
                        stream.Position = 0;
                        this.xamDockManager1.LoadLayout(stream);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// レイアウトを保存する
        /// </summary>
        public void LayoutSave()
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                // The layout is first saved to memory, rewound, and then written as text over any
                // existing DockManagerLayout.lay.
                this.xamDockManager1.SaveLayout(stream);
                stream.Position = 0;
                string s = new StreamReader(stream).ReadToEnd();
                using (StreamWriter sw = File.CreateText(System.IO.Path.Combine(FolderUtil.GetUserSettingFolder(), "DockManagerLayout.lay")))
                {
                    sw.Write(s);
                }
            }
            catch (Exception ex)
            {
                // Failures are shown in a message box with the localized text and the exception
                // message, and are not rethrown.
                System.Windows.MessageBox.Show(Welbetor.LS.ICM.LocalizeResource.Properties.Resources.MSG_Dock_SaveLayoutErrorMSG + System.Environment.NewLine + ex.Message, Welbetor.LS.ICM.LocalizeResource.Properties.Resources.MSG_Dock_SaveLayoutError, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                stream.Close();
            }
        }

        private void xamDockManager1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Enabling or disabling the dock manager is passed on to each pane returned in visible
            // order.
            foreach (var pane in xamDockManager1.GetPanes(PaneNavigationOrder.VisibleOrder).ToList())
            {
                pane.IsEnabled = (bool)e.NewValue;
            }
        }
    }
}
