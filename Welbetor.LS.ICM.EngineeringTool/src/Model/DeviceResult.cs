/*
 * Result codes and write targets; each *_NUM member equals the count of members before it.
 */
namespace Welbetor.LS.ICM.EngineeringTool.Model
{
	public enum E_ResultCode
	{
		RESULT_OK = 0,
		RESULT_NG = 1,

		RESULT_NUM,
	}

	public enum E_WriteType
	{
		PROGRAM = 0,
		PARAMETER = 1,

		WTYPE_NUM,
	}
}
