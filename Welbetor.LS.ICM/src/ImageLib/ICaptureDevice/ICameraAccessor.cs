/*
 * Interface that pairs a camera's operations (IFunction) and its read-only state (IProperty) with
 * fixed sensor geometry: effective pixel counts, cell sizes in micrometres, and a dark charge in
 * ADU.
 */
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
	public interface ICameraAccessor
	{
		ICameraFunction	  IFunction								{ get;}
		ICameraProperty	  IProperty								{ get;}

		int				  EffectiveHorizontalPixels_pixel		{ get;}
		int				  EffectiveVerticalPixels_pixel			{ get;}
		decimal			  VerticalCellSize_um					{ get;}
		decimal			  HorizonalCellSize_um					{ get;}
		int				  DarkCharge_ADU						{ get;}
		string ToString();
	}
}
