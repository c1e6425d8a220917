using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
	/// <summary>
	/// Class to manage pseudomembrane information.
	/// </summary>
	public class PseudoMembraneInformation : ClassifierInformation
	{
		private AnalysisMethodName methodName = AnalysisMethodName.PseudoMembrane;

		/// <summary>
		/// PseudoMembrane classifier
		/// </summary>
		public override AnalysisMethodName MethodName { get { return this.methodName; } }

		/// <summary>
		/// Gets the minimum necessary count of reference.
		/// </summary>
		/// <value>
		/// The minimum reference count.
		/// </value>
		public override int MinimumReferenceCount { get { return 1; } }

		/// <summary>
		/// Gets the default basic algorithm.
		/// </summary>
		/// <param name="objName">Name of the object.</param>
		/// <param name="zTarget">The z target.</param>
		/// <param name="referenceRegion1">The reference region1.</param>
		/// <param name="referenceRegion2">The reference region2.</param>
		/// <returns>The default basic algorithm</returns>
		public override ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
		{
			// Only a null first region is rejected. REFERENCENONE passes here, and conversion
			// later keeps it as a single unexpanded step.
			if (referenceRegion1 == null)
			{
				throw new System.ArgumentException("PseudoMembrane can't get any parameter(region). " + System.Environment.NewLine + "Please select other classifiers except for pseudo classifier.");
			}

			var alg = new ImagingAlgorithm()
			{
				Mode = AlgorithmType.Basic,
				ClassifierName = ClassifierType.PseudoMembrane,
			};

			// The basic form is one step numbered [1]. boundaryDistance 1 matches the default that
			// conversion uses when the parameter is absent.
			alg.Add(new ImagingMethod()
			{
				MethodName = AnalysisMethodName.PseudoMembrane,
				MethodType = AnalysisMethodType.Multi,
				OutputObjectName = objName + "[1]" + AnalysisMethodName.PseudoMembrane.ToString(),
				ParameterList = new List<IValueData>() {
						new ValueData<string>(){ Name = "referenceRegion", Value = referenceRegion1 },
						new ValueData<double>() { Name = "boundaryDistance", Value = 1 }
				}
			});

			return alg;
		}

		/// <summary>
		/// Gets the default advance algorithm.
		/// </summary>
		/// <param name="objName">Name of the object.</param>
		/// <param name="ch">Channel number.</param>
		/// <param name="zTarget">The z target.</param>
		/// <param name="referenceRegion1">The reference region1.</param>
		/// <param name="referenceRegion2">The reference region2.</param>
		public override ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName, int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
		{
			// A null map means no old-to-new names are recorded for this default algorithm.
			var basicAlgorithm = GetDefaultBasicAlgorithm(objName, zTarget,  referenceRegion1, referenceRegion2);

			var alg = new ImagingAlgorithm()
			{
				Mode = AlgorithmType.Advance,
				ClassifierName = basicAlgorithm.ClassifierName,
			};

			foreach (var method in basicAlgorithm)
			{
				// alg.Count + 1 continues numbering after the steps already added. An expanded
				// method adds four steps, so the next one starts four higher.
				alg.AddRange(ConvertAdvanceMethod(objName, method, alg.Count + 1, null));
			}
			return alg;
		}

		/// <summary>
		/// Converts the advance algorithm.
		/// </summary>
		/// <param name="objName">Name of the object.</param>
		/// <param name="ch">Channel number.</param>
		/// <param name="basicAlgorithm">The basic algorithm.</param>
		/// <param name="convertDic">The convert dic.</param>
		/// <returns> The converted advanced algorithm</returns>
		public override ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
		{
			var alg = new ImagingAlgorithm()
			{
				Mode = AlgorithmType.Advance,
				ClassifierName = basicAlgorithm.ClassifierName,
			};

			foreach (var method in basicAlgorithm)
			{
				alg.AddRange(ConvertAdvanceMethod(objName, method, alg.Count + 1, convertDic));
			}
			return alg;
		}

		/// <summary>
		/// Converts the advance algorithm.
		/// </summary>
		/// <param name="objName">Name of the object.</param>
		/// <param name="listObjectDetectSetting">List of object detect setting.</param>
		/// <param name="convertDic">Dictionary of convert.</param>
		/// <param name="index">Index number.</param>
		public override void ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index)
		{
			// The map is created before the null check so the out value is never null. It stays
			// empty when there is no settings list.
			convertDic = new Dictionary<string, string>();
			if (listObjectDetectSetting == null)
				return;

			var basicAlgorithm = listObjectDetectSetting[index].ImagingAlgorithm;
			var alg = new ImagingAlgorithm()
			{
				Mode = AlgorithmType.Advance,
				ClassifierName = basicAlgorithm.ClassifierName,
			};

			foreach (var method in basicAlgorithm)
			{
				alg.AddRange(ConvertAdvanceMethod(objName, method, alg.Count + 1, convertDic));
			}

			// The setting at index is replaced first, so ConvertOutputObjectName sees the
			// converted algorithm.
			listObjectDetectSetting[index].ImagingAlgorithm = alg;
			ConvertOutputObjectName(listObjectDetectSetting, convertDic);
		}

		/// <summary>
		/// Convert the method.
		/// </summary>
		/// <param name="objName">Name of the object.</param>
		/// <param name="method">Imaging method.</param>
		/// <param name="number">Number.</param>
		/// <param name="convertDic">Dictionary of convert names.</param>
		/// <returns>The converted advanced algorithms</returns>
		private List<ImagingMethod> ConvertAdvanceMethod(string objName, ImagingMethod method, int number, Dictionary<string, string> convertDic)
		{
			// Steps of any other method go to ReturnOriginalMethod with the same number and map.
			if (method.MethodName != MethodName) return ReturnOriginalMethod(objName, method, number, convertDic);

			// Captured first because the no-region branch overwrites OutputObjectName on the
			// passed-in method itself.
			string oriName = method.OutputObjectName; //Name before conversion
			List<ImagingMethod> convertedMethods = new List<ImagingMethod>();
			string referenceRegion = ImageAnalyzingInformation.REFERENCENONE;
			double boundaryDistance = 1;

			// The table is rebuilt for every parameter. An unknown name throws
			// KeyNotFoundException, and a wrongly typed value throws InvalidCastException. Missing
			// parameters keep the defaults above.
			foreach (var param in method.ParameterList)
			{
				var table = new Dictionary<string, Action<IValueData>>()
				{
					{ "referenceRegion", (item) =>{ referenceRegion = (string)item.ValueObj; }},
					{ "boundaryDistance", (item) =>{ boundaryDistance= (double)item.ValueObj; }}
				};
				table[param.Name](param);
			}

			// Without a region the method stays one step and is only renamed to its position, e.g.
			// objName[2]PseudoMembrane for number 2.
			if (referenceRegion == null || referenceRegion == ImageAnalyzingInformation.REFERENCENONE)
			{
				method.OutputObjectName = objName + "[" + number + "]" + method.MethodName.ToString();
				if (oriName != method.OutputObjectName && convertDic != null)
				{
					// Dictionary.Add throws if the same original name is converted twice into one
					// map.
					convertDic.Add(oriName, method.OutputObjectName);
				}
				return new List<ImagingMethod>() { method };
			}

			// Steps are numbered consecutively from number. For number 1: [1]CreateCellMask,
			// [2]Filling, [3]ExpandArea, [4]Subtraction. This first step reads PREVIOUSOUTPUT, the
			// output of whatever precedes it.
			convertedMethods.Add(new ImagingMethod()
			{
				MethodName = AnalysisMethodName.CreateCellMask,
				MethodType = AnalysisMethodType.HighFunc,
				OutputObjectName = objName + "[" + (number + convertedMethods.Count) + "]" + AnalysisMethodName.CreateCellMask.ToString(),
				ParameterList = new List<IValueData>() {
						new ValueData<string>(){ Name = "src", Value = ImageAnalyzingInformation.PREVIOUSOUTPUT},
						new ValueData<double>() { Name = "threshold", Value = 65535 }
				}
			});

			convertedMethods.Add(new ImagingMethod()
			{
				MethodName = AnalysisMethodName.Filling,
				MethodType = AnalysisMethodType.Filter,
				OutputObjectName = objName + "[" + (number + convertedMethods.Count) + "]" + AnalysisMethodName.Filling.ToString(),
				ParameterList = new List<IValueData>() {
						new ValueData<string>(){ Name = "src", Value = ImageAnalyzingInformation.PREVIOUSOUTPUT},
				}
			});

			// The size is twice boundaryDistance: the default 1 gives 2.
			convertedMethods.Add(new ImagingMethod()
			{
				MethodName = AnalysisMethodName.ExpandArea,
				MethodType = AnalysisMethodType.Mask,
				OutputObjectName = objName + "[" + (number + convertedMethods.Count) + "]" + AnalysisMethodName.ExpandArea.ToString(),
				ParameterList = new List<IValueData>() {
						new ValueData<string>(){ Name = "src", Value = referenceRegion},
						new ValueData<double>() { Name = "size", Value = boundaryDistance*2 },
				}
			});

			// subImage is PREVIOUSOUTPUT, the ExpandArea result, so ExpandArea must stay directly
			// before this step.
			convertedMethods.Add(new ImagingMethod()
			{
				MethodName = AnalysisMethodName.Subtraction,
				MethodType = AnalysisMethodType.Mask,
				OutputObjectName = objName + "[" + (number + convertedMethods.Count) + "]" + AnalysisMethodName.Subtraction.ToString(),
				ParameterList = new List<IValueData>() {
						new ValueData<string>(){ Name = "src", Value = referenceRegion},
						new ValueData<string>() { Name = "subImage", Value = ImageAnalyzingInformation.PREVIOUSOUTPUT},
				}
			});
			// The original name maps to the last step's output, which holds the result of the
			// whole chain.
			string lastName = convertedMethods[convertedMethods.Count - 1].OutputObjectName;
			if (oriName != lastName && convertDic != null)
			{
				convertDic.Add(oriName, lastName);
			}
			return convertedMethods;
		}
	
	}
}
