/*
 * Board types and log severity levels, listed from lowest to highest.
 */
namespace Welbetor.LS.ICM.EngineeringTool.Model
{
	public enum E_BoardType
	{
		BDTYPE_Main = 0,
		BDTYPE_Gas = 1,
		BDTYPE_Sub = 2,

		/// <summary>
		/// Equals the number of board types, three.
		/// </summary>
		BDTYPE_NUM,
	}

	public enum E_LogLevel
	{
		L_DEBUG = 0,
		L_INFO = 1,
		L_WARN = 2,
		L_ERROR = 3,
		L_FATAL = 4,
		L_FORCE = 5,
	}
}
