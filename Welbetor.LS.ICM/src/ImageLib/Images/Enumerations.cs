/*
 * Folder splitting choices for saved images, plus TIFF IFD field type codes that follow the TIFF
 * standard numbering.
 */
namespace Welbetor.LS.ICM.ImageLib.Images
{
	public enum EFolderDividingMethod
	{
		None,
		ByWell,
		ByField,
		ByTimePoint,
	}
	public enum EIFDType
	{
		BYTE = 1,
		ASCII = 2,
		SHORT = 3,
		LONG = 4,
		RATIONAL = 5,
		UNDEFINED = 7,
		SLONG = 9,
		SRATIONAL = 10,
	}
}
