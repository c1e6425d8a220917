/*
 * Base for named camera sequences, holding the name and the RequestTiming in the protected field
 * ca that subclasses expose.
 */
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
	public abstract class CameraSequence
	{
		protected RequestTiming ca;

		public string Name { get; protected set; }

		protected CameraSequence(string name, RequestTiming timing)
		{
			Name = name;
			ca = timing;
		}
	}
}
