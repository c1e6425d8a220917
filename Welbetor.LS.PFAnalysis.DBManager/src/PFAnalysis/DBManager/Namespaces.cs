// Namespaces that files of this assembly import (using) but whose types no folder of the repo
// holds; declared here so that the using directives resolve.
namespace Welbetor.LS.Utility.PFEnum { }
namespace Welbetor.LS.PFAnalysis.Model.Scoring { }
namespace Welbetor.LS.PFAnalysis.Model.Score { }
namespace Welbetor.LS.PFAnalysis.DBAccess { }
namespace Welbetor.LS.PFAnalysis.LibManager.Utility { }
namespace Welbetor.LS.PFAnalysis.ModelCommon.CommonInfo { }
namespace Welbetor.LS.PFAnalysis.Data { }
namespace Welbetor.LS.PFAnalysis.Model.Entity { }
namespace Welbetor.LS.BaseFunction { }
namespace Welbetor.LS.PFAnalysis.Utility { }
