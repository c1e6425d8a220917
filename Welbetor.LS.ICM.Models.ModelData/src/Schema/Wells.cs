/*
 * Holds the wells of a measurement as a list, together with a shared-setting mode. While
 * UsesSameSettingParWell is true, the area and field queries read the single SameSetting well
 * instead of each well's own settings. It also offers lookups, field totals, comparison of field
 * positions, grid extents and a reset of Z bottom values. The list and its settings convert to and
 * from a "Wells" XML element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class Wells : List<Well>, ICloneable
    {
        public const string Element_Name = "Wells";

        /// <summary>
        /// Starts as true, so a new list uses SameSetting for area and field queries until this is
        /// switched off.
        /// </summary>
        bool usesSameSettingParWell = true;
        public bool UsesSameSettingParWell { get { return usesSameSettingParWell; } set { usesSameSettingParWell = value; } }
        Well sameSetting;
        public Well SameSetting { get { return sameSetting; } set { sameSetting = value; } }
        /// <summary>
        /// Starts with StitchParameter.GenDefault. Loading keeps that default when the XML has no
        /// StitchParameter element.
        /// </summary>
        StitchParameter stitchParameter = StitchParameter.GenDefault();
        public StitchParameter StitchParameter { get { return stitchParameter; } set { stitchParameter = value; } }
        /// <summary>
        /// Matches on Well.Number, not on list position, and returns null when no well has that
        /// number.
        /// </summary>
        public Well GetWell(int wellNumber)
        {
            return this.FirstOrDefault(item => item.Number == wellNumber);
        }
        /// <summary>
        /// 指定ウェル、指定フィールドから撮影領域を求める
        /// </summary>
        /// <param name="well"></param>
        /// <param name="fieldIndex">0始まり</param>
        /// <returns></returns>
        public Area GetAreaFromFieldIndex(Well well, int fieldIndex)
        {
            // In shared mode the well argument is ignored, and SameSetting must be non-null.
            if (UsesSameSettingParWell)
            {
                return SameSetting.GetAreaFromFieldIndexOnWell(fieldIndex);
            }
            else
            {
                return well.GetAreaFromFieldIndexOnWell(fieldIndex);
            }
        }
        /// <summary>
        /// 指定ウェル内のフィールド数
        /// </summary>
        /// <param name="wellArrayIndex"></param>
        /// <returns></returns>
        public int GetFieldCount(int wellArrayIndex)
        {
            // wellArrayIndex is a list position, not a well number, and it is not used in shared
            // mode.
            int fieldCount;
            if (usesSameSettingParWell)
            {
                fieldCount = SameSetting.GetFieldsTotalCount();
            }
            else
            {
                fieldCount = this[wellArrayIndex].GetFieldsTotalCount();
            }
            return fieldCount;
        }
        /// <summary>
        /// 一つのウェル毎の撮影領域で最大のフィールド数を取得する
        /// </summary>
        /// <returns></returns>
        public int GetFieldMaxCount()
        {
            // Reads each well's own field totals and does not consult SameSetting. Max throws
            // InvalidOperationException on an empty list.
            return this.Max(item => item.GetFieldsTotalCount());
        }

        /// <summary>
        /// 全てのフィールドを合わせたListを返す
        /// </summary>
        /// <returns></returns>
        public List<Field> GetAllFields()
        {
            var fields = new List<Field>();

            // In shared mode, SameSetting's fields are returned once, not once per well. For
            // example, three wells that share a four-field setting give four fields.
            if (UsesSameSettingParWell)
            {
                foreach (var area in SameSetting.Areas)
                {
                    foreach (var field in area.Fields)
                    {
                        fields.Add(field);
                    }
                }
            }
            else
            {
                foreach (var well in this)
                {
                    foreach (var area in well.Areas)
                    {
                        foreach (var field in area.Fields)
                        {
                            fields.Add(field);
                        }
                    }
                }
            }
            return fields;
        }


        /// <summary>
        /// True only when the modes match, the field counts match, and each field at the same index
        /// has X and Y within 0.0000001 of the other. The same positions in a different order count
        /// as different. For example, X values 1.00000005 and 1.0 differ by 0.00000005 and pass.
        /// </summary>
        public bool IsSameFiled(Wells inputWells)
        {
            if (UsesSameSettingParWell != inputWells.UsesSameSettingParWell)
            {
                return false;
            }

            var thisFields = this.GetAllFields();
            var inputFields = inputWells.GetAllFields();

            if (thisFields.Count != inputFields.Count)
            {
                return false;
            }

            for (int i = 0; i < thisFields.Count; i++)
            {
                if (Math.Abs(inputFields[i].X - thisFields[i].X) > 0.0000001m || Math.Abs(inputFields[i].Y - thisFields[i].Y) > 0.0000001m)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// 有効なウェルをジグザグ順（行毎に列の向きを反転）で返す（ImagingProtocol.GetZigzagWells）
        /// </summary>
        public List<Well> GetZigzagWells()
        {
            return ImagingProtocol.GetZigzagWells(this);
        }
        public int GetRowMax()
        {
            // An empty list gives 1 rather than the exception Max would throw. Otherwise the
            // result is the largest Row value.
            if (this.Count <= 0)
            {
                return 1;
            }
            return this.Max(item => item.Row);
        }
        public int GetColumnMax()
        {
            // Same rule as GetRowMax, applied to Column.
            if (this.Count <= 0)
            {
                return 1;
            }
            return this.Max(item => item.Column);
        }
        /// <summary>
        /// Z中心,Z下限値から下限値の絶対値を再計算します
        /// usesSameSettingParWellで剥がれるので、一旦、両方再計算しています。
        /// 全体設定/ウェル毎の設定で、一方以上の指定の持ち方がおかしい場合は、Summary上はzサンプリングはFalseと扱います。
        /// </summary>
        public void ResetZBottomInArea()
        {
            // Both the shared setting and every well are reset whatever the mode. Null Areas
            // collections are skipped.
            if (SameSetting != null && SameSetting.Areas != null)
            {
                foreach (var area in SameSetting.Areas)
                {
                    area.ResetBottomAbs();
                }
            }

            foreach (var well in this)
            {
                if (well.Areas != null)
                {
                    foreach (var area in well.Areas)
                    {
                        area.ResetBottomAbs();
                    }
                }
            }
        }
        #region XMLシリアライズに関する記述
        /// <summary>
        /// XElementから生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Wells GetInstance(System.Xml.Linq.XElement element)
        {
            Wells icm = new Wells();
            icm.SetValuesFromXElement(element, Util.ICMSchemaUtil.NS);
            return icm;
        }

        /// <summary>
        /// XElement出力
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement(bool isCompareMode = false)
        {
            System.Xml.Linq.XNamespace ns = Util.ICMSchemaUtil.NS;
            System.Xml.Linq.XElement element =
                new System.Xml.Linq.XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "UsesSameSettingParWell", UsesSameSettingParWell);

            // Both checks read the backing fields, which are the same values the properties
            // return.
            if (stitchParameter != null)
            {
                element.Add(StitchParameter.GetElement());
            }

            if (sameSetting != null)
            {
                // Normal mode writes SameSetting with flags (true, true) and each well with (true,
                // true). Compare mode in shared mode writes SameSetting with (false, true) and
                // wells with (true, false). Compare mode per well omits SameSetting and writes
                // wells with (true, true).
                if (!isCompareMode || UsesSameSettingParWell)
                {
                    element.Add(SameSetting.GetElement("SameSettingWell", !isCompareMode, true));
                }
            }

            for (int i = 0; i < Count; i++)
            {
                element.Add(this[i].GetElement("Well", true, !isCompareMode || !usesSameSettingParWell));
            }

            return element;
        }
        /// <summary>
        /// XElementから読み込み
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(System.Xml.Linq.XElement element, System.Xml.Linq.XNamespace ns)
        {
            // Attribute
            UsesSameSettingParWell = (Boolean)element.Attribute(ns + "UsesSameSettingParWell");

            // Element
            System.Xml.Linq.XElement stitchParameterElement = element.Element(ns + "StitchParameter");
            if(stitchParameterElement != null)
            {
                this.StitchParameter = Schema.StitchParameter.GetInstance(stitchParameterElement);
            }

            System.Xml.Linq.XElement sameSettingWellElement = element.Element(ns + "SameSettingWell");
            if (sameSettingWellElement != null)
            {
                SameSetting = Well.GetInstance(sameSettingWellElement);
            }

            // Wells are appended in document order. GetInstance calls this on a new instance, so
            // the list starts empty.
            foreach (System.Xml.Linq.XElement wellElement in element.Elements(ns + "Well"))
            {
                Add(Well.GetInstance(wellElement));
            }
        }
        #endregion
        #region ICloneableメンバ
        public object Clone()
        {
            // The mode is copied, SameSetting and StitchParameter are cloned, and each well is
            // then cloned in order, so the copy shares no Well with the original.
            var wells = new Wells()
            {
                UsesSameSettingParWell = UsesSameSettingParWell,
                SameSetting = SameSetting == null ? null : SameSetting.Clone() as Well,
                StitchParameter = StitchParameter == null ? null : StitchParameter.Clone() as StitchParameter
            };
            foreach (var well in this)
            {
                wells.Add((Well)well.Clone());
            }
            return wells;
        }
        #endregion
    }
}
