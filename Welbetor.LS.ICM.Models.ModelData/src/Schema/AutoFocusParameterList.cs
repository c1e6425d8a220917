/*
 * Keeps a list of AutoFocusParameter entries together with file metadata, limits and two lists of
 * lens names, and converts all of it to and from one XML element. Load parses a file through
 * ICMSchemaUtil into GetInstance, and Save stamps FileInformation before writing the tree built by
 * GetElement. UpdateParameterList merges a second list into a base list by ProductName, using data
 * hashes to decide what to replace. The default generators build a list by reflection: they invoke
 * matching public static factory methods on AutoFocusParameter and collect each result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Reflection;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class AutoFocusParameterList : List<AutoFocusParameter>
    {
        public const string Struct_Version = "1.0";
        /// <summary>
        /// Written into FileInformation.Version by both default generators, while Struct_Version
        /// goes into the StructVersion attribute.
        /// </summary>
        public const string Current_Version = "6.0";
        public const string Current_Version_6_0 = "6.0";
        public const string Current_Version_5_0 = "5.0";
        public const string Current_Version_4_0 = "4.0";
        public const string Element_Name = "AutoFocusParameterList";
        public const string AFDisableLensNameList_Element_Name = "AFDisableLensNameList";
        public const string AFDisableLensNameListItem_Element_Name = "Value";
        public const string FirstPeekDetectableLensList_Element_Name = "FirstPeekDetectableLensList";
        public const string FirstPeekDetectableLensListItem_Element_Name = "Value";

        public const string File_Name = "AutoFocusParameterList.xml";

        private string structVersion;
        private FileInformation fileInformation;
        private AutoFocusParameterLimit limit;
        /// <summary>
        /// Starts as an empty list, so GenDefault_Base, which never assigns it, still serializes an
        /// empty AFDisableLensNameList element.
        /// </summary>
        private List<string> afDisableLensNameList = new List<string>();
        /// <summary>
        /// Stays null until assigned, and GetElement reads its Count, so it must be set before
        /// saving; the loader and both default generators set it.
        /// </summary>
        private List<string> firstPeekDetectableLensList;

        public AutoFocusParameterList()
        {
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// 構造のバージョン
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        /// <summary>
        /// ファイル情報
        /// </summary>
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        /// <summary>
        /// 各Limit値
        /// </summary>
        public AutoFocusParameterLimit Limit
        {
            get { return limit; }
            set { limit = value; }
        }

        /// <summary>
        /// 除外レンズリスト
        /// </summary>
        public List<string> AFDisableLensNameList
        {
            get { return afDisableLensNameList; }
            set { afDisableLensNameList = value; }
        }

        /// <summary>
        /// 先攻検査対象レンズ名称リスト
        /// </summary>
        public List<string> FirstPeekDetectableLensList
        {
            get { return firstPeekDetectableLensList; }
            set { firstPeekDetectableLensList = value; }
        }

        /// <summary>
        /// 製品名ごとのパラメーターを最新にする
        /// </summary>
        /// <param name="baseList"></param>
        /// <param name="targetList"></param>
        public static void UpdateParameterList(AutoFocusParameterList baseList, AutoFocusParameterList targetList)
        {
            if (baseList == null || targetList == null) return;

            foreach (AutoFocusParameter target in targetList)
            {
                // Entries are matched by ProductName; SingleOrDefault throws if the base list
                // holds two entries with the same product name.
                AutoFocusParameter orig = baseList.SingleOrDefault(item => item.ProductName == target.ProductName);
                if (orig == null)
                {
                    // The target object itself is added, not a copy, so both lists share that
                    // entry afterwards.
                    baseList.Add(target);
                }
                else if (orig.XMLDataHash != target.XMLDataHash && (orig.LegacyHashList == null || !orig.LegacyHashList.Contains(target.XMLDataHash.ToString())))
                {
                    // Replaced only when the hashes differ and the target's hash, as a string, is
                    // not in the base entry's LegacyHashList; for example, base hash A, target
                    // hash B and legacy list [B] leave the entry untouched.
                    orig.UpdateParameter(target);
                }
            }
        }

        /// <summary>
        /// ファイルから読み込み
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>AutoFocusParameterListオブジェクト</returns>
        public static AutoFocusParameterList Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// ファイルパスを指定して保存
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public void Save(string path)
        {
            // Creation time and user are stamped only when the path does not exist yet, so
            // overwriting a file keeps the creation data that was loaded; FileInformation must be
            // non-null.
            if (!File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// XELementからインスタンスを取得する
        /// </summary>
        /// <param name="element">ユーザー情報を格納したXElement</param>
        /// <returns>ユーザー情報</returns>
        public static AutoFocusParameterList GetInstance(XElement element)
        {
            AutoFocusParameterList autoFocusParameterList = new AutoFocusParameterList();
            autoFocusParameterList.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return autoFocusParameterList;
        }

        /// <summary>
        /// インスタンスからXElementを取得する
        /// </summary>
        /// <returns>機能情報を格納したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement owner = new XElement(ns + Element_Name);
            owner.SetAttributeValue(ns + "StructVersion", StructVersion);
            // Child order is fixed: FileInformation, limits, the disabled lens list, the
            // first-peek lens list, then one element per parameter in list order.
            owner.Add(FileInformation.GetElement("FileInformation"));
            owner.Add(Limit.GetElement());
            owner.Add(GetElementAFDisableLensNameList());
            owner.Add(GetElementFirstPeekDetectableLensList());
            foreach (var item in this)
            {
                owner.Add(item.GetElement());
            }
            return owner;
        }

        /// <summary>
        /// ユーザー情報格納XElementからインスタンスの各プロパティに値を設定する
        /// </summary>
        /// <param name="element">ユーザー情報を格納したXElement</param>
        /// <param name="ns">XMLのネームスペース</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing StructVersion attribute yields null, which replaces the value set by the
            // constructor.
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            Limit = AutoFocusParameterLimit.GetInstance(element.Element(ns + "AutoFocusParameterLimit"));
            // Both lens list elements must be present, because the helpers enumerate
            // element.Elements() on what they receive.
            AFDisableLensNameList = GetInstanceAFDisableLensNameList(element.Element(ns + AFDisableLensNameList_Element_Name));
            FirstPeekDetectableLensList = GetInstanceFirstPeekDetectableLensList(element.Element(ns + FirstPeekDetectableLensList_Element_Name));
            // Only children named AutoFocusParameter become entries, in document order; the other
            // children were read above.
            foreach (var e in element.Elements(ns + "AutoFocusParameter"))
            {
                this.Add(AutoFocusParameter.GetInstance(e));
            }
        }

        /// <summary>
        /// 除外レンズリストからXElementを取得する
        /// </summary>
        /// <returns>除外レンズリストを格納したXElement</returns>
        private XElement GetElementAFDisableLensNameList()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement owner = new XElement(ns + AFDisableLensNameList_Element_Name);
            for (int i = 0; i < this.AFDisableLensNameList.Count; i++)
            {
                owner.Add(new XElement(ns + "Value", this.AFDisableLensNameList[i]));
            }
            return owner;
        }

        /// <summary>
        /// XElementから除外レンズリストを取得する
        /// </summary>
        /// <param name="element">除外レンズリストを格納したXElement</param>
        /// <returns>除外レンズリスト</returns>
        private static List<string> GetInstanceAFDisableLensNameList(XElement element)
        {
            List<string> AFDisableLensNameList = new List<string>();
            // Every child is read regardless of its name, so the Value name is enforced only when
            // writing; each string is the element's text.
            foreach (XElement item in element.Elements())
            {
                AFDisableLensNameList.Add((string)item);
            }
            return AFDisableLensNameList;
        }

        /// <summary>
        /// 先攻検査対象レンズ名称リストからXElementを取得する
        /// </summary>
        /// <returns>先攻検査対象レンズ名称リストを格納したXElement</returns>
        private XElement GetElementFirstPeekDetectableLensList()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement owner = new XElement(ns + FirstPeekDetectableLensList_Element_Name);
            for (int i = 0; i < this.FirstPeekDetectableLensList.Count; i++)
            {
                owner.Add(new XElement(ns + "Value", this.FirstPeekDetectableLensList[i]));
            }
            return owner;
        }

        /// <summary>
        /// XElementから先攻検査対象レンズ名称リストを取得する
        /// </summary>
        /// <param name="element">先攻検査対象レンズ名称リストを格納したXElement</param>
        /// <returns>先攻検査対象レンズ名称リスト</returns>
        private static List<string> GetInstanceFirstPeekDetectableLensList(XElement element)
        {
            List<string> FirstPeekDetectableLensList = new List<string>();
            foreach (XElement item in element.Elements())
            {
                FirstPeekDetectableLensList.Add((string)item);
            }
            return FirstPeekDetectableLensList;
        }

        /// <summary>
        /// デフォルトの共通自動合焦用パラメータリストを生成する
        /// </summary>
        /// <returns>共通自動合焦用パラメータ</returns>
        public static AutoFocusParameterList GenDefault()
        {
            // The general default is the CQ set.
            return GenDefault_CQ();
        }

        /// <summary>
        /// ICM用デフォルトの共通自動合焦用パラメータリストを生成する
        /// </summary>
        /// <returns>共通自動合焦用パラメータ</returns>
        public static AutoFocusParameterList GenDefault_ICM()
        {
            // The lookbehind drops method names that end in R, optionally followed by digits, so a
            // name such as GenDefault_ICM_X is used and GenDefault_ICM_XR2 is skipped.
            return GenDefault_Base(@"^GenDefault_ICM.*(?<!R[0-9]*)$");
        }

        /// <summary>
        /// CQ1用デフォルトの共通自動合焦用パラメータリストを生成する
        /// </summary>
        /// <returns>共通自動合焦用パラメータ</returns>
        public static AutoFocusParameterList GenDefault_CQ()
        {
            return GenDefault_Base(@"^GenDefault_CQ.*(?<!R[0-9]*)$");
        }

        /// <summary>
        /// デフォルトの共通自動合焦用パラメータリストを生成する基礎関数
        /// </summary>
        /// <param name="regularExpression">メソッド名の正規表現</param>
        /// <returns>共通自動合焦用パラメータ</returns>
        private static AutoFocusParameterList GenDefault_Base(string regularExpression)
        {
            var afPrms = new AutoFocusParameterList
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                Limit = AutoFocusParameterLimit.GenDefault(),
                FirstPeekDetectableLensList = new List<string>(),
            };

            // Each public static method whose name matches and whose return type is
            // AutoFocusParameter is invoked with no arguments, so it must have no parameters. List
            // order follows GetMethods, which .NET does not guarantee.
            var targetType = typeof(AutoFocusParameter);
            foreach (var method in targetType.GetMethods(BindingFlags.Static | BindingFlags.Public)
                                                .Where(method => Regex.IsMatch(method.Name, regularExpression) && method.ReturnType == targetType))
            {
                afPrms.Add((AutoFocusParameter)method.Invoke(null, null));
            }

            return afPrms;
        }
        /// <summary>
        /// デフォルトの共通自動合焦用パラメータリストを生成する
        /// </summary>
        /// <returns>共通自動合焦用パラメータ</returns>
        public static AutoFocusParameterList GenDefault_CV1000()
        {
            // Differs from GenDefault_Base in two ways: the first-peek list starts with UPLSAPO4X,
            // and methods are chosen by a plain name prefix, so names ending in R and digits are
            // not excluded.
            var afPrms = new AutoFocusParameterList
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                Limit = AutoFocusParameterLimit.GenDefault(),
                FirstPeekDetectableLensList = new List<string>() { "UPLSAPO4X" },
            };

            var targetType = typeof(AutoFocusParameter);
            foreach (var method in targetType.GetMethods(BindingFlags.Static | BindingFlags.Public)
                                                .Where(method => method.Name.StartsWith("GenDefault_CV1000") && method.ReturnType == targetType))
            {
                afPrms.Add((AutoFocusParameter)method.Invoke(null, null));
            }

            return afPrms;
        }
    }
}
