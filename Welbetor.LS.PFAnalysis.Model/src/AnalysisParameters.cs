/*
 * Holds the analysis target settings for time points, Z stack slices, fields and wells, and
 * converts each between objects and XML elements in the PFSchemaUtil namespace. Each type pairs a
 * static GetInstance with a GetElement. GetInstance makes a new instance and fills it through
 * SetValuesFromXElement. GetElement writes the same attribute and child names, so its output can
 * be read back by GetInstance. The Get...List methods turn a target mode and the caller's min and
 * max bounds into a lazy sequence of indices to analyse. Clone and SetValue copy nested MinMax
 * ranges, lists and sets instead of sharing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析用タイムポイントクラス
    /// </summary>
    [Serializable]
    public class AnalysisTimePoints : ICloneable
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "AnalysisTimePoints";

        /// <summary>
        /// 解析対象のタイムポイント
        /// </summary>
        private TimePointTargetType timePointTarget;

        /// <summary>
        /// タイムポイント刻み幅
        /// </summary>
        private int step = 1;

        /// <summary>
        /// タイムポイント範囲
        /// </summary>
        private MinMax<int> timePointRange;

        /// <summary>
        /// タイムポイント単体指定
        /// </summary>
        private List<int> selectionTimePoint;

        /// <summary>
        /// 解析対象パターンをTimePointのU指定から選択に変更
        /// </summary>
        public TimePointTargetType TimePointTarget
        {
            // Chooses the branch in GetTimePointList: All ignores range and step, Range walks
            // TimePointRange by Step, and any other value walks SelectionTimePoint.
            get
            {
                return this.timePointTarget;
            }
            set
            {
                this.timePointTarget = value;
            }
        }

        /// <summary>
        /// TimePointの刻み幅　Startの方法がTimePoint値のU指定の場合のみ機能
        /// </summary>
        public int Step
        {
            // Read only by the Range branch of GetTimePointList, where it is added to the loop
            // counter on each pass; it must be positive there for the loop to reach
            // TimePointRange.Max. It is written to and read from XML in every mode.
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }

        /// <summary>
        /// TimePointのU指定の場合の
        /// </summary>
        public MinMax<int> TimePointRange
        {
            // Null until set or read from XML; GetElement skips the child element while it is
            // null, and the Range branch of GetTimePointList needs it non-null.
            get
            {
                return this.timePointRange;
            }
            set
            {
                this.timePointRange = value;
            }
        }

        /// <summary>
        /// TimePoint解析対象指定
        /// </summary>
        public List<int> SelectionTimePoint
        {
            // Kept in the caller's order, duplicates included; GetTimePointList yields entries in
            // that order. The setter stores the given list itself, so later changes to that list
            // show through here.
            get
            {
                return this.selectionTimePoint;
            }
            set
            {
                this.selectionTimePoint = value;
            }
        }

        /// <summary>
        /// 解析対象TimePointのリストを取得します。
        /// </summary>
        public IEnumerable<int> GetTimePointList(int min, int max)
        {
            // The method is an iterator, so nothing runs until the result is enumerated, and the
            // fields are read then, not at the call. In All mode every index from min to max
            // inclusive is yielded: min 0 and max 3 give 0, 1, 2, 3, and min greater than max
            // gives an empty sequence.
            if (this.timePointTarget == TimePointTargetType.All)
            {
                for (int t = min; t <= max; t++)
                {
                    yield return t;
                }
            }
            else if (this.timePointTarget == TimePointTargetType.Range)
            {
                // Walks the stored range by Step and keeps only indices inside the caller's
                // bounds. Example: range 2..10, step 3, bounds 1..6 visits 2, 5, 8 and yields 2
                // and 5.
                for (int t = this.timePointRange.Min; t <= this.timePointRange.Max; t += this.step)
                {
                    if (min <= t && t <= max)
                    {
                        yield return t;
                    }
                }
            }
            else
            {
                // Any mode other than All and Range lands here and needs SelectionTimePoint
                // non-null; entries outside min..max are skipped, so a selection of 9, 2, 4 with
                // bounds 1..5 yields 2 then 4.
                foreach (int t in this.selectionTimePoint)
                {
                    if (min <= t && t <= max)
                    {
                        yield return t;
                    }
                }
            }
        }

        #region XML
        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static AnalysisTimePoints GetInstance(XElement element)
        {
            // Starting from a new instance means the range and selection stay null when their
            // child elements are missing from the XML.
            var instance = new AnalysisTimePoints();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // The enum is written by name, which is the form Enum.Parse reads back in
            // SetValuesFromXElement.
            element.SetAttributeValue(ns + "TimePointTarget", this.TimePointTarget);
            element.SetAttributeValue(ns + "Step", this.Step);
            if(this.timePointRange != null)
            {
                element.Add(this.TimePointRange.GetElement("TimePointRange"));
            }
            // A null selection writes no element, while an empty one writes an empty element;
            // reading keeps the two apart, giving null and an empty list.
            if (this.selectionTimePoint != null)
            {
                StringBuilder tsb = new StringBuilder();
                foreach (int t in this.selectionTimePoint)
                {
                    // Each value is followed by a comma and the last comma is cut off below, so 3,
                    // 7, 9 becomes 3,7,9; an empty list leaves the builder empty and the element
                    // text empty.
                    tsb.Append(t.ToString() + ",");
                }

                XElement tElm = new XElement(ns + "SelectionTimePoint");
                tElm.Value = tsb.Length == 0 ? "" : tsb.ToString(0, tsb.Length - 1 );
                element.Add(tElm);
            }
            return element;
        }


        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required: without TimePointTarget, Attribute returns null and
            // reading Value throws, and the explicit int conversion throws when Step is missing.
            this.TimePointTarget = (TimePointTargetType)Enum.Parse(typeof(TimePointTargetType), element.Attribute(ns + "TimePointTarget").Value);
            this.Step = (int)element.Attribute(ns + "Step");
            var timePointRangeElement = element.Element(ns + "TimePointRange");
            if (timePointRangeElement != null)
            {
                this.TimePointRange = MinMax<int>.GetInstance(timePointRangeElement);
            }

            var selectionTimePointElement = element.Element(ns + "SelectionTimePoint");
            if (selectionTimePointElement != null)
            {
                List<int> tlist = new List<int>();
                // Pieces that fail int.TryParse are dropped without error, so an empty text gives
                // an empty list and 3,,x,7 gives 3 and 7.
                foreach (var tnum in selectionTimePointElement.Value.Split(','))
                {
                    int tvalue;
                    if(int.TryParse(tnum, out tvalue))
                    {
                        tlist.Add(tvalue);
                    }
                }
                this.SelectionTimePoint = tlist;
            }
        }

        #endregion XML

        #region ICloneable メンバー
        /// <summary>
        /// MemberwiseClone copies the mode and step; the range and selection are then replaced with
        /// copies, so editing the clone's range or list leaves this instance unchanged.
        /// </summary>
        public object Clone()
        {
            AnalysisTimePoints result = this.MemberwiseClone() as AnalysisTimePoints;
            result.TimePointRange = this.TimePointRange == null ? null : this.TimePointRange.Clone() as MinMax<int>;
            if (result.SelectionTimePoint != null)
            {
                result.SelectionTimePoint = new List<int>(this.selectionTimePoint);
            }
            return result;
        }
        #endregion
    }

    /// <summary>
    /// 解析対象Well
    /// </summary>
    [Serializable]
    public class AnalysisWell : ICloneable
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "AnalysisWell";
        
        /// <summary>
        /// Well番号
        /// </summary>
        private int number;
        
        /// <summary>
        /// Column
        /// </summary>
        private int column;
        
        /// <summary>
        /// Row
        /// </summary>
        private int row;
        
        /// <summary>
        /// 解析対象か
        /// </summary>
        private bool isAnalysis;

        /// <summary>
        /// WellのNo.
        /// </summary>
        public int Number
        {
            // AnalysisWells.GetFirstTargetWell orders candidate wells by this value.
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
            }
        }
        /// <summary>
        /// WellのColumn
        /// </summary>
        public int Column
        {
            get
            {
                return this.column;
            }
            set
            {
                this.column = value;
            }
        }

        /// <summary>
        /// WellのRow
        /// </summary>
        public int Row
        {
            get
            {
                return this.row;
            }
            set
            {
                this.row = value;
            }
        }

        /// <summary>
        /// Wellの解析要否
        /// </summary>
        public bool IsAnalysis
        {
            // Only wells with this set are candidates in AnalysisWells.GetFirstTargetWell.
            get
            {
                return this.isAnalysis;
            }
            set
            {
                this.isAnalysis = value;
            }
        }

        #region XML
        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static AnalysisWell GetInstance(XElement element)
        {
            var instance = new AnalysisWell();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // All four values are written as attributes, and all four are required when the
            // element is read back.
            element.SetAttributeValue(ns + "Number", this.Number);
            element.SetAttributeValue(ns + "Column", this.Column);
            element.SetAttributeValue(ns + "Row", this.Row);
            element.SetAttributeValue(ns + "IsAnalysis", this.IsAnalysis);
            return element;
        }


        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each explicit conversion throws when its attribute is missing, so a partial element
            // fails rather than leaving defaults.
            this.Number = (int)element.Attribute(ns + "Number");
            this.Column = (int)element.Attribute(ns + "Column");
            this.Row = (int)element.Attribute(ns + "Row");
            this.IsAnalysis = (bool)element.Attribute(ns + "IsAnalysis");
        }

        #endregion XML
        #region ICloneable メンバー

        /// <summary>
        /// All fields are value types, so the member-wise copy is fully independent of this
        /// instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as AnalysisWell;
        }
        #endregion
    }

    /// <summary>
    /// Zstackの解析対象
    /// </summary>
    [Serializable]
    public class AnalysisZStack : ICloneable
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "AnalysisZStack";

        /// <summary>
        /// Zstack刻み幅
        /// </summary>
        private int step = 1;

        /// <summary>
        /// Zstackの解析対象
        /// </summary>
        private ZStackTargetType zStackTarget;

        /// <summary>
        /// Zstack範囲
        /// </summary>
        private MinMax<int> zStackRange;

        /// <summary>
        /// 解析対象パターンをStackのU指定から選択に変更
        /// </summary>
        public ZStackTargetType ZStackTarget
        {
            // GetZList treats All as every index in the caller's bounds and any other value as a
            // walk over ZStackRange by Step.
            get
            {
                return this.zStackTarget;
            }
            set
            {
                this.zStackTarget = value;
            }
        }

        /// <summary>
        /// Stackの刻み幅　Startの方法がStack値のU指定の場合のみ機能
        /// </summary>
        public int Step
        {
            // Used only outside All mode in GetZList, where it must be positive for the walk to
            // reach ZStackRange.Max.
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }

        /// <summary>
        /// StackのU指定の場合の
        /// </summary>
        public MinMax<int> ZStackRange
        {
            get
            {
                return this.zStackRange;
            }
            set
            {
                this.zStackRange = value;
            }
        }

        /// <summary>
        /// 解析対象ZStackのリストを取得します。
        /// </summary>
        public IEnumerable<int> GetZList(int min, int max)
        {
            // Lazy like GetTimePointList: the fields are read when enumeration starts. All mode
            // yields min through max inclusive.
            if (this.zStackTarget == ZStackTargetType.All)
            {
                for (int z = min; z <= max; z++)
                {
                    yield return z;
                }
            }
            else
            {
                // Any non-All mode needs ZStackRange non-null. Example: range 1..9, step 4, bounds
                // 3..9 visits 1, 5, 9 and yields 5 and 9.
                for (int z = this.zStackRange.Min; z <= this.zStackRange.Max; z += this.step)
                {
                    if (min <= z && z <= max)
                    {
                        yield return z;
                    }
                }
            }
        }

        /// <summary>
        /// 値を設定する
        /// </summary>
        /// <param name="source">コピー元</param>
        public void SetValue(AnalysisZStack source)
        {
            // A null source leaves this instance unchanged.
            if (source == null)
            {
                return;
            }
            this.zStackTarget = source.zStackTarget;
            // The range values are copied into this instance's range object, which is created
            // from the source when missing. Step is not copied.
            if (source.zStackRange != null)
            {
                if (this.zStackRange == null)
                {
                    this.zStackRange = source.zStackRange.Clone() as MinMax<int>;
                }
                this.zStackRange.Min = source.zStackRange.Min;
                this.zStackRange.Max = source.zStackRange.Max;
            }
        }

        #region XML
        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static AnalysisZStack GetInstance(XElement element)
        {
            var instance = new AnalysisZStack();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Written by enum name to match Enum.Parse on reading; the range child is written only
            // when a range is set.
            element.SetAttributeValue(ns + "ZStackTarget", this.ZStackTarget);
            element.SetAttributeValue(ns + "Step", this.Step);
            if(this.zStackRange != null)
            {
                element.Add(this.ZStackRange.GetElement("ZStackRange"));
            }
            return element;
        }


        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // ZStackTarget and Step are required attributes; a missing ZStackRange child leaves
            // the range null.
            this.ZStackTarget = (ZStackTargetType)Enum.Parse(typeof(ZStackTargetType), element.Attribute(ns + "ZStackTarget").Value);
            this.Step = (int)element.Attribute(ns + "Step");
            var zStackRangeElement = element.Element(ns + "ZStackRange");
            if (zStackRangeElement != null)
            {
                this.ZStackRange = MinMax<int>.GetInstance(zStackRangeElement);
            }
        }
        #endregion
        #region ICloneable メンバー
        /// <summary>
        /// The range is replaced with the result of MinMax's Clone, so the copy does not hold this
        /// instance's range object.
        /// </summary>
        public object Clone()
        {
            AnalysisZStack result = this.MemberwiseClone() as AnalysisZStack;
            result.ZStackRange = this.ZStackRange == null ? null : this.ZStackRange.Clone() as MinMax<int>;
            return result;
        }
        #endregion
   }

    /// <summary>
    /// 解析対象フィールク
    /// </summary>
    [Serializable]
    public class AnalysisFields : List<IgnoreField>, ICloneable
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "AnalysisFields";

        /// <summary>
        /// 解析対象フィールク
        /// </summary>
        private FieldTargetType fieldTarget;

        /// <summary>
        /// 同じ指定
        /// </summary>
        private HashSet<int> sameIgnoreFields;

        /// <summary>
        /// 解析対象パターンをField指定から選択に変更
        /// </summary>
        public FieldTargetType FieldTarget
        {
            // In All mode GetFieldList ignores SameIgnoreFields; any other value excludes the
            // numbers in that set.
            get
            {
                return this.fieldTarget;
            }
            set
            {
                this.fieldTarget = value;
            }
        }

        /// <summary>
        /// 全Column、全Rowで解析対象外とするフィールド番号(1～最大フィールド数)
        /// </summary>
        public HashSet<int> SameIgnoreFields
        {
            // The setter stores the given set itself; SetValue refills the existing set instead,
            // and Clone and XML reading create new sets.
            get
            {
                return this.sameIgnoreFields;
            }
            set
            {
                this.sameIgnoreFields = value;
            }
        }

        /// <summary>
        /// 解析対象Fieldのリストを取得します。
        /// </summary>
        public IEnumerable<int> GetFieldList(int min, int max)
        {
            // Lazy iterator, so the fields are read when enumeration starts. Only SameIgnoreFields
            // filters here; the IgnoreField items in this list are not consulted.
            if (this.FieldTarget == FieldTargetType.All)
            {
                for (int f = min; f <= max; f++)
                {
                    yield return f;
                }
            }
            else
            {
                // Outside All mode the set must be non-null. Example: bounds 1..5 with the set {2,
                // 4} yield 1, 3, 5.
                for (int f = min; f <= max; f++)
                {
                    if (!this.sameIgnoreFields.Contains(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>
        /// 値を設定する
        /// </summary>
        /// <param name="source">コピー元</param>
        public void SetValue(AnalysisFields source)
        {
            // A null source leaves this instance unchanged. When the source set is null, this set
            // keeps its contents and is not cleared.
            if (source == null)
            {
                return;
            }
            this.fieldTarget = source.fieldTarget;
            if (source.sameIgnoreFields != null)
            {
                // The existing set is refilled in place, so other holders of the same set see the
                // change. A missing set is created first.
                if (this.sameIgnoreFields == null)
                {
                    this.sameIgnoreFields = new HashSet<int>();
                }
                this.sameIgnoreFields.Clear();
                foreach(var f in source.sameIgnoreFields)
                {
                    this.sameIgnoreFields.Add(f);
                }
            }
            // The list part is replaced with clones of the source's IgnoreField items, so the two
            // lists never share items.
            this.Clear();
            foreach(var ig in source)
            {
                this.Add(ig.Clone() as IgnoreField);
            }
        }
        #region XML

        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static AnalysisFields GetInstance(XElement element)
        {
            var instance = new AnalysisFields();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "FieldTarget", this.FieldTarget);
            // The set is written as a comma list in its enumeration order, which need not be
            // sorted; a null set writes no element and an empty set writes an empty one.
            if (this.sameIgnoreFields != null)
            {
                StringBuilder tsb = new StringBuilder();
                foreach (int t in this.sameIgnoreFields)
                {
                    tsb.Append(t.ToString() + ",");
                }

                XElement tElm = new XElement(ns + "SameIgnoreFields");
                tElm.Value = tsb.Length == 0 ? "" : tsb.ToString(0, tsb.Length - 1);
                element.Add(tElm);
            }
            // Each IgnoreField follows as its own child element after SameIgnoreFields.
            for (int i = 0; i < this.Count; i++)
            {
                element.Add(this[i].GetElement());
            }
            return element;
        }


        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // FieldTarget is required. Pieces of the comma list that fail to parse are dropped,
            // and duplicate numbers collapse in the HashSet.
            this.FieldTarget = (FieldTargetType)Enum.Parse(typeof(FieldTargetType), element.Attribute(ns + "FieldTarget").Value);
            var sameIgnoreFieldsElement = element.Element(ns + "SameIgnoreFields");
            if(sameIgnoreFieldsElement != null)
            {
                HashSet<int> tlist = new HashSet<int>();
                foreach (var tnum in sameIgnoreFieldsElement.Value.Split(','))
                {
                    int tvalue;
                    if (int.TryParse(tnum, out tvalue))
                    {
                        tlist.Add(tvalue);
                    }
                }
                this.SameIgnoreFields = tlist;
            }
            // Only children named IgnoreField in the schema namespace are read. They are appended
            // in document order after any items the list already holds, and a new instance holds
            // none.
            foreach (var v in element.Elements(ns + "IgnoreField"))
            {
                Add(IgnoreField.GetInstance(v));
            }
        }
        #endregion
        #region ICloneable メンバー

        /// <summary>
        /// A new instance is filled instead of using a member-wise copy, because a member-wise copy
        /// of a List would share its internal item array; the set is copied and each IgnoreField is
        /// cloned.
        /// </summary>
        public object Clone()
        {
            AnalysisFields result = new AnalysisFields();
            result.FieldTarget = this.FieldTarget;
            if (this.SameIgnoreFields != null)
            {
                result.SameIgnoreFields = new HashSet<int>(this.sameIgnoreFields);
            }
            foreach (IgnoreField ifd in this)
            {
                result.Add((IgnoreField)ifd.Clone());
            }
            return result;
        }

        #endregion
    }

    /// <summary>
    /// 解析対象Well
    /// </summary>
    [Serializable]
    public class AnalysisWells : List<AnalysisWell>, ICloneable
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "AnalysisWells";

        /// <summary>
        /// 解析対象のWell
        /// </summary>
        public AnalysisWell GetFirstTargetWell()
        {
            // Picks the lowest-numbered well with IsAnalysis set, or null when no well has it set
            // or the list is empty. Example: wells 5 (on), 2 (off), 3 (on) give well 3. OrderBy is
            // stable, so among equal numbers the earlier well wins.
            return this
                .Where(well => well.IsAnalysis)
                .OrderBy(well => well.Number)
                .FirstOrDefault();
        }

        #region XML

        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static AnalysisWells GetInstance(XElement element)
        {
            var instance = new AnalysisWells();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Wells are written in list order, and SetValuesFromXElement reads them back in
            // document order.
            for (int i = 0; i < this.Count; i++)
            {
                element.Add(this[i].GetElement());
            }
            return element;
        }


        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Child elements with any other name are skipped.
            foreach (var v in element.Elements(ns + "AnalysisWell"))
            {
                Add(AnalysisWell.GetInstance(v));
            }
        }
        #endregion
        #region ICloneable メンバー

        /// <summary>
        /// Each well is cloned, so changing a copy's wells does not reach this list.
        /// </summary>
        public object Clone()
        {
            AnalysisWells result = new AnalysisWells();
            foreach (AnalysisWell well in this)
            {
                result.Add((AnalysisWell)well.Clone());
            }
            return result;
        }

        #endregion
    }

    /// <summary>
    /// 解析パラメーター
    /// 多重フォーカス版のタブで表示するのは従来の解析パラメーターとは
    /// 別の3項目（Normalize Energy, Grid Size, Z step）
    /// </summary>
    [Serializable]
    public class DPCMultiParameter
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "DPCMultiParameter";

        /// <summary>
        /// パワー正規化の参照エネルギー値（彩度η値の算出に使用）
        /// </summary>
        private decimal normalizeEnergy = 20000.0M;

        /// <summary>
        /// Grid間隔（単位:ピクセル）
        /// </summary>
        private int gridSize = 50;

        /// <summary>
        /// 彩度η値算出時に使用するz軸の刻み幅
        /// </summary>
        private int step = 1;


        /// <summary>
        /// パワー正規化の参照エネルギー値（彩度η値の算出に使用）を取得・設定します。
        /// </summary>
        public decimal NormalizeEnergy
        {
            get
            {
                return this.normalizeEnergy;
            }
            set
            {
                this.normalizeEnergy = value;
            }
        }

        /// <summary>
        /// Grid間隔（単位:ピクセル）を取得・設定します。
        /// </summary>
        public int GridSize
        {
            get
            {
                return this.gridSize;
            }
            set
            {
                this.gridSize = value;
            }
        }

        /// <summary>
        /// 彩度η値算出時に使用するz軸の刻み幅を取得・設定します。
        /// </summary>
        public int ZStep
        {
            // Backed by the field named step; its XML attribute is ZStep.
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }

        #region XML

        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static DPCMultiParameter GetInstance(XElement element)
        {
            // The field-initializer defaults are all overwritten, since SetValuesFromXElement
            // requires all three attributes.
            var instance = new DPCMultiParameter();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // SetAttributeValue formats the decimal through XmlConvert, so the text does not
            // depend on the current culture and the decimal conversion reads it back.
            element.SetAttributeValue(ns + "NormalizeEnergy",this.NormalizeEnergy);
            element.SetAttributeValue(ns + "GridSize", this.GridSize);
            element.SetAttributeValue(ns + "ZStep", this.ZStep);
            return element;
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Public, unlike the other readers here, so values can be read into an existing
            // instance; each explicit conversion throws when its attribute is missing.
            NormalizeEnergy = (decimal)element.Attribute(ns + "NormalizeEnergy");
            GridSize = (int)element.Attribute(ns + "GridSize");
            ZStep = (int)element.Attribute(ns + "ZStep");
        }

        #endregion

        /// <summary>
        /// コピー
        /// </summary>
        public object Clone()
        {
            // All three fields are value types, so the member-wise copy is independent of this
            // instance.
            return this.MemberwiseClone() as DPCMultiParameter;
        }
   }

}
