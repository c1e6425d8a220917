/*
 * Camera display modes for two device kinds; None comes first in each, so it is the default.
 */
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    //PointScopeはない
	//カメラ表示モードの指定
	public enum CameraShowMode
	{
		None,
		XYZ,
		Rainbow,
		Pinhole,
		ObjectiveMagnificationCorrection
	}

    //IV200のときはPointScopeがない
    //カメラ表示モードの指定
    public enum CameraShowModeIV
    {
        None,
        XY,
        HorizontalBar
    }
}
