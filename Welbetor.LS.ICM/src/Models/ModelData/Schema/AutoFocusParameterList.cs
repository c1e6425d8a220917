/*
 * Reads, writes and builds defaults for one XML document that holds auto-focus settings: file
 * metadata, a limit block, two lists of lens names, and the AutoFocusParameter items, which are
 * the entries of this list itself. Load parses the file through ICMSchemaUtil and hands the root
 * to GetInstance. GetInstance fills a new object through SetValuesFromXElement, and each child
 * type parses its own element. Save stamps FileInformation and then writes the tree built by
 * GetElement. FileInformation, Limit and FirstPeekDetectableLensList must all be set before
 * GetElement runs. GenDefault and GenDefault_CV1000 set them and then collect items by calling
 * static factory methods on AutoFocusParameter through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// AFパラメータ一覧
    /// </summary>
    [Serializable]
    public class AutoFocusParameterList : List<AutoFocusParameter>
    {
        /// <summary>構造バージョン</summary>
        public const string Struct_Version = "1.0";
        /// <summary>現在バージョン</summary>
        public const string Current_Version = "4.0";

        #region XML定義名
        /// <summary>要素名</summary>
        public const string Element_Name = "AutoFocusParameterList";

        /// <summary>AF検出無効レンズ名リスト要素名</summary>
        public const string AFDisableLensNameList_Element_Name = "AFDisableLensNameList";
        /// <summary>AF検出無効レンズ名要素名</summary>
        public const string AFDisableLensNameListItem_Element_Name = "Value";

        /// <summary>First Peek検出可能レンズリスト要素名</summary>
        public const string FirstPeekDetectableLensList_Element_Name = "FirstPeekDetectableLensList";
        /// <summary>First Peek検出可能レンズリスト要素名</summary>
        public const string FirstPeekDetectableLensListItem_Element_Name = "Value";

        /// <summary>ファイル名</summary>
        public const string File_Name = "AutoFocusParameterList.xml";
        #endregion


        /// <summary>構造バージョン</summary>
        private string structVersion;
        /// <summary>構造バージョン</summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        /// <summary>ファイル情報</summary>
        private FileInformation fileInformation;
        /// <summary>ファイル情報</summary>
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        /// <summary>
        /// Written as a child of the root by GetElement and read back from an element named
        /// AutoFocusParameterLimit, so AutoFocusParameterLimit.GetElement must produce that name
        /// for a saved file to load again.
        /// </summary>
        private AutoFocusParameterLimit limit;

        public AutoFocusParameterLimit Limit
        {
            get { return this.limit; }
            set { this.limit = value; }
        }


        /// <summary>
        /// AF検出無効レンズ名リスト
        /// </summary>
        private List<string> afDisableLensNameList = new List<string>();
        /// <summary>
        /// AF検出無効レンズ名リスト
        /// </summary>
        public List<string> AFDisableLensNameList
        {
            get { return this.afDisableLensNameList; }
            set { this.afDisableLensNameList = value; }
        }

        /// <summary>
        /// Unlike afDisableLensNameList, this field has no initializer and stays null until it is
        /// assigned. GetElement iterates it, so it must be set first, as SetValuesFromXElement and
        /// both default factories do.
        /// </summary>
        private List<string> firstPeekDetectableLensList;

        public List<string> FirstPeekDetectableLensList
        {
            get { return this.firstPeekDetectableLensList; }
            set { this.firstPeekDetectableLensList = value; }
        }


        /// <summary>
        /// AutoFocusParameterList 型のオブジェクトを生成する。
        /// </summary>
        public AutoFocusParameterList()
        {
            // 構造バージョン
            this.StructVersion = AutoFocusParameterList.Struct_Version;
        }


        /// <summary>
        /// ファイルよりAutoFocusParameterList型のオブジェクトを生成する
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>AutoFocusParameterList型のオブジェクト</returns>
        public static AutoFocusParameterList Load(string path)
        {
            // The whole object comes from the parsed root element, so the file's root must be the
            // element GetElement writes.
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// AutoFocusParameterList型のオブジェクトをファイルへ保存する
        /// </summary>
        /// <param name="path">パス</param>
        public void Save(string path)
        {
            // ファイルが存在しない場合のみ設定する
            if (!File.Exists(path))
            {
                // The creation stamp is written only when no file exists at the path yet, so
                // re-saving over an existing file keeps the creation time and user already held in
                // FileInformation.
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }

            // The update stamp is refreshed on every save and set before GetElement runs, so the
            // written file always carries the time and user of this save.
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// XElement情報から、AutoFocusParameterList型のオブジェクトを生成する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>AutoFocusParameterList型のオブジェクト</returns>
        public static AutoFocusParameterList GetInstance(XElement element)
        {
            // The constructor first sets StructVersion to Struct_Version. SetValuesFromXElement
            // then overwrites it with the file's attribute, which becomes null if the attribute is
            // missing.
            var ret = new AutoFocusParameterList();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }


        /// <summary>
        /// 自分自身をXElementにして返す。
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + AutoFocusParameterList.Element_Name);

            // The fixed children come first and the parameter items follow them. Reading finds
            // each fixed child by name and picks out items by element name, so their position does
            // not matter on load.
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);                                    // xml:構造化バージョン
            element.Add(FileInformation.GetElement("FileInformation"));// xml:ファイル情報
            element.Add(Limit.GetElement());                                                // xml:AF制限情報
            element.Add(GetElementAFDisableLensNameList());                                 // xml:AF検出無効レンズ名リスト
            element.Add(GetElementFirstPeekDetectableLensList());                                 // xml:First Peek検出可能レンズリスト

            // Items are written in list order and read back in document order, so a save and load
            // round trip keeps the order of the list.
            for (int i = 0; i < this.Count; i++)
            {
                element.Add(this[i].GetElement());
            }

            return element;
        }

        /// <summary>
        /// XElement情報から、自身情報を設定する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string cast returns null for a missing attribute. The other children are
            // required: if FileInformation, the limit or either lens-list element is missing, a
            // null element reaches the child parser.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.Limit = AutoFocusParameterLimit.GetInstance(element.Element(ns + "AutoFocusParameterLimit"));

            this.AFDisableLensNameList = GetInstanceAFDisableLensNameList(element.Element(ns + AutoFocusParameterList.AFDisableLensNameList_Element_Name));
            this.FirstPeekDetectableLensList = GetInstanceFirstPeekDetectableLensList(element.Element(ns + AutoFocusParameterList.FirstPeekDetectableLensList_Element_Name));

            // Only children named AutoFocusParameter in the schema namespace become items. The
            // round trip depends on AutoFocusParameter.GetElement producing that name.
            foreach (XElement itemElement in element.Elements(ns + "AutoFocusParameter"))
            {
                this.Add(AutoFocusParameter.GetInstance(itemElement));
            }
        }

        /// <summary>
        /// AF検出無効レンズ名リストからXElementを生成する。
        /// </summary>
        /// <returns>XElement</returns>
        private XElement GetElementAFDisableLensNameList()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            // Each name becomes its own Value child in list order, so a two-name list gives a
            // wrapper holding two Value elements. An empty list still writes an empty wrapper.
            XElement parentLester = new XElement(ns + AutoFocusParameterList.AFDisableLensNameList_Element_Name);
            for (int i = 0; i < this.AFDisableLensNameList.Count; ++i)
            {
                parentLester.Add(new XElement(ns + AutoFocusParameterList.AFDisableLensNameListItem_Element_Name, AFDisableLensNameList[i]));
            }

            return parentLester;
        }

        /// <summary>
        /// AF検出無効レンズ名リストからインスタンスを生成する。
        /// </summary>
        /// <returns>インスタンス</returns>
        private static List<string> GetInstanceAFDisableLensNameList(XElement element)
        {
            List<string> instance = new List<string>();

            // Every child is read whatever its name, and the string cast takes the element's text,
            // so an empty Value element gives an empty string rather than being skipped.
            foreach (XElement itemElement in element.Elements())
            {
                instance.Add((string)itemElement);
            }
            return instance;
        }

        /// <summary>
        /// First Peek検出可能レンズリストからXElementを生成する。
        /// </summary>
        /// <returns>XElement</returns>
        private XElement GetElementFirstPeekDetectableLensList()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement parentLester = new XElement(ns + AutoFocusParameterList.FirstPeekDetectableLensList_Element_Name);
            for (int i = 0; i < this.FirstPeekDetectableLensList.Count; ++i)
            {
                parentLester.Add(new XElement(ns + AutoFocusParameterList.FirstPeekDetectableLensListItem_Element_Name, FirstPeekDetectableLensList[i]));
            }

            return parentLester;
        }

        /// <summary>
        /// First Peek検出可能レンズリストからインスタンスを生成する。
        /// </summary>
        /// <returns>インスタンス</returns>
        private static List<string> GetInstanceFirstPeekDetectableLensList(XElement element)
        {
            List<string> instance = new List<string>();

            // Same parsing as the disable list: any child counts, and the text of each one becomes
            // an entry in order.
            foreach (XElement itemElement in element.Elements())
            {
                instance.Add((string)itemElement);
            }

            return instance;
        }

        /// <summary>
        /// デフォルトのAutoFocusParameterList型のオブジェクトを生成する
        /// </summary>
        public static AutoFocusParameterList GenDefault()
        {
            // AFDisableLensNameList is not set here, so it keeps the empty list from its field
            // initializer.
            AutoFocusParameterList ret = new AutoFocusParameterList()
            {
                StructVersion = AutoFocusParameterList.Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = AutoFocusParameterList.Element_Name,
                    Version = AutoFocusParameterList.Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                Limit = AutoFocusParameterLimit.GenDefault(),
                FirstPeekDetectableLensList = new List<string>()
            };
            
            // Any public static method on AutoFocusParameter whose name starts with GenDefault_ICM
            // and whose return type is AutoFocusParameter supplies one default item. A new factory
            // such as GenDefault_ICM_X is picked up without changing this method. Reflection does
            // not promise an order, so the item order follows whatever GetMethods returns.
            var targetType = typeof(AutoFocusParameter);
            var methodInfoList =
                targetType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                    .Where(method => method.Name.StartsWith("GenDefault_ICM") && method.ReturnType == targetType);

            foreach (var method in methodInfoList)
            {
                // Null is passed as the target because the methods are static. A null argument
                // array means a matched method that takes parameters would make Invoke throw.
                ret.Add((AutoFocusParameter)method.Invoke(null, null));
            }

            return ret;
        }

        /// <summary>
        /// CV1000用デフォルトのAutoFocusParameterList型のオブジェクトを生成する
        /// </summary>
        public static AutoFocusParameterList GenDefault_CV1000()
        {
            // Differs from GenDefault only in starting with a one-entry first-peek list and in
            // collecting items from factories with the GenDefault_CV1000 prefix.
            AutoFocusParameterList ret = new AutoFocusParameterList()
            {
                StructVersion = AutoFocusParameterList.Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = AutoFocusParameterList.Element_Name,
                    Version = AutoFocusParameterList.Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                Limit = AutoFocusParameterLimit.GenDefault(),
                FirstPeekDetectableLensList = new List<string>()
                {
                    "UPLSAPO4X",
                }
            };
            
            var targetType = typeof(AutoFocusParameter);
            var methodInfoList =
                targetType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                    .Where(method => method.Name.StartsWith("GenDefault_CV1000") && method.ReturnType == targetType);

            foreach (var method in methodInfoList)
            {
                ret.Add((AutoFocusParameter)method.Invoke(null, null));
            }

            return ret;
        }
    }
}
