/*
 * Holds one analysis protocol as a tree of optional settings objects and converts it to and from
 * XML in the PFSchemaUtil namespace. Load reads an element through PFSchemaUtil, and GetInstance
 * builds a blank instance and fills it in SetValuesFromXElement; each child settings type parses
 * its own sub-element with the same GetInstance/SetValuesFromXElement pattern. GetElement walks
 * the same children in a fixed order to write the tree back, and Save and GetString pass that tree
 * to PFSchemaUtil. Clone copies the object and then clones each non-null child, so the copy shares
 * no settings objects with the original.
 */
using System;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable()]
    public class AnalysisProtocol : ICloneable
    {
        //元素名
        public const string Element_Name = "AnalysisProtocol";
        /// <summary>
        /// Constants are resolved at compile time whatever their declaration order, so this
        /// evaluates to "AnalysisProtocol.ptl".
        /// </summary>
        public const string File_Name = "AnalysisProtocol" + File_Extension;

        public const string File_Extension = ".ptl";
        //スキーマバージョン
        public const string Struct_Version = "1.0";
        public const string Struct_Version1 = "1.0";

        public const string Current_Version = "1.0";

        //ファイルメンバ
        private string structVersion;
        /// <summary>
        /// アプリバージョンアップで不整合が発生する場合に使われる、
        /// 不正内容解析用プロトコルのローカル側の is_valid=false とする
        /// </summary>
        private bool isValid = true;
        /// <summary>
        /// Every child from here down except protocolInformation may be null. A null child is
        /// skipped when writing, and it stays null after reading a file that lacks its element.
        /// GetElement needs protocolInformation to be set.
        /// </summary>
        private FileInformation protocolInformation;
        private GatePreviewSetting gatePreviewSetting;
        private PreProcessList preProcessList;
        private AnalysisRangeSetting analysisRangeSetting;
        private ChannelSetting channelSetting;
        private ImagingAnalysisProtocol imagingAnalysisProtocol;
        private PostProcessList postProcessList;

        //プロパティ
        public string StructVersion { get { return structVersion; } set { structVersion = value; } }
        public bool IsValid { get { return this.isValid; } set { this.isValid = value; } }
        public FileInformation ProtocolInformation { get { return protocolInformation; } set { protocolInformation = value; } }
        public GatePreviewSetting GatePreviewSetting { get { return gatePreviewSetting; } set { gatePreviewSetting = value; } }
        public PreProcessList PreProcessList { get { return preProcessList; } set { preProcessList = value; } }
        public AnalysisRangeSetting AnalysisRangeSetting { get { return analysisRangeSetting; } set { analysisRangeSetting = value; } }
        public ChannelSetting ChannelSetting { get { return channelSetting; } set { channelSetting = value; } }
        public ImagingAnalysisProtocol ImagingAnalysisProtocol { get { return imagingAnalysisProtocol; } set { imagingAnalysisProtocol = value; } }
        public PostProcessList PostProcessList { get { return postProcessList; } set { postProcessList = value; } }
        //-----------------------------------------------------
        #region XML変換

        public static AnalysisProtocol Load(string path, Func<AnalysisProtocol, AnalysisProtocol> postProcessFunc = null, bool lightDataMode=false)
        {
            // lightDataMode goes both to PFSchemaUtil.Load and, through GetInstance, to the
            // ImagingAnalysisProtocol subtree, which is the only child here that receives it.
            XElement element = PFSchemaUtil.Load(path, lightDataMode);
            // When a post-processing function is given, Load returns whatever that function
            // returns, which may be a different instance from the one built from the XML.
            if (postProcessFunc != null)
            {
                return postProcessFunc(GetInstance(element, lightDataMode));
            }
            else
            {
                return GetInstance(element, lightDataMode);
            }
        }

        public void Save(string path)
        {
            this.StructVersion = this.StructVersion;
            // Always builds the tree with lightDataMode false, whatever mode the protocol was
            // loaded in; the type name "AnalysisProtocol" is passed alongside the tree.
            PFSchemaUtil.Save(path, GetElement(false), typeof(AnalysisProtocol).Name);
        }

        public string GetString()
        {
            this.StructVersion = this.StructVersion;
            // Builds the same tree as Save but returns it as a string instead of writing a file.
            return PFSchemaUtil.GetString(GetElement(false), typeof(AnalysisProtocol).Name);
        }

        public static AnalysisProtocol GetInstance(XElement element, bool lightDataMode=false)
        {
            AnalysisProtocol instance = new AnalysisProtocol();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return instance;
        }

        public XElement GetElement(bool lightDataMode=false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // A bool is written as "true" or "false", which the explicit bool cast in
            // SetValuesFromXElement reads back.
            element.SetAttributeValue(ns + "IsValid", IsValid);
            // ProtocolInformation is dereferenced without a null check, so it must be set before
            // serializing; it is written under the element name "ProtocolInformation".
            element.Add(ProtocolInformation.GetElement("ProtocolInformation"));
            // The remaining children are emitted in a fixed order: gate preview, pre-process,
            // analysis range, channel, imaging analysis, post-process. SetValuesFromXElement finds
            // them by name rather than by position.
            if (this.GatePreviewSetting != null)
            {
                element.Add(this.GatePreviewSetting.GetElement());
            }
            if (this.PreProcessList != null)
            {
                element.Add(this.PreProcessList.GetElement());
            }
            if (this.AnalysisRangeSetting != null)
            {
                element.Add(this.AnalysisRangeSetting.GetElement());
            }
            if (this.ChannelSetting != null)
            {
                element.Add(this.ChannelSetting.GetElement());
            }
            if (this.ImagingAnalysisProtocol != null)
            {
                // ImagingAnalysisProtocol is the only child that receives lightDataMode when
                // writing.
                element.Add(this.ImagingAnalysisProtocol.GetElement(lightDataMode));
            }
            if (this.PostProcessList != null)
            {
                element.Add(this.PostProcessList.GetElement());
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            // Casting a missing attribute to string yields null. GetElement then writes no
            // StructVersion, because SetAttributeValue with a null value adds nothing.
            StructVersion = (string)element.Attribute(ns + "StructVersion");

            // A missing IsValid attribute is treated as true, matching the field initializer. The
            // explicit bool cast would throw on a null attribute, and it throws FormatException on
            // text other than true, false, 1 or 0.
            XAttribute attrIsValid = element.Attribute(ns + "IsValid");
            if (attrIsValid != null)
            {
                IsValid = (bool)attrIsValid;
            }
            else
            {
                IsValid = true; // default
            }

            // ProtocolInformation is read without a presence check, unlike the children below,
            // which become null when their element is absent.
            this.ProtocolInformation = FileInformation.GetInstance(element.Element(ns + "ProtocolInformation"));
            XElement elementGatePreviewSetting = element.Element(ns + "GatePreviewSetting");
            this.GatePreviewSetting = elementGatePreviewSetting == null ? null : GatePreviewSetting.GetInstance(elementGatePreviewSetting);
            XElement elementPreProcessList = element.Element(ns + "PreProcessList");
            this.PreProcessList = elementPreProcessList == null ? null : Model.PreProcessList.GetInstance(elementPreProcessList);
            // The remaining lookups use each type's Element_Name constant. For the four types
            // defined in these files, that constant is the same name their GetElement writes.
            XElement elementAnalysisRangeSetting = element.Element(ns + AnalysisRangeSetting.Element_Name);
            this.AnalysisRangeSetting = elementAnalysisRangeSetting == null ? null : Model.AnalysisRangeSetting.GetInstance(elementAnalysisRangeSetting);
            XElement elementChannelSetting = element.Element(ns + ChannelSetting.Element_Name);
            this.ChannelSetting = elementChannelSetting == null ? null : Model.ChannelSetting.GetInstance(elementChannelSetting);
            XElement elementImagingAnalysisProtocol = element.Element(ns + ImagingAnalysisProtocol.Element_Name);
            this.ImagingAnalysisProtocol = elementImagingAnalysisProtocol == null ? null : Model.ImagingAnalysisProtocol.GetInstance(elementImagingAnalysisProtocol, lightDataMode);
            XElement elementPostProcessList = element.Element(ns + PostProcessList.Element_Name);
            this.PostProcessList = elementPostProcessList == null ? null : Model.PostProcessList.GetInstance(elementPostProcessList);
            
        }
        #endregion
        //-----------------------------------------------------
        #region ICloneable メンバ

        public object Clone()
        {
            // MemberwiseClone copies StructVersion and IsValid directly and at first shares every
            // child reference. The lines below replace each non-null child with its own clone, so
            // edits to the copy do not reach the original.
            AnalysisProtocol obj = this.MemberwiseClone() as AnalysisProtocol;
            //深いコピーをする処理はここに記載する
            //プロパティ
            obj.ProtocolInformation = this.ProtocolInformation == null ? null : this.ProtocolInformation.Clone() as FileInformation;
            obj.GatePreviewSetting = this.GatePreviewSetting == null ? null : this.GatePreviewSetting.Clone() as GatePreviewSetting;
            obj.PreProcessList = this.PreProcessList == null ? null : this.PreProcessList.Clone() as PreProcessList;
            obj.AnalysisRangeSetting = this.AnalysisRangeSetting == null ? null : this.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
            obj.ChannelSetting = this.ChannelSetting == null ? null : this.ChannelSetting.Clone() as ChannelSetting;
            obj.ImagingAnalysisProtocol = this.ImagingAnalysisProtocol == null ? null : this.ImagingAnalysisProtocol.Clone() as ImagingAnalysisProtocol;
            obj.PostProcessList = this.PostProcessList == null ? null : this.PostProcessList.Clone() as PostProcessList;
            return obj;
        }

        #endregion
    }
}
