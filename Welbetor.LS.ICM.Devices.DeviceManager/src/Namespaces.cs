// Namespaces that files of this assembly import (using) but whose types are not part of any
// folder of the repo; declared here so that the using directives resolve.
namespace Util { }
namespace Welbetor.LS.ICM.Devices.DevicesCommunication.PreDefined { }
