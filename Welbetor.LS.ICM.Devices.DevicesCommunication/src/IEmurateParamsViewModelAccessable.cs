using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// What the emulated port needs of an emulator parameter view model: the command table, the
    /// simulated disconnection, and the editor window's dispatcher.
    /// </summary>
    public interface IEmurateParamsViewModelAccessable
    {
        Dictionary<string, ICmdResAct> CommandDictionary { get; }
        bool IsDisConnected { get; set; }
        AutoResetEvent DisConnectionClearEvent { get; set; }
        Dispatcher BindingWindowsDispatcher { get; set; }
    }
}
