namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析に使用するパラメータ情報(真偽値).
    /// </summary>
    public class BoolValueInfo : BoolSettingItemBase
    {
    }
}
