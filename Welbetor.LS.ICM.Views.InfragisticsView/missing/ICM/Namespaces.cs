// Namespaces that the ICM chart views import (using) but whose types no folder of the repo holds;
// declared here so that the using directives resolve.
namespace Welbetor.LS.ICM.Dialog { }
namespace Welbetor.LS.ICM.Views.InfragisticsView.BaseView { }
namespace Welbetor.LS.ICM.Views.InfragisticsView.Data { }
namespace Welbetor.LS.ICM.Views.InfragisticsView.SliceVisualizer { }
namespace Welbetor.LS.ICM.Views.Util { }
