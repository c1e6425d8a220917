/*
 * Keeps a list of objective lenses tagged with a file version and a target machine, converts it to
 * and from XML, and orders it for display. Load reads a file through GetInstance, which creates an
 * empty list before SetValuesFromXElement fills it. Save writes the element built by GetElement.
 * SortList orders the lenses by purpose, then by the position of a known name prefix from
 * sortIndexDic, then by magnification and immersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// 表示できる対物レンズリスト
    /// </summary>
    public class SelectableObjectiveLensList
    {
        #region public definition
        /// <summary>
        /// SelectableObjectiveLensListのコンテナ要素名
        /// </summary>
        public const string Element_Name = "SelectableObjectiveLensList";
        /// <summary>
        /// 現時点でのバージョン番号
        /// </summary>
        public const string CurrentVersion = CurrentVersion_3_0;
        /// <summary>
        /// 現時点でのバージョン番号3.0
        /// </summary>
        public const string CurrentVersion_3_0 = "3.0";
        /// <summary>
        /// 現時点でのバージョン番号2.0
        /// </summary>
        public const string CurrentVersion_2_0 = "2.0";
        /// <summary>
        /// ファイル接尾文字列
        /// </summary>
        public const string Suffix_File_Name = "SelectableObjectiveLensList.xml";
        /// <summary>
        /// No対物レンズ
        /// </summary>
        private static ObjectiveLens nothingLens = new ObjectiveLens()
        {
            ProductInformation = new ProductInformation() { Name = "Nothing" }
        };
        /// <summary>
        /// No対物レンズ
        /// </summary>
        public static ObjectiveLens NothingLens
        {
            get { return nothingLens; }
            // Static and settable, so an assignment changes the placeholder seen by every caller.
            set { nothingLens = value; }
        }
        /// <summary>
        /// ファイルのバージョン番号
        /// </summary>
        public string FileVersion { get; set; }
        /// <summary>
        /// 対象装置
        /// </summary>
        public EMachineType Target { get; set; }
        /// <summary>
        /// 有効な対物レンズの一覧
        /// </summary>
        public List<ObjectiveLens> ObjectiveLensList { get; set; }
        /// <summary>
        /// Purpose、名前、倍率、浸漬でソートする
        /// </summary>
        public void SortList()
        {
            // 順序の入力値が無いので、まずPurposeでソートし、Purposeごとに定義した名前の並びでソートする
            IEnumerable<ObjectiveLens> ordered = ObjectiveLensList.OrderBy(item => item.Purpose)
                .ThenBy(item => GetSortIndexFromName(item.Purpose, item.ProductInformation.Name))    // 名前の並びでソート
                .ThenBy(item => item.Magnification)             // 倍率順
                .ThenBy(item => item.Immersion);                // 浸漬類
            // OrderBy and ThenBy are stable, so lenses equal on all four keys keep their input
            // order. Example with BF lenses named UPLSAPO20X, LUCPLFLN40X and XYZ10X: they get
            // indexes 1, 2 and Int32.MaxValue and sort in that order whatever their magnification.
            ObjectiveLensList = ordered.ToList();
        }
        #endregion
        /// <summary>
        /// Purposeごとに対物レンズの並びの定義しておく
        /// </summary>
        public static readonly Dictionary<PurposeType, List<string>> sortIndexDic = new Dictionary<PurposeType, List<string>>()
        {
            {PurposeType.BF,    new List<string>(){"UPLXAPO", "UPLSAPO", "LUCPLFLN"}},
        };
        /// <summary>
        /// 与えられたPurpose、Name文字列からソートのためのインデックスを取得する
        /// 与えられたPurposeの定義リスト中に与えられたNameが合致しない場合は、Int.MaxValueを返す
        /// </summary>
        /// <param name="type">ObjectiveLensのPurpose</param>
        /// <param name="name">ObjectiveLensのNameの内、ソートの対象文字のみを格納した文字列</param>
        /// <returns></returns>
        private int GetSortIndexFromName(PurposeType type, string name)
        {
            // Only BF has a prefix list, so lenses of any other purpose all get Int32.MaxValue and
            // are ordered by magnification and immersion alone. Within BF the first prefix in list
            // order that the name starts with wins.
            int index = Int32.MaxValue;    // 与えられたPurpose、Name文字列からソートのためのインデックス

            // 与えられたPurposeの定義リスト中に与えられたNameが含まれるか確認し、
            // 合致する場合はそのインデックスを返す
            if (sortIndexDic.ContainsKey(type))
            {
                for (int i = 0; i < sortIndexDic[type].Count; i++)
                {
                    if (name.StartsWith(sortIndexDic[type][i]))
                    {
                        // 定義リストに合致するため、リスト内インデックスを返却
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }
        #region file access
        /// <summary>
        /// SelectableObjectiveListをパスにあるxmlファイルより生成する
        /// </summary>
        /// <param name="path">xml格納先</param>
        /// <returns></returns>
        public static SelectableObjectiveLensList Load(string path)
        {
            return GetInstance(XMLUtil.Load(path));
        }
        /// <summary>
        /// その時点で保存されるべきフォーマットで保存する
        /// </summary>
        /// <param name="path">保存先</param>
        public void Save(string path)
        {
            // Writes the FileVersion held in memory; nothing here raises it to CurrentVersion.
            XMLUtil.SerializeXML(path, GetElement());
        }
        #endregion


        #region Xml変換メソッド
        /// <summary>
        /// XMLからインスタンスを生成する
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static SelectableObjectiveLensList GetInstance(XElement element)
        {
            // The list is created before SetValuesFromXElement runs because that method only adds
            // to it.
            SelectableObjectiveLensList selectableObjectiveLensList = new SelectableObjectiveLensList
            {
                ObjectiveLensList = new List<ObjectiveLens>()
            };
            selectableObjectiveLensList.SetValuesFromXElement(element);
            return selectableObjectiveLensList;
        }

        /// <summary>
        /// インスタンスからXMLを生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XElement root = new XElement(Element_Name);
            root.SetAttributeValue(nameof(this.FileVersion), FileVersion);
            // The enum is written as its member name, which SetValuesFromXElement reads back with
            // Enum.Parse.
            root.SetAttributeValue(nameof(this.Target), Target);
            for (int i = 0; i < ObjectiveLensList.Count; i++)
            {
                root.Add(ObjectiveLensList[i].GetElement());
            }

            //ネームスペースをセットする
            root.SetAttributeValue(XNamespace.Xmlns + "icm", ICMSchemaUtil.NS.NamespaceName);

            return root;
        }

        /// <summary>
        /// Xmlから値を設定する
        /// </summary>
        /// <param name="element"></param>
        private void SetValuesFromXElement(XElement element)
        {
            // FileVersion is taken as is, null when the attribute is missing; no version check is
            // made.
            this.FileVersion = (string)element.Attribute(nameof(this.FileVersion));
            // Target must be present and name an EMachineType member, otherwise Value or
            // Enum.Parse throws.
            this.Target = (EMachineType)Enum.Parse(typeof(EMachineType), element.Attribute(nameof(this.Target)).Value);

            // Only ObjectiveLens children in the ICMSchemaUtil.NS namespace are read; elements in
            // any other namespace are skipped.
            IEnumerable<XElement> objectiveLensList = element.Elements(ICMSchemaUtil.NS + "ObjectiveLens");
            foreach (XElement item in objectiveLensList)
            {
                this.ObjectiveLensList.Add(ObjectiveLens.GetInstance(item));
            }
        }
        #endregion

        /// <summary>
        /// 設定ファイルがない場合のデフォルト情報を生成する
        /// </summary>
        /// <param name="target">装置のタイプ</param>
        /// <param name="lenses">保持しているレンズ情報</param>
        /// <returns></returns>
        public static SelectableObjectiveLensList GenDefault(EMachineType target, List<ObjectiveLens> lenses)
        {
            SelectableObjectiveLensList instance = new SelectableObjectiveLensList
            {
                FileVersion = CurrentVersion,
                Target = target,
                ObjectiveLensList = new List<ObjectiveLens>()
            };

            foreach (var l in lenses)
            {
                // The caller's own lens objects are added after their RevolverPosition is cleared,
                // so the caller's list sees the change and both lists share the same lenses.
                l.RevolverPosition = null;
                instance.ObjectiveLensList.Add(l);

            }
            return instance;
        }

    }
}
