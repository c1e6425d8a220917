namespace Welbetor.LS.ICM.IRobotService
{
    // The device's own commands (ExecuteMethod) and their parameters, written from their users in
    // 044 (MethodInfoMaker, ParameterInfoMaker, SilaInternalDeviceService). Every EMethodName
    // member is offered as a command; the names are what the controller sends.

    public enum EMethodName
    {
        SetGripper,
        SetLinear,
        ShowProber,
        LoadPFA,
        SetMode,
        ExposeCmode,
        SetImageQuality,
        SetNaturalLightCamera,
        MoveTestMode,
        PrepareForInput,
        PrepareForOutput,
    }

    public enum EParameterName
    {
        GripperPos,
        FocuserPos,
        IsHolder,
        UseIonizer,
        AppRunMode,
        AppCmode,
        AppLayout,
        AppPID,
        ExposingAxis,
        ExposingReview,
        ExposingInternal,
        PFAFile,
        WFProbeFile,
        IsMeasDevice,
        NaturalLightMode,
    }
}
