/*
 * A list of wells that also carries a mode flag, a shared well setting and stitching parameters.
 * When UsesSameSettingParWell is true, GetFieldCount and GetAllFields take their areas and fields
 * from SameSetting instead of from the individual wells; otherwise each well's own areas are used.
 * GetElement writes the flag, stitching, shared setting and wells, and its compare mode leaves out
 * what is not in effect. SetValuesFromXElement and Clone rebuild the same pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// 複数Wellリスト
	/// </summary>
	[Serializable]
    public class Wells : List<Well>, ICloneable
    {
		public const string Element_Name = "Wells";

        private bool usesSameSettingParWell = true;     // Same Setting All Wells

        private Well sameSetting; 			// SameSettingParWell = trueの時の共通設定
		/// <summary>
		/// The default stitching stays in place when the XML has no StitchParameter element.
		/// </summary>
		private StitchParameter stitchParameter = StitchParameter.GenDefault();	// ステッチ設定（メニュー「Navigation Map」とステッチの関係性（2014-07-28））
		
		public bool UsesSameSettingParWell
		{
            get { return this.usesSameSettingParWell; }
            set { this.usesSameSettingParWell = value; }
		}


		/// <summary>
		/// 全WELL共通の場合に、使用するWellSettingの内容.
		/// Stage内で座標系の変換タイプを指定可能にしているため、親側で保持.
		/// </summary>
		public Well SameSetting
        {
			get { return this.sameSetting; }
			set { this.sameSetting = value; }
		}

		/// <summary>
		/// ステッチ設定（メニュー「Navigation Map」とステッチの関係性（2014-07-28））
		/// </summary>
		public StitchParameter StitchParameter
        {
			get { return this.stitchParameter; }
			set { this.stitchParameter = value; }
		}

		/// <summary>
		/// Areaの総数を返す。
		/// </summary>
		public int GetFieldCount(int wellArrayIndex)
		{
			int count;

			// In shared mode wellArrayIndex is ignored and SameSetting must be set. Otherwise the
			// index must lie within the list.
			if (this.usesSameSettingParWell)
				count = this.SameSetting.GetFieldsTotalCount();
			else
				count = this[wellArrayIndex].GetFieldsTotalCount();
			
			return count;
		}

		/// <summary>
		/// Fieldの数が最大のものの、Fieldの数を返す。
		/// </summary>
		/// <returns></returns>
		public int GetFieldMaxCount()
		{
			// At least one well is needed, because Enumerable.Max throws on an empty sequence.
			// This reads the wells in the list even in shared mode.
			int max = this.Max(
				(item) => item.GetFieldsTotalCount()
			);
			return max;
		}

		/// <summary>
		/// 任意のWellのAreaの持つFieldすべて（Count）を返す.
		/// </summary>
		/// <returns>Wellの持つAreaがygonの場合は空.</returns>
		public List<Field> GetAllFields()
		{
			var list = new List<Field>();
			
			// Fields come out area by area in list order. In shared mode SameSetting's fields
			// appear once, not once per well.
			if (this.UsesSameSettingParWell)
			{
				foreach (var area in this.SameSetting.Areas)
				{
					foreach (var item in area.Fields)
					{
						list.Add(item);
					}
				}
			}
			else
			{
				foreach (var well in this)
				{
					foreach (var area in well.Areas)
					{
						foreach (var item in area.Fields)
						{
							list.Add(item);
						}
					}
				}
			}
			return list;
		}

        public bool IsSameFiled(Wells inputWells)
        {
            if (this.UsesSameSettingParWell != inputWells.UsesSameSettingParWell)
                return false;
 
            // Fields are matched by position in the GetAllFields lists, so the same fields in
            // another order count as different. In shared mode only SameSetting's fields are
            // compared.
            List<Field> thisFields  = GetAllFields();
            List<Field> inputFields = inputWells.GetAllFields();

            if (thisFields.Count != inputFields.Count)
                return false;

            // Check FieldX and FieldY.
            for (int i = 0; i < thisFields.Count; i++)
            {
                // Coordinates match within 0.0000001. X values 1.00000005 and 1.0 differ by
                // 0.00000005 and pass, while 1.0000002 and 1.0 do not.
                if (Math.Abs(inputFields[i].X - thisFields[i].X) > (decimal)0.0000001 || 
                    Math.Abs(inputFields[i].Y - thisFields[i].Y) > (decimal)0.0000001)
                {
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// Wellの行数最大値を算出。
		/// </summary>
        public int GetRowMax()
		{
            // An empty list reports 1 instead of 0.
            if (this.Count <= 0)
                return 1;

            int max = this.Max(
               (item) => item.Row
           );
            return max;
		}

		/// <summary>
		/// Wellの列数最大値を算出。
		/// </summary>
        public int GetColumnMax()
		{
            if (this.Count <= 0)
                return 1;

            int max = this.Max(
               (item) => item.Column
           );
            return max;
		}

        public static Wells GetInstance(XElement element)
        {
            Wells instance = new Wells();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        public XElement GetElement(bool isCompareMode = false)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "UsesSameSettingParWell", this.UsesSameSettingParWell);

			if (this.stitchParameter != null)
				element.Add(this.StitchParameter.GetElement());
            if (this.sameSetting != null)
            {
                // In compare mode SameSettingWell is written only when shared mode is on, and the
                // second argument passed to Well.GetElement becomes false.
                if (!isCompareMode || this.UsesSameSettingParWell)
                    element.Add(this.SameSetting.GetElement("SameSettingWell", !isCompareMode, true));
            }

			for (int i = 0; i < this.Count; i++)
				element.Add(this[i].GetElement("Well", true, (!isCompareMode || !this.usesSameSettingParWell)));
            return element;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// The flag is a required attribute, because the bool cast throws when it is missing.
			this.UsesSameSettingParWell = (bool)element.Attribute(ns + "UsesSameSettingParWell");

			XElement stitchElement = element.Element(ns + "StitchParameter");
			if (stitchElement != null)
				this.StitchParameter = StitchParameter.GetInstance(stitchElement);

			XElement sameSettingElement = element.Element(ns + "SameSettingWell");
			if (sameSettingElement != null)
				this.SameSetting = Well.GetInstance(sameSettingElement);

			// Wells are appended to this list. Since GetInstance starts from an empty list, the
			// result holds exactly the Well children in document order.
			foreach (var wellElement in element.Elements(ns + "Well"))
				this.Add(Well.GetInstance(wellElement));
        }

		#region ICloneable メンバ

		public object Clone()
		{
            // The shared setting, the stitching and every well are cloned, so the copy shares no
            // Well with the original.
            Wells clone = new Wells();

			clone.UsesSameSettingParWell = this.UsesSameSettingParWell;
            clone.SameSetting = this.SameSetting == null ? null : this.SameSetting.Clone() as Well;
			clone.StitchParameter = this.StitchParameter == null ? null : this.StitchParameter.Clone() as StitchParameter;

			foreach (var item in this)
                clone.Add(item.Clone() as Well);

			return clone;
		}

		#endregion

    }
}
