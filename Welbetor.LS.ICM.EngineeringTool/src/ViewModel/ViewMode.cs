/*
 * Single or multi view layout; Single is zero and therefore the default.
 */
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    //マルチのビューモードの指定
    public enum ViewMode
    {
        Single,
        Multi,
    }
}
