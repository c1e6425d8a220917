/*
 * Holds image-correction, analysis, output-folder and disk-space options together with a device
 * list. They are written as attributes of one XML element, with the device list as a child
 * element. SetValuesFromXElement reads the same attribute names back, and GetDefaultValue supplies
 * the starting values used when nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
	[Serializable]
	public class ConditionParameter
	{
		public static readonly string Schema_Name = "ConditionParameter";

		private bool validCorrectImage;
		private string correctionImageToolPath;
		private bool validToAnalysis;
		private bool removeOutputFolder_CopyMode;
		private bool checkDiskSpace;
		private int diskMarginMB;
		private AnalysisDeviceList analysisDevices;

		public bool ValidCorrectImage
		{
			get { return validCorrectImage; }
			set { validCorrectImage = value; }
		}

		public string CorrectionImageToolPath
		{
			get { return correctionImageToolPath; }
			set { correctionImageToolPath = value; }
		}

		public bool ValidToAnalysis
		{
			get { return validToAnalysis; }
			set { validToAnalysis = value; }
		}

		public bool RemoveOutputFolder_CopyMode
		{
			get { return removeOutputFolder_CopyMode; }
			set { removeOutputFolder_CopyMode = value; }
		}

		public bool CheckDiskSpace
		{
			get { return checkDiskSpace; }
			set { checkDiskSpace = value; }
		}

		public int DiskMarginMB
		{
			get { return diskMarginMB; }
			set { diskMarginMB = value; }
		}


		public AnalysisDeviceList AnalysisDevices
		{
			get { return analysisDevices; }
			set { analysisDevices = value; }
		}

		public XElement GetElement(XNamespace ns)
		{
			XElement element = new XElement(ns + Schema_Name);
			// SetAttributeValue drops null strings, so a null CorrectionImageToolPath yields no
			// attribute and reads back as null; the booleans and the integer are written in XML
			// text form that the casts below parse.
			element.SetAttributeValue(ns + "ValidCorrectImage", ValidCorrectImage);
			element.SetAttributeValue(ns + "CorrectionImageToolPath", CorrectionImageToolPath);
			element.SetAttributeValue(ns + "ValidToAnalysis", ValidToAnalysis);
			element.SetAttributeValue(ns + "RemoveOutputFolder_CopyMode", RemoveOutputFolder_CopyMode);
			element.SetAttributeValue(ns + "CheckDiskSpace", CheckDiskSpace);
			element.SetAttributeValue(ns + "DiskMarginMB", DiskMarginMB);
			// AnalysisDevices must be set before this call; GetDefaultValue and
			// SetValuesFromXElement both assign it.
			element.Add(AnalysisDevices.GetElement(ns));
			return element;
		}

		public void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// The bool and int casts throw when their attribute is absent, so these five
			// attributes must be present; only the string path may be missing.
			this.ValidCorrectImage = (bool)element.Attribute(ns + "ValidCorrectImage");
			this.CorrectionImageToolPath = (string)element.Attribute(ns + "CorrectionImageToolPath");
			this.ValidToAnalysis = (bool)element.Attribute(ns + "ValidToAnalysis");
			this.RemoveOutputFolder_CopyMode = (bool)element.Attribute(ns + "RemoveOutputFolder_CopyMode");
			this.CheckDiskSpace = (bool)element.Attribute(ns + "CheckDiskSpace");
			this.DiskMarginMB = (int)element.Attribute(ns + "DiskMarginMB");

			// A missing device-list child is tolerated: a new list object is still created and
			// given an empty device list, so AnalysisDevices is not left null after loading.
			XElement e = element.Element(ns + AnalysisDeviceList.Schema_Name);
			this.AnalysisDevices = new AnalysisDeviceList();
			if (null != e)
			{
				this.AnalysisDevices.SetValuesFromXElement(e, ns);
			}
			else
			{
				this.AnalysisDevices.DeviceList = new List<AnalysisDevice>();
			}
		}

		public static ConditionParameter GetDefaultValue()
		{
			ConditionParameter parameter = new ConditionParameter();
			parameter.ValidCorrectImage = false;
			parameter.CorrectionImageToolPath = "";
			parameter.ValidToAnalysis = false;
			parameter.RemoveOutputFolder_CopyMode = true;
			parameter.CheckDiskSpace = true;
			// 5 * 1024 gives a margin of 5120 megabytes.
			parameter.DiskMarginMB = 5 * 1024;
			parameter.AnalysisDevices = AnalysisDeviceList.GetDefaultValue();
			return parameter;
		}
	}
}
