// Namespaces that files of this assembly import (using) but whose types no folder of the repo
// holds; declared here so that the using directives resolve.
namespace Welbetor.LS.PF.Model { }
namespace Welbetor.LS.PF.Reporter { }
namespace Welbetor.LS.PFAnalysis.Utility { }
namespace Welbetor.LS.PFAnalysis.Common { }
namespace Welbetor.LS.PFRegion { }
namespace Welbetor.LS.PFUtility.Log { }
namespace MeasurementMetaDataManager { }
