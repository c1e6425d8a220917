/*
 * Analysis object kinds as bit values, plus choices for comparing maximum and minimum bounds and
 * for where a target folder lives.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
	public enum EAnalysisObjectType
	{
		None			= 0x00000000,
		Image			= 0x00000001,
		Bianry			= 0x00000002,
		Label			= 0x00000004,
		LinkLabel		= 0x00000008,
		/// <summary>
		/// All combines the four kind bits into 0x0000000F; SameInput sits far above them so it can
		/// be ORed with any kind.
		/// </summary>
		All				= Image | Bianry | Label | LinkLabel,
		SameInput		= 0x00100000,
	}
	public enum EMaxDecision
	{
		Below,
		Lessthan,
	}
	public enum EMinDecision
	{
		OrMore,
		GreaterThan,
	}
	public enum ETargetFolder
	{
		SameFolder,
		System,
		User,
		Absolute,
	}
}
