/*
 * Serializable container for a file version string and a list of CameraParameter entries, which
 * starts empty while FileVersion starts null.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
	[System.Serializable]
	public class CameraParameterList
	{
		public readonly static string CurrentFileVersion = "2010-08-01";

		public string FileVersion { get; set; }
		public List<CameraParameter> Item { get; set; }
		public CameraParameterList()
		{
			Item = new List<CameraParameter>();
		}
	}
}
