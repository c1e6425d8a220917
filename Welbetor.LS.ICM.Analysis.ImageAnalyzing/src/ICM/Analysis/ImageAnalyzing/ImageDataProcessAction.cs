/*
 * Runs one pipeline step like ImageProcessorAction and also releases any image it replaces in the
 * shared variable dictionary. Before anything runs, Function, InputParameter and
 * ImgProcessorReleaseImg must all be set. Inputs are copied from the dictionary into their
 * argument slots and the delegate is invoked. Each output comes from the return value when its
 * index equals the argument count, or from that argument slot otherwise.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Analysis.ImageProcessing;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
	internal class ImageDataProcessAction : ImageProcessorAction
	{
		/// <summary>
		/// Called once for each image held under an output name that is about to be replaced by a
		/// different object.
		/// </summary>
		protected Action<IImageData> imgProcessorReleaseImg;

		public Action<IImageData> ImgProcessorReleaseImg
		{
			get
			{
				return imgProcessorReleaseImg;
			}
			set
			{
				imgProcessorReleaseImg = value;
			}
		}

		public override void Execution(ref Dictionary<string, object> objectDic)
		{
			if (function == null)
			{
				throw new Exception("Set Function Property");
			}
			if (inputParameter == null)
			{
				throw new Exception("Set InputParameter Property");
			}
			if (imgProcessorReleaseImg == null)
			{
				throw new Exception("Set ImgProcessorReleaseImg Property");
			}
			foreach (ImageProcessorAction.VariNameAndIndexParameter item in inputKeyList)
			{
				inputParameter[item.Index] = objectDic[item.VariName];
			}
			object ret = function.DynamicInvoke(inputParameter);
			foreach (ImageProcessorAction.VariNameAndIndexParameter item2 in outputKeyList)
			{
				// An index one past the last argument selects the return value; any smaller index
				// reads the argument slot, which lets ref and out results be published.
				object output = (item2.Index == inputParameter.Length) ? ret : inputParameter[item2.Index];
				// Any image already held under an output name is released before being
				// overwritten by a different object, so outputs must not name an input that is still needed.
				if (objectDic.ContainsKey(item2.VariName) && objectDic[item2.VariName] is IImageData && !object.ReferenceEquals(objectDic[item2.VariName], output))
				{
					imgProcessorReleaseImg((IImageData)objectDic[item2.VariName]);
				}
				objectDic[item2.VariName] = output;
			}
		}
	}
}
