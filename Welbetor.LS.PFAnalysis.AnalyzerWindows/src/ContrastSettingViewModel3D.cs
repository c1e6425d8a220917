/*
 * Runs the base contrast settings in 3D mode by passing is3DView true to Initialize and
 * SetDefault.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ContrastSettingViewModel3D : ContrastSettingViewModel
    {
        public void Initialize()
        {
            base.Initialize(allReset: true, is3DView: true);
        }

        /// <summary>
        /// デフォルトにリセットする
        /// 表示しているCH
        /// </summary>
        public new void SetDefault()
        {
            base.SetDefault(is3DView: true);
        }
    }
}
