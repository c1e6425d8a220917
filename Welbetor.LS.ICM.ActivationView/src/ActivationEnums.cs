namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// ライセンス認証画面のモード
    /// </summary>
    public enum EActivationSettingMode
    {
        Unlock,
        RemoveLicense,
        EnterApplication,
    }

    /// <summary>
    /// ライセンス認証状態。ActivationStatusComparer は値の順に並べる。
    /// </summary>
    public enum EActivationStatus
    {
        Licensed = 1,
        WillBeExpired = 2,
        Expired = 3,
        Locked = 4,
    }

    /// <summary>
    /// アクティベーションコードに書かれるソフトウェアの種類。
    /// 0 は使わない(何も読み込んでいないコードの Number は 0 のため)。
    /// </summary>
    public enum EApplicationCode : byte
    {
        CQ1Software = 0x01,
        SS2KSoftware = 0x03,
        CQVSoftware = 0x04,
    }
}
