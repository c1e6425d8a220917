// Namespaces that files of this assembly import (using) but whose types no folder of the repo
// holds; declared here so that the using directives resolve.
namespace Welbetor.LS.PF.Controller { }
namespace Welbetor.LS.PF.PFUtility { }
namespace Welbetor.LS.PFAnalysis.Exceptions { }
namespace Welbetor.LS.PFAnalysis.Setting { }
namespace Welbetor.LS.PFAnalysis.Utility { }
namespace Welbetor.LS.PFAnalysis.ModelCommon { }
namespace Welbetor.LS.PFAnalysis.Controller.Measurement { }
namespace MeasurementMetaDataManager { }
