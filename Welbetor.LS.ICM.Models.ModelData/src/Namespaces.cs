// Namespaces that files of this assembly import (using) but whose types are not part of any
// folder of the repo; declared here so that the using directives resolve.
namespace Welbetor.LS.ICM.Models.ModelData.Base { }
namespace Welbetor.LS.ICM.Models.ModelData.Attributes { }
namespace Welbetor.LS.ICM.Models.ModelData.Device { }
namespace Welbetor.LS.ICM.Models.ModelData.Schema.Node { }
namespace Welbetor.LS.ICM.Models.ModelData.Schema.PlateLid { }
namespace Welbetor.LS.ICM.Models.ModelData.Schema.AnalysisMethodParam { }
namespace Welbetor.LS.ICM.Models.ModelData.Device.LightSource { }
namespace Welbetor.LS.ICM.Common.Utils.Converter { }
namespace Welbetor.LS.Log.Utils.Contracts { }
namespace LocalizeResource { }
