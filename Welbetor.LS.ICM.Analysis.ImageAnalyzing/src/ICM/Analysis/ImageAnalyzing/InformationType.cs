/*
 * Groups the integer-keyed delegates, the named value-info map and the ImagingMethodInfo used for
 * one information type.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
	public class InformationType
	{
		public Dictionary<int, Delegate> DelegateDic;

		public Dictionary<string, object> ValueInfoMap;

		public ImagingMethodInfo ImagingMethodInfo;
	}
}
