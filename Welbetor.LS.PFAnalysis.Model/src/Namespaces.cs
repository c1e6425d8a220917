// Namespaces that files of this assembly import (using) but whose types are not part of any
// folder of the repo; declared here so that the using directives resolve.
namespace Welbetor.LS.PFAnalysis.Model.Analysis.ClassifyParameter { }
namespace Welbetor.LS.PFAnalysis.Model.XMLReadWrite { }
namespace Welbetor.LS.PFAnalysis.ModelCommon.Utility { }
namespace Welbetor.LS.PFAnalysis.Utility { }
namespace Welbetor.LS.PF.Log { }
namespace Welbetor.LS.PF.Utility.Univ.Logger { }
namespace Welbetor.LS.PF.Utility.Univ.Conditions { }
namespace Welbetor.LS.PF.ModelCommon.Utility { }
namespace Welbetor.LS.MeasurementMetaDataManager.Component.Implementation.Record.FilterNorm { }
namespace Welbetor.LS.MeasurementMetaDataManager.Component.Interface.Record.Condition { }
namespace Welbetor.LS.MeasurementMetaDataManager.Component.Interface.Record.FilterNorm { }
namespace Welbetor.LS.PFData.MetaData.MeasurementMetaDataManager { }
namespace Welbetor.LS.PFData.Region { }
namespace Welbetor.LS.PFCommon.EnumDefine { }
namespace Welbetor.LS.PFImage { }
namespace Welbetor.LS.PFRegion.Model { }
namespace Welbetor.LS.PFUtility { }
namespace CommonUtility { }
namespace PFImage { }
namespace Welbetor.LS.PFUtility.Utility { }
