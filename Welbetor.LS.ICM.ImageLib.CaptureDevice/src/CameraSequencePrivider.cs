/*
 * Holds a lazily created list of sequence methods and runs, in list order, each one whose
 * RequestTiming the caller's predicate accepts, passing the same camera accessor to every one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
	public class CameraSequencePrivider : ICameraSequenceProvider
	{
		private List<ICameraSequenceMethod> list;

		public List<ICameraSequenceMethod> List
		{
			get
			{
				if (list == null)
				{
					list = new List<ICameraSequenceMethod>();
				}
				return list;
			}
		}

		public void ExecAll(ICameraAccessor cam, Func<RequestTiming, bool> method)
		{
			foreach (ICameraSequenceMethod item in List.Where((ICameraSequenceMethod a) => method(a.RequestTiming)))
			{
				item.Exec(cam);
			}
		}
	}
}
