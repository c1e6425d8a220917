namespace Welbetor.LS.ICM.Models.ModelData.Schema.R104 {
    
    
    /// <summary>
    /// 平場補正擬似時の補正タイプです。
    /// </summary>
    public enum EFlatFieldCorrection {
        
        /// <summary>
        /// [Normal] : 標準補正
        /// </summary>
        Normal,
        
        /// <summary>
        /// [Calibration] : ｶﾘﾌﾞﾚｰｼｮﾝ補正
        /// </summary>
        Calibration,
    }
    
    /// <summary>
    /// Speed mode selected for time-lapse capture.
    /// </summary>
    public enum ETimelapseSelectType {
        
        Normal,
        
        Fast,
    }
}
