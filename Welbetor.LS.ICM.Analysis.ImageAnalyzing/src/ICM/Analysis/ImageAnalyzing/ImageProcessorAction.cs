/*
 * Binds a delegate to named variables in a shared dictionary so that steps can be chained.
 * SetInputKeyList and SetOutputKeyList pair each variable name with an argument index; the index
 * equal to the argument count stands for the return value. Execution copies inputs into the reused
 * InputParameter array, calls the delegate with DynamicInvoke, and writes outputs back under their
 * names. A missing input name throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
	internal class ImageProcessorAction : IImageProcessorAction, IUpdateObjectDicAction
	{
		protected class VariNameAndIndexParameter
		{
			public string VariName;

			public int Index;
		}

		protected Delegate function;

		/// <summary>
		/// The same array is reused on every run, so slots not named by an input key keep their
		/// preset or previous values.
		/// </summary>
		protected object[] inputParameter;

		protected List<VariNameAndIndexParameter> inputKeyList = new List<VariNameAndIndexParameter>();

		protected List<VariNameAndIndexParameter> outputKeyList = new List<VariNameAndIndexParameter>();

		public Delegate Function
		{
			get
			{
				return function;
			}
			set
			{
				function = value;
			}
		}

		public object[] InputParameter
		{
			get
			{
				return inputParameter;
			}
			set
			{
				inputParameter = value;
			}
		}

		public virtual void Execution(ref Dictionary<string, object> objectDic)
		{
			if (function == null)
			{
				throw new Exception("Set Function Property");
			}
			if (inputParameter == null)
			{
				throw new Exception("Set InputParameter Property");
			}
			foreach (VariNameAndIndexParameter item in inputKeyList)
			{
				inputParameter[item.Index] = objectDic[item.VariName];
			}
			// DynamicInvoke wraps exceptions thrown by the target in TargetInvocationException.
			object ret = function.DynamicInvoke(inputParameter);
			foreach (VariNameAndIndexParameter item2 in outputKeyList)
			{
				if (item2.Index == inputParameter.Length)
				{
					objectDic[item2.VariName] = ret;
				}
				else
				{
					objectDic[item2.VariName] = inputParameter[item2.Index];
				}
			}
		}

		public override string ToString()
		{
			// Shows the bound method's name, or an empty name when no delegate is set.
			string functionInfo = ((function == null || function.Method == null) ? "" : function.Method.Name);
			return "Imaging:" + functionInfo;
		}

		public void SetInputKeyList(string name, int index)
		{
			VariNameAndIndexParameter item = new VariNameAndIndexParameter
			{
				VariName = name,
				Index = index
			};
			inputKeyList.Add(item);
		}

		public void SetOutputKeyList(string name, int index)
		{
			VariNameAndIndexParameter item = new VariNameAndIndexParameter
			{
				VariName = name,
				Index = index
			};
			outputKeyList.Add(item);
		}

		public List<string> GetInputKeyListName()
		{
			List<string> ret = new List<string>();
			for (int i = 0; i < inputKeyList.Count; i++)
			{
				ret.Add(inputKeyList[i].VariName);
			}
			return ret;
		}

		public List<string> GetOutputKeyListName()
		{
			List<string> ret = new List<string>();
			for (int i = 0; i < outputKeyList.Count; i++)
			{
				ret.Add(outputKeyList[i].VariName);
			}
			return ret;
		}

		/// <summary>
		/// Renames a binding by its position in the order of the Set calls; the index must be
		/// within the list.
		/// </summary>
		public void OverwriteInputKeyListName(int i, string name)
		{
			inputKeyList[i].VariName = name;
		}

		public void OverwriteOutputKeyListName(int i, string name)
		{
			outputKeyList[i].VariName = name;
		}
	}
}
