/*
 * Holds one measurement protocol as a tree of objects and moves it to and from XML. Load reads a
 * file through ICMSchemaUtil, and GetInstance with SetValuesFromXElement rebuilds each optional
 * section from its child element. GetElement and Save write the sections back in the same
 * namespace. A section that is null is left out when writing and comes back as null when reading,
 * so a protocol without, for example, a GateAnalysisProtocol keeps that shape through a save and
 * load. Clone copies every nested section, while ReferClone shares them with the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// プロトコル定義。
	/// </summary>
	[Serializable]
    public class MeasurementProtocol : ICloneable
    {
		// Elemet's Attribute Key.
		public const string Element_Name = "MeasurementProtocol";
        public const string PostProcessList_Element_Name = "PostProcessList";

		// Protocol File name.
		public const string File_Name = "MeasurementProtocol.xml";
		public const string DefFile_Name = "MeasurementProtocol";	// テンプレートファイル参照時に使用
		public const string TemplateProtocolFileExtention = ".tpr.xml";

		// StructVersion.
		public const string Struct_Version = "4.0";
		public const string Struct_Version4 = "4.0";    // protocl Vesion 4.0
        public const string Struct_Version3 = "3.0";
        public const string Struct_Version2 = "2.0";
		public const string Struct_Version1 = "1.0";
		/// <summary>
		/// Current_Version is the value the constructor puts into ProtocolInformation.Version. It
		/// is separate from the struct version stamped on the root element.
		/// </summary>
		public const string Current_Version = "1.0";

		private string structVersion;
		private FileInformation protocolInformation;
		private MeasurementTarget measurementTarget;
		private ImagingProtocol imagingProtocol;
		private AnalysisProtocol analysisProtocol;
		private GateAnalysisProtocol gateAnalysisProtocol;
        private List<PostProcess> postProcessList;
        /// <summary>
        /// The field starts true, and reading a file with no IsValid attribute also sets true, so
        /// only an explicit false marks a protocol as unusable.
        /// </summary>
        private bool isValid = true;		// 使用可能なプロトコルか

		public MeasurementProtocol()
		{
			this.structVersion = Struct_Version;
            // A new protocol gets a generated name of the form Protocol_yyyy-MM-dd_HHmmss from the
            // local time, and the current user as its creator. Loading replaces all of this with
            // what the file holds.
            this.ProtocolInformation = new FileInformation {
				Name = "Protocol_" + DateTimeOffset.Now.ToString("yyyy-MM-dd_HHmmss"),
				Version = Current_Version,
				CreateTime = DateTimeOffset.Now,
				CreateUser = Environment.UserName,
			};
		}

		/// <summary>
		/// プロトコルバージョン。
		/// </summary>
		public string StructVersion
		{
			get { return this.structVersion; }
			set { this.structVersion = value; }
		}

		/// <summary>
		/// プロトコルが使用可能かどうか
		/// </summary>
		public bool IsValid
		{
            get { return this.isValid; }
            set { this.isValid = value; }
        }

		/// <summary>
		/// プロトコルファイル情報。
		/// </summary>
		public FileInformation ProtocolInformation
        {
			get { return this.protocolInformation; }
			set { this.protocolInformation = value; }
		}

		/// <summary>
		/// 測定対象.
		/// </summary>
		public MeasurementTarget MeasurementTarget
		{
			get { return this.measurementTarget; }
            set { this.measurementTarget = value; }
		}

		/// <summary>
		/// 撮影設定定義。
		/// </summary>
		public ImagingProtocol ImagingProtocol
		{
			get { return this.imagingProtocol; }
			set { this.imagingProtocol = value; }
		}

		/// <summary>
		/// 測定設定定義。
		/// </summary>
		public AnalysisProtocol AnalysisProtocol
		{
			get { return this.analysisProtocol; }
            set { this.analysisProtocol = value; }
		}

		/// <summary>
		/// 同時数取得の測定設定定義。
		/// </summary>
		public GateAnalysisProtocol GateAnalysisProtocol
		{
			get { return this.gateAnalysisProtocol; }
			set { this.gateAnalysisProtocol = value; }
		}

        /// <summary>
        /// A null list means no PostProcessList element is written. An empty list still writes an
        /// empty PostProcessList element, so null and empty stay distinct through a save and load.
        /// </summary>
        public List<PostProcess> PostProcessList
        {
            get { return this.postProcessList; }
            set { this.postProcessList = value; }
        }

        /// <summary>
        /// ファイルからクラスを構築
        /// </summary>
        /// <param name="path"></param>
        /// <param name="postProcessFunc">プロトコルファイル読み込み後に呼ばれる後処理</param>
        /// <returns></returns>
		public static MeasurementProtocol Load(string path, Func<MeasurementProtocol, MeasurementProtocol> postProcessFunc = null)
		{
            XElement element = ICMSchemaUtil.Load(path);

            // The callback receives the freshly built protocol, and its return value is what Load
            // returns, so it may hand back a different instance. Without a callback, the built
            // instance is returned as it is.
            if (postProcessFunc != null)
                return postProcessFunc(GetInstance(element));
 
			return GetInstance(element);
		}

        /// <summary>
        /// ファイルから"MeasurementTarget"要素のみを構築する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static MeasurementTarget LoadMeasurementTargetOnly(string path)
        {
            XElement element = ICMSchemaUtil.Load(path);
            // The whole file is read, but only the MeasurementTarget child is built. The result is
            // null when the root has no such element.
            XElement measurementTargetEelemnt = element.Element(ICMSchemaUtil.NS + MeasurementTarget.Element_Name);

            if (measurementTargetEelemnt != null)
                return MeasurementTarget.GetInstance(measurementTargetEelemnt);

            return null;
        }

        /// <summary>
        /// ファイルに保存
        /// </summary>
        /// <param name="path"></param>
		public void Save(string path)
		{
            // Every save stamps struct version "4.0", so a protocol loaded with an older
            // StructVersion is written as 4.0, and this instance also keeps 4.0 afterwards.
            this.StructVersion = "4.0";

			ICMSchemaUtil.Save(path, this.GetElement(), typeof(MeasurementProtocol).Name);

			// The executable's folder comes from the first command-line argument and the
			// protocol's folder comes from path. Both go to CopyXsltCss only after the XML has
			// been written.
			string dir = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
			string protocol = Path.GetDirectoryName(path);
            Serializer<MeasurementProtocol>.CopyXsltCss(dir, protocol);
		}

        public static MeasurementProtocol GetInstance(XElement element)
        {
            // Starting from a default-constructed protocol means the generated name and creation
            // time are overwritten by whatever FileInformation.GetInstance builds from the
            // element.
            MeasurementProtocol instance = new MeasurementProtocol();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            element.SetAttributeValue(ns + "IsValid", this.IsValid);

            // ProtocolInformation is written without a null check, so it must be set. The
            // constructor provides one, and reading replaces it.
            element.Add(this.ProtocolInformation.GetElement("ProtocolInformation"));

            if (this.MeasurementTarget != null)
                element.Add(this.MeasurementTarget.GetElement());

			if (this.ImagingProtocol != null)
                element.Add(this.ImagingProtocol.GetElement());

			if (this.AnalysisProtocol != null)
                element.Add(this.AnalysisProtocol.GetElement());

			if (this.GateAnalysisProtocol != null)
                element.Add(this.GateAnalysisProtocol.GetElement());

            if (this.PostProcessList != null) 
                element.Add(GetElementPostProcessList());

            return element;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// The explicit string cast yields null when the attribute is missing, so files without
			// StructVersion load with a null version instead of failing.
			this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            XAttribute isValidAttribute = element.Attribute(ns + "IsValid");
            if (isValidAttribute != null)
            {
                // The bool cast accepts XML boolean text such as true, false, 1 or 0, and throws
                // on anything else.
                this.IsValid = (bool)isValidAttribute;
            }
            else
            {
                this.IsValid = true;
            }

            this.ProtocolInformation = FileInformation.GetInstance(element.Element(ns + "ProtocolInformation"));

            // These literal child names must match the Element_Name each section writes. For
            // example, MeasurementTarget.Element_Name is "MeasurementTarget".
            XElement measurementTargetElement = element.Element(ns + "MeasurementTarget");
            this.MeasurementTarget = measurementTargetElement == null ? null : MeasurementTarget.GetInstance(measurementTargetElement);

			XElement imagingElement = element.Element(ns + "ImagingProtocol");
			this.ImagingProtocol = imagingElement == null ? null : ImagingProtocol.GetInstance(imagingElement);
		
			XElement analysisElement = element.Element(ns + "AnalysisProtocol");
            this.AnalysisProtocol = analysisElement == null ? null : AnalysisProtocol.GetInstance(analysisElement);

			XElement gateElement = element.Element(ns + "GateAnalysisProtocol");
            this.GateAnalysisProtocol = gateElement == null ? null : GateAnalysisProtocol.GetInstance(gateElement);

            XElement postProcessElement = element.Element(ns + PostProcessList_Element_Name);
            this.PostProcessList = postProcessElement == null ? null : GetInstancePostProcessList(postProcessElement);
         }

        private XElement GetElementPostProcessList()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement postProcessListElement = new XElement(ns + PostProcessList_Element_Name);

            for (int i = 0; i < this.PostProcessList.Count; i++)
                postProcessListElement.Add(this.PostProcessList[i].GetElement());

            return postProcessListElement;
        }

        private static List<PostProcess> GetInstancePostProcessList(XElement element)
        {
            List<PostProcess> output = new List<PostProcess>();

            // Every child of PostProcessList becomes a PostProcess whatever its tag name, in
            // document order.
            foreach (XElement cul in element.Elements())
                output.Add(PostProcess.GetInstance(cul));

            return output;
        }
		
		#region ICloneable メンバ

		public object Clone()
		{
			// MemberwiseClone carries over StructVersion and IsValid. Each nested section is then
			// replaced by its own Clone so that edits to the copy do not reach the original. A
			// null PostProcessList stays null in the copy.
			MeasurementProtocol clone = this.MemberwiseClone() as MeasurementProtocol;
            clone.ProtocolInformation = this.ProtocolInformation == null ? null : this.ProtocolInformation.Clone() as FileInformation;
            clone.MeasurementTarget = this.MeasurementTarget == null ? null : this.MeasurementTarget.Clone() as MeasurementTarget;
            clone.ImagingProtocol = this.ImagingProtocol == null ? null : this.ImagingProtocol.Clone() as ImagingProtocol;
            clone.AnalysisProtocol = this.AnalysisProtocol == null ? null : this.AnalysisProtocol.Clone() as AnalysisProtocol;
            clone.GateAnalysisProtocol = this.GateAnalysisProtocol == null ? null : this.GateAnalysisProtocol.Clone() as GateAnalysisProtocol;
            if (this.PostProcessList != null)
            {
                clone.PostProcessList = new List<PostProcess>();
                foreach (PostProcess item in this.PostProcessList)
                {
                    clone.PostProcessList.Add(item.Clone() as PostProcess);
                }
            }
			return clone;
		}

        /// <summary>
        /// プロトコル参照クラスであることを前提に、
        /// クローンを作成する。クローンを作成する対象の要素が、
        /// 新しいオブジェクトではなく、参照を渡すタイプである場合に使用する
        /// </summary>
        /// <returns></returns>
        public object ReferClone()
        {
            // The copy shares every section object and the PostProcessList instance with the
            // original. Changing a section through either one shows in both, and only reassigning
            // a property on one side separates them.
            return this.MemberwiseClone() as MeasurementProtocol;
        }

		#endregion
    }
}
