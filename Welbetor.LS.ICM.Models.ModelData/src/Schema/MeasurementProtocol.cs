/*
 * Holds one measurement protocol and converts it to and from XML in the ICMSchemaUtil namespace.
 * Load reads a file with ICMSchemaUtil.Load and passes it to GetInstance, which starts from a
 * fresh instance and then overwrites every section from the matching child element. Save first
 * stamps the current structure version, then writes the output of GetElement, then copies the XSLT
 * and CSS files from the executable's folder to the target folder. Sub-protocols are optional and
 * stay null when their element is absent. The post-process list is rebuilt entry by entry through
 * PostProcess.GetInstance. Clone returns an independent deep copy, while ReferClone returns a
 * shallow copy that shares every sub-object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class MeasurementProtocol : ICloneable
    {
        public const string Element_Name = "MeasurementProtocol";
        public const string PostProcessList_Element_Name = "PostProcessList";
        public const string File_Name = "MeasurementProtocol.xml";
        /// <summary>
        /// GetFileNameFromProtocolInformation treats this value as "no custom name", the same as a
        /// null or empty name. ResetProtocolName writes it back to return to that state.
        /// </summary>
        public const string DefFile_Name = "MeasurementProtocol";
        public const string File_Extension = ".xml";

        /// <summary>
        /// Genba/Precise計測手順書の拡張子
        /// </summary>
        public const string TemplateProtocolFileExtention = ".tpr.xml";

        /// <summary>
        /// This is static, so the value is shared by every instance in the process. Save(path)
        /// reads it to decide whether the AnalysisProtocol element is written.
        /// </summary>
        public static bool IsOutpuAnalysisProtocolElement { get; set; } = true;

        /// <summary>
        /// The constructor and Save both write this value, so every newly created or saved protocol
        /// carries structure version "4.0".
        /// </summary>
        public const string Struct_Version = Struct_Version4;
        public const string Struct_Version4 = "4.0";
        public const string Struct_Version3 = "3.0";
        public const string Struct_Version2 = "2.0";
        public const string Struct_Version1 = "1.0";
        public const string Current_Version = "1.0";

        private string structVersion;
        public string StructVersion { get { return structVersion; } set { structVersion = value; } }

        /// <summary>
        /// Starts as true, which matches the reader's default for files that have no IsValid
        /// attribute.
        /// </summary>
        private bool isValid = true;
        public bool IsValid { get { return isValid; } set { isValid = value; } }

        FileInformation protocolInformation;
        public FileInformation ProtocolInformation { get { return protocolInformation; } set { protocolInformation = value; } }
        MeasurementTarget measurementTarget;
        public MeasurementTarget MeasurementTarget { get { return measurementTarget; } set { measurementTarget = value; } }
        CellSamplingProtocol cellSamplingProtocol;
        public CellSamplingProtocol CellSamplingProtocol
        {
            get
            {
                return cellSamplingProtocol;
            }
            set
            {
                cellSamplingProtocol = value;
            }
        }

        CellSamplingTarget cellSamplingTarget;
        public CellSamplingTarget CellSamplingTarget
        {
            get
            {
                return cellSamplingTarget;
            }
            set
            {
                cellSamplingTarget = value;
            }
        }

        ImagingProtocol imagingProtocol;
        public ImagingProtocol ImagingProtocol { get { return imagingProtocol; } set { imagingProtocol = value; } }

        AnalysisProtocol analysisProtocol;
        public AnalysisProtocol AnalysisProtocol { get { return analysisProtocol; } set { analysisProtocol = value; } }

        /// <summary>
        /// GateAnalysisProtocol
        /// </summary>
        private GateAnalysisProtocol gateAnalysisProtocol;
        /// <summary>
        /// GateAnalysisProtocol
        /// </summary>
        public GateAnalysisProtocol GateAnalysisProtocol
        {
            get
            {
                return gateAnalysisProtocol;
            }
            set
            {
                gateAnalysisProtocol = value;
            }
        }

        PostProcessList postProcessList;
        public PostProcessList PostProcessList { get { return postProcessList; } set { postProcessList = value; } }

        /// <summary>
        /// GetInstance also runs this constructor, but SetValuesFromXElement then replaces both
        /// values set here with the ones read from the file.
        /// </summary>
        public MeasurementProtocol()
        {
            structVersion = Struct_Version;
            // The default name is "Protocol_" followed by the local time in yyyy-MM-dd_HHmmss
            // form. That name is not DefFile_Name, so GetFileNameFromProtocolInformation uses it
            // as the file name.
            ProtocolInformation = new FileInformation()
            {
                Name = "Protocol_" + DateTimeOffset.Now.ToString("yyyy-MM-dd_HHmmss"),
                Version = "1.0",
                CreateTime = DateTimeOffset.Now,
                CreateUser = Environment.UserName
            };
        }

        /// <summary>
        /// Example: a null, empty or "MeasurementProtocol" name with isAddingExtension true gives
        /// "MeasurementProtocol.xml". With isAddingDateTimeAtDefFile also true, it gives the local
        /// time as yyyyMMdd_HHmmss, then "_MeasurementProtocol.xml". A name "Run1" gives
        /// "Run1.xml", and "Run1.xml" stays unchanged.
        /// </summary>
        public string GetFileNameFromProtocolInformation(bool isAddingExtension, bool isAddingDateTimeAtDefFile = false)
        {
            string fileName;
            if (string.IsNullOrEmpty(ProtocolInformation?.Name) || ProtocolInformation?.Name == DefFile_Name)
            {
                fileName = isAddingDateTimeAtDefFile ? DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + DefFile_Name : DefFile_Name;
            }
            else
            {
                fileName = ProtocolInformation.Name;
            }

            // EndsWith is case-sensitive here, so a name ending in ".XML" still gets ".xml"
            // appended.
            if (isAddingExtension && !fileName.EndsWith(File_Extension))
            {
                fileName += File_Extension;
            }

            return fileName;
        }
        /// <summary>
        /// After this call, GetFileNameFromProtocolInformation takes its default-name branch. If
        /// ProtocolInformation is null, nothing changes.
        /// </summary>
        public void ResetProtocolName()
        {
            if (ProtocolInformation != null)
            {
                ProtocolInformation.Name = DefFile_Name;
            }
        }

        /// <summary>
        /// CP解析処理リスト取得
        /// </summary>
        /// <returns></returns>
        public List<CellPathfinderPostProcess> GetCellPathfinderAnalysisWithProcess()
        {
            // A missing list yields an empty list rather than null, so callers can enumerate the
            // result directly.
            if (this.PostProcessList == null)
            {
                return new List<CellPathfinderPostProcess>();
            }
            else
            {
                // Only entries with IsValid set are kept, and the as-cast turns each kept entry
                // into the concrete type.
                return this.PostProcessList
                   .GetPostProcess(typeof(CellPathfinderPostProcess))
                   .Where(job => job.IsValid)
                   .Select(job => job as CellPathfinderPostProcess)
                   .ToList();
            }
        }

        /// <summary>
        /// CVPP処理リスト取得
        /// </summary>
        /// <param name="useAnalysis"></param>
        /// <returns></returns>
        public List<CVPPPostProcess> GetCVPPPostProcess(bool useAnalysis = false)
        {
            if (this.PostProcessList == null)
            {
                return new List<CVPPPostProcess>();
            }
            else
            {
                // With useAnalysis false, every valid CVPP entry is returned. With useAnalysis
                // true, a valid entry whose ToAnalysis is false is also dropped.
                return this.PostProcessList
                   .GetPostProcess(typeof(CVPPPostProcess))
                   .Where(job => job.IsValid && (useAnalysis ? (job as CVPPPostProcess).ToAnalysis : true))
                   .Select(job => job as CVPPPostProcess)
                   .ToList();
            }
        }
        #region XMLシリアライズに関する記述
        /// <summary>
        /// When a postProcessFunc is given, its return value is what the caller receives, so it may
        /// replace the loaded instance entirely.
        /// </summary>
        public static MeasurementProtocol Load(string path, Func<MeasurementProtocol, MeasurementProtocol> postProcessFunc = null)
        {
            XElement element = ICMSchemaUtil.Load(path);
            if (postProcessFunc != null)
            {
                var protocol = postProcessFunc(GetInstance(element));
                return protocol;
            }
            else
            {
                return GetInstance(element);
            }
        }
        /// <summary>
        /// Only the MeasurementTarget child is parsed; the rest of the protocol file is ignored.
        /// The method returns null when that child is absent.
        /// </summary>
        public static MeasurementTarget LoadMeasurementTargetOnly(string path)
        {
            XElement element = ICMSchemaUtil.Load(path);
            var targetElement = element.Element(ICMSchemaUtil.NS + "MeasurementTarget");
            if (targetElement == null) { return null; }

            var target = Schema.MeasurementTarget.GetInstance(targetElement);
            return target;
        }
        public void Save(string path)
        {
            Save(path, IsOutpuAnalysisProtocolElement);
        }
        /// <summary>
        /// Side effect: StructVersion on this instance is overwritten as well, so an object loaded
        /// from an older structure version reports "4.0" after saving.
        /// </summary>
        public void Save(string path, bool isOutpuAnalysisProtocolElement)
        {
            // structVersion属性値を更新
            StructVersion = Struct_Version;

            var element = GetElement(isOutpuAnalysisProtocolElement);
            ICMSchemaUtil.Save(path, element, typeof(MeasurementProtocol).Name);
            // Element 0 of the command-line arguments is the program path, so the stylesheets are
            // copied from the folder that contains the executable into the folder of the saved
            // file.
            var ini = System.IO.Path.GetDirectoryName(System.Environment.GetCommandLineArgs()[0]);
            var dst = Path.GetDirectoryName(path);
            Serializer<MeasurementProtocol>.CopyXsltCss(ini, dst);
        }
        /// <summary>
        /// XElementから生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MeasurementProtocol GetInstance(XElement element)
        {
            // Constructing first gives defaults that only hold until SetValuesFromXElement assigns
            // every property.
            MeasurementProtocol protocolBase = new MeasurementProtocol();
            protocolBase.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return protocolBase;
        }
        /// <summary>
        /// XElement出力
        /// </summary>
        /// <returns></returns>
        public XElement GetElement(bool isOutpuAnalysisProtocolElement)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element =
                new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            element.SetAttributeValue(ns + "IsValid", IsValid);
            // ProtocolInformation is used without a null check, so it must be set before this
            // call; the constructor and the reader both assign it.
            element.Add(ProtocolInformation.GetElement("ProtocolInformation"));

            // Each optional section is written only when set. The reader finds sections by name,
            // so the order here affects only the layout of the file.
            if (MeasurementTarget != null)
            {
                element.Add(MeasurementTarget.GetElement());
            }

            if (ImagingProtocol != null)
            {
                element.Add(ImagingProtocol.GetElement());
            }

            // When the flag is false, AnalysisProtocol is left out even if it is set, and a later
            // load then yields a null AnalysisProtocol.
            if (isOutpuAnalysisProtocolElement)
            {
                // 解析プロトコルElementがFalseならelementを作らない（従来作りっぱなしだった）
                if (AnalysisProtocol != null)
                {
                    element.Add(AnalysisProtocol.GetElement());
                }
            }

            if (GateAnalysisProtocol != null)
            {
                element.Add(GateAnalysisProtocol.GetElement());
            }

            if (PostProcessList != null)
            {
                element.Add(GetElementPostProcessList());
            }

            if (CellSamplingProtocol != null)
            {
                element.Add(CellSamplingProtocol.GetElement());
            }

            if (CellSamplingTarget != null)
            {
                element.Add(CellSamplingTarget.GetElement());
            }

            return element;
        }
        /// <summary>
        /// XElementから読み込み
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Attribute
            StructVersion = (String)element.Attribute(ns + "StructVersion");
            XAttribute isValidAttribute = element.Attribute(ns + "IsValid");
            // The explicit Boolean cast parses the attribute text; when the attribute is missing,
            // the value falls back to true.
            IsValid = isValidAttribute != null ? (Boolean)isValidAttribute : true;

            // Element
            ProtocolInformation = FileInformation.GetInstance(element.Element(ns + "ProtocolInformation"));

            // Every section below is assigned even when its element is missing, which replaces any
            // earlier value with null.
            XElement MeasurementTargetElement = element.Element(ns + "MeasurementTarget");
            MeasurementTarget = MeasurementTargetElement != null ? (Schema.MeasurementTarget.GetInstance(MeasurementTargetElement)) : null;

            XElement ImagingProtocolElement = element.Element(ns + "ImagingProtocol");
            ImagingProtocol = ImagingProtocolElement != null ? (Schema.ImagingProtocol.GetInstance(ImagingProtocolElement)) : null;

            XElement AnalysisProtocolElement = element.Element(ns + "AnalysisProtocol");
            AnalysisProtocol = AnalysisProtocolElement != null ? (Schema.AnalysisProtocol.GetInstance(AnalysisProtocolElement)) : null;

            //GateAnalysisProtocol※互換性考慮でProtocolにもそのまま搭載しておく。
            XElement GateAnalysisProtocolElement = element.Element(ns + "GateAnalysisProtocol");
            GateAnalysisProtocol = GateAnalysisProtocolElement != null ? (Schema.GateAnalysisProtocol.GetInstance(GateAnalysisProtocolElement)) : null;

            XElement PostProcessListElement = element.Element(ns + PostProcessList_Element_Name);
            PostProcessList = PostProcessListElement != null ? (GetInstancePostProcessList(PostProcessListElement)) : null;

            XElement CellSamplingProtocolElement = element.Element(ns + "CellSamplingProtocol");
            CellSamplingProtocol = CellSamplingProtocolElement != null ? (Schema.CellSamplingProtocol.GetInstance(CellSamplingProtocolElement)) : null;

            XElement CellSamplingTargetElement = element.Element(ns + "CellSamplingTarget");
            CellSamplingTarget = CellSamplingTargetElement != null ? (Schema.CellSamplingTarget.GetInstance(CellSamplingTargetElement)) : null;
        }
        /// <summary>
        /// Each entry writes its own element through its GetElement. GetInstancePostProcessList
        /// later maps those element names back to concrete types.
        /// </summary>
        private XElement GetElementPostProcessList()
        {
            XElement element =
                new XElement(ICMSchemaUtil.NS + PostProcessList_Element_Name);

            for (int i = 0; i < this.PostProcessList.Count; i++)
            {
                element.Add(this.PostProcessList[i].GetElement());
            }
            return element;
        }
        /// <summary>
        /// Children are read in document order, whatever their names. Each child goes to
        /// PostProcess.GetInstance, and its return value is added to the list as is.
        /// </summary>
        private static PostProcessList GetInstancePostProcessList(XElement element)
        {
            PostProcessList resultList = new PostProcessList();
            foreach (var item in element.Elements())
            {
                resultList.Add(PostProcess.GetInstance(item));
            }
            return resultList;
        }
        #endregion
        #region ICloneableメンバ
        public object Clone()
        {
            // MemberwiseClone copies the fields first; the sub-objects are then replaced with
            // their own clones.
            MeasurementProtocol newProtocol = this.MemberwiseClone() as MeasurementProtocol;
            newProtocol.ProtocolInformation = ProtocolInformation == null ? null : ProtocolInformation.Clone() as FileInformation;
            newProtocol.MeasurementTarget = MeasurementTarget == null ? null : MeasurementTarget.Clone() as MeasurementTarget;
            newProtocol.ImagingProtocol = ImagingProtocol == null ? null : ImagingProtocol.Clone() as ImagingProtocol;
            newProtocol.AnalysisProtocol = AnalysisProtocol == null ? null : AnalysisProtocol.Clone() as AnalysisProtocol;
            newProtocol.GateAnalysisProtocol = GateAnalysisProtocol == null ? null : GateAnalysisProtocol.Clone() as GateAnalysisProtocol;
            newProtocol.CellSamplingProtocol = CellSamplingProtocol == null ? null : CellSamplingProtocol.Clone() as CellSamplingProtocol;
            newProtocol.CellSamplingTarget = CellSamplingTarget == null ? null : CellSamplingTarget.Clone() as CellSamplingTarget;
            
            // When the source list is null, the memberwise copy already holds null. Otherwise a
            // new list is filled with clones, so that editing an entry in the copy leaves the
            // original unchanged.
            if (PostProcessList != null)
            {
                newProtocol.PostProcessList = new PostProcessList();
                foreach (PostProcess item in PostProcessList)
                {
                    newProtocol.PostProcessList.Add(item.Clone() as PostProcess);
                }
            }
            return newProtocol;
        }

        /// <summary>
        /// Every sub-object, including ProtocolInformation and PostProcessList, is the same
        /// instance as in the original. A change made through either object is therefore visible
        /// through both.
        /// </summary>
        public object ReferClone()
        {
            MeasurementProtocol newProtocol = this.MemberwiseClone() as MeasurementProtocol;
            return newProtocol;
        }
        #endregion
    }
}
