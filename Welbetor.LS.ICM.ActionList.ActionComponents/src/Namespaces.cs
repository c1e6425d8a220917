// Namespaces that files of this assembly import (using) but whose types are not part of any
// folder of the repo; declared here so that the using directives resolve.
namespace Welbetor.LS.ICM.ActionList.Interface { }
namespace Welbetor.LS.ICM.MFCApi { }
namespace Welbetor.LS.ICM.Devices.DeviceManager.Exceptions { }
namespace Welbetor.LS.ICM.Model.Exceptions { }
namespace Welbetor.LS.ICM.FrameWorkService.Common { }
namespace Welbetor.LS.ICM.Devices.Util.LocalizeResource { }
namespace LocalizeResource { }
