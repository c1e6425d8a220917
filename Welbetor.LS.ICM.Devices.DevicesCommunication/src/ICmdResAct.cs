using System;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// One emulator rule: the command key it answers (MatchStr), its reply (ResStr), the error code
    /// of an error reply (ErrCode), and the write and query actions that decide success.
    /// </summary>
    public interface ICmdResAct
    {
        string MatchStr { get; set; }
        string ResStr { get; set; }
        string ErrCode { get; set; }
        bool ReturnsError { get; set; }
        Func<string[], ICmdResAct, bool> ActQuery { get; set; }
        Func<string[], ICmdResAct, bool> ActWrite { get; set; }
    }
}
