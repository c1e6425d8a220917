// Namespaces that files of this assembly import (using) but whose types no folder of the repo
// holds; declared here so that the using directives resolve.
namespace Welbetor.LS.ICM.Views.AdministrationTool.Controls { }
namespace Welbetor.LS.ICM.CommonDataBase.InterfaceBench { }
namespace Welbetor.LS.ICM.Utility.ConfigHost { }
namespace Welbetor.LS.ICM.Utility.Log { }
namespace Welbetor.LS.ICM.Models.ModelData.Control { }
namespace Welbetor.LS.ICM.Models.ModelData.CoreData { }
namespace Welbetor.LS.ICM.Utility.WpfControlLibrary.Message { }
namespace Welbetor.LS.ICM.Models.ModelData.Schema.PM { }
namespace Welbetor.LS.ICM.RS.Device.LightEngine.WPFControlLibrary.Mask { }
namespace Welbetor.ICM.FW.Services { }
namespace Welbetor.LS.ICM.RS.Device.LightEngine
{
    // SelectableLightSourceList names these two by alias only; nothing of them is called.
    static class LightEngineConvert { }
    static class PMConvert { }
}
