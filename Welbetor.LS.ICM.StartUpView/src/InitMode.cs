/*
 * Start-up modes: normal, tool-driven maintenance, and standalone ICM.
 */
namespace Welbetor.LS.ICM.StartUpView
{
    public enum InitMode
    {
        Normal = 0x00000000,    //通常起動
        Maintenance = 0x00000001, // ツールによるメンテナンス起動
        NormalICM = 0x00000002, // ICMスタンドアローン
    }
}
