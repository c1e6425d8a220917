// Namespaces that files of this assembly import (using) but whose types are not part of any
// folder of the repo; declared here so that the using directives resolve.
namespace Welbetor.LS.PFData.CV7_8kModel { }
namespace Welbetor.LS.PFData.CQ1Model { }
namespace Welbetor.LS.PFData.MetaData.Model { }
namespace Welbetor.LS.PFData.MetaData.Common { }
namespace Welbetor.LS.PFData.MetaData.Ex.CV7 { }
namespace Welbetor.LS.PFData.Common { }
namespace Welbetor.LS.PF.CQ1Model { }
namespace Welbetor.LS.PF.PluginUtility { }
namespace Welbetor.LS.PFTile { }
namespace Welbetor.LS.StageMap { }
namespace Welbetor.LS.Data { }
namespace Welbetor.LS.BTS.Measurement.Data.Xml { }
namespace PFUtility { }
