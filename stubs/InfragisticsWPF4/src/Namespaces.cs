// Stand-in for the Infragistics WPF controls, written for this project: namespaces the views import but take no type from.
namespace Infragistics.Collections { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Charts.Outdated { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Charts.Shapes { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Editors.Primitives { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Grids { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Grids.Primitives { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Interactions { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Menus { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Scheduling { internal static class NamespaceMarker { } }
namespace Infragistics.Windows { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.Controls { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.DataPresenter { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.DataVisualization.Primitives { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.Editors { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.Tools { internal static class NamespaceMarker { } }
