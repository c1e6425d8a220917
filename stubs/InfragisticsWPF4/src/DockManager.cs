// Stand-in for the Infragistics WPF dock manager (XamDockManager and its panes), written for this project:
// the panes are laid out side by side in a DockPanel (no docking, floating or dragging);
// the layout that is saved and loaded is each pane's name and visibility.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Xml.Linq;
using Infragistics.Windows.DockManager.Events;

namespace Infragistics.Windows.DockManager
{
    public enum InitialPaneLocation { DockedLeft, DockedTop, DockedRight, DockedBottom }

    public enum PaneNavigationOrder { ActivationOrder, VisibleOrder }

    public enum PaneCloseAction { HidePane, RemovePane }

    public class XamDockManager : ContentControl
    {
        private readonly DockPanel host = new DockPanel();
        private TabGroupPane documents;

        public XamDockManager()
        {
            Content = host;
            Panes.CollectionChanged += (s, e) => Arrange();
        }

        public ObservableCollection<SplitPane> Panes { get; } = new ObservableCollection<SplitPane>();

        public static readonly DependencyProperty InitialLocationProperty =
            DependencyProperty.RegisterAttached("InitialLocation", typeof(InitialPaneLocation), typeof(XamDockManager));
        public static InitialPaneLocation GetInitialLocation(DependencyObject d) => (InitialPaneLocation)d.GetValue(InitialLocationProperty);
        public static void SetInitialLocation(DependencyObject d, InitialPaneLocation value) => d.SetValue(InitialLocationProperty, value);

        /// <summary>
        /// These events are never raised in this stub, unlike the Infragistics dock manager.
        /// </summary>
        public event EventHandler<PaneDragOverEventArgs> PaneDragOver;
        public event EventHandler<PaneToolWindowEventArgs> ToolWindowLoaded;
        public event EventHandler<PaneToolWindowEventArgs> ToolWindowUnloaded;

        /// <summary>All content panes, those of the split panes first, then the documents.</summary>
        public IEnumerable<ContentPane> GetPanes(PaneNavigationOrder order)
        {
            // The order argument is ignored here, while the Infragistics GetPanes returns the
            // panes in the order asked for.
            var panes = Panes.SelectMany(Collect);
            return documents == null ? panes : panes.Concat(documents.Items.OfType<ContentPane>());
        }

        /// <summary>Adds a content pane with this header and content to the document area and returns it.</summary>
        public ContentPane AddDocument(object header, object content)
        {
            if (documents == null)
            {
                documents = new TabGroupPane();
                Arrange();
            }
            var pane = new ContentPane { Header = header, Content = content };
            documents.Items.Add(pane);
            return pane;
        }

        public void SaveLayout(Stream stream)
        {
            new XElement("layout", GetPanes(PaneNavigationOrder.ActivationOrder).Select(p =>
                new XElement("pane", new XAttribute("name", p.Name ?? ""), new XAttribute("visibility", p.Visibility)))).Save(stream);
        }

        public void LoadLayout(Stream stream)
        {
            var panes = GetPanes(PaneNavigationOrder.ActivationOrder).Where(p => !string.IsNullOrEmpty(p.Name)).ToList();
            foreach (var e in XElement.Load(stream).Elements("pane"))
            {
                var pane = panes.FirstOrDefault(p => p.Name == (string)e.Attribute("name"));
                if (pane != null)
                    pane.Visibility = (Visibility)Enum.Parse(typeof(Visibility), (string)e.Attribute("visibility"));
            }
        }

        private void Arrange()
        {
            host.Children.Clear();
            foreach (var split in Panes)
            {
                switch (GetInitialLocation(split))
                {
                    case InitialPaneLocation.DockedTop: DockPanel.SetDock(split, Dock.Top); break;
                    case InitialPaneLocation.DockedRight: DockPanel.SetDock(split, Dock.Right); break;
                    case InitialPaneLocation.DockedBottom: DockPanel.SetDock(split, Dock.Bottom); break;
                    default: DockPanel.SetDock(split, Dock.Left); break;
                }
                host.Children.Add(split);
            }
            if (documents != null)
                host.Children.Add(documents);
        }

        private static IEnumerable<ContentPane> Collect(object element)
        {
            switch (element)
            {
                case ContentPane pane: return new[] { pane };
                case SplitPane split: return split.Children.Cast<object>().SelectMany(Collect);
                case TabGroupPane tabs: return tabs.Items.Cast<object>().SelectMany(Collect);
                default: return Enumerable.Empty<ContentPane>();
            }
        }
    }

    /// <summary>Holds content panes and tab groups one above the other.</summary>
    public class SplitPane : UniformGrid
    {
        public SplitPane()
        {
            Columns = 1;
        }
    }

    /// <summary>Shows its content panes as tabs.</summary>
    public class TabGroupPane : TabControl
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is TabItem tab && item is ContentPane pane)
                tab.Header = pane.Header;
        }
    }

    public class ContentPane : HeaderedContentControl
    {
        /// <summary>
        /// CloseAction, AllowDocking, AllowDockingFloating and WindowPositionMenuVisibility are
        /// only stored here; nothing reads them, unlike Infragistics, where they govern closing and
        /// docking.
        /// </summary>
        public PaneCloseAction CloseAction { get; set; }

        public bool AllowDocking { get; set; } = true;

        public bool AllowDockingFloating { get; set; } = true;

        public Visibility WindowPositionMenuVisibility { get; set; }

        /// <summary>
        /// Never raised in this stub.
        /// </summary>
        public event EventHandler<PaneClosedEventArgs> Closed;

        /// <summary>Shows the pane and gives it the focus; in a tab group, selects its tab.</summary>
        public void Activate()
        {
            if (Parent is Selector owner)
                owner.SelectedItem = this;
            Focus();
        }
    }

    /// <summary>The window of a floating pane.</summary>
    public class PaneToolWindow : ContentControl
    {
        public ResizeMode ResizeMode { get; set; } = ResizeMode.CanResize;
    }
}

namespace Infragistics.Windows.DockManager.Events
{
    public class PaneDragOverEventArgs : EventArgs { }

    public class PaneClosedEventArgs : RoutedEventArgs { }

    public class PaneToolWindowEventArgs : EventArgs
    {
        public PaneToolWindowEventArgs(PaneToolWindow window)
        {
            Window = window;
        }

        public PaneToolWindow Window { get; }
    }
}
