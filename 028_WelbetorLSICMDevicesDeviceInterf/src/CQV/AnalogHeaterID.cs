namespace Welbetor.LS.ICM.Devices.DeviceInterface.CQV
{
    /// <summary>
    /// 10 and 16 are skipped, so the IDs are not contiguous.
    /// </summary>
    public enum AnalogHeaterID
    {
        ObjLensHeater1 = 1,
        ObjLensHeater2,
        ObjLensHeater3,
        ObjLensHeater4,
        ObjLensHeater5,
        ObjLensHeater6,
        TopStageHeater1,
        TopStageHeater2,
        TopStageHeater3,
        MiddleStageHeater1 = 11,
        MiddleStageHeater2,
        BottomStageHeater1,
        BottomStageHeater2,
        BottomStageHeater3,
        /// <summary>
        /// HumidificationBlockHeater is 17, the same value as ThermoSensorID.HumidificationBlock.
        /// </summary>
        HumidificationBlockHeater = 17,
        // The names the engineering tool's environment inspection (019) lists the heaters by.
        ObjectiveLens_NO1 = ObjLensHeater1,
        ObjectiveLens_NO2 = ObjLensHeater2,
        ObjectiveLens_NO3 = ObjLensHeater3,
        ObjectiveLens_NO4 = ObjLensHeater4,
        ObjectiveLens_NO5 = ObjLensHeater5,
        ObjectiveLens_NO6 = ObjLensHeater6,
        TopStage_NO1 = TopStageHeater1,
        TopStage_NO2 = TopStageHeater2,
        TopStage_NO3 = TopStageHeater3,
        MiddleStage_NO1 = MiddleStageHeater1,
        MiddleStage_NO2 = MiddleStageHeater2,
        BottomStage_NO1 = BottomStageHeater1,
        BottomStage_NO2 = BottomStageHeater2,
        BottomStage_NO3 = BottomStageHeater3,
        StageBlock = HumidificationBlockHeater,
    }
}
