/*
 * Declares three enums: activation setting modes, activation statuses with explicitly assigned
 * numbers, and byte-backed application codes.
 */
namespace Welbetor.LS.PF.ControlLibrary
{
    public enum EActivationSettingMode { Unlock, RemoveLicense, EnterApplication }

    public enum EActivationStatus { Locked = 4, Licensed = 1, WillBeExpired = 2, Expired = 3 }

    public enum EApplicationCode : byte 
    {
        PFAnalyzer = 0x02,
        CQVSoftware = 0x04
    }
}
