/*
 * Describes a string choice whose selected key can carry extra numeric parameters.
 * GetParameterList emits a row for the key, then rows for each numeric parameter registered for
 * that key in OffsetDic.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析に使用するパラメータ情報(文字列選択).
    /// </summary>
    public class StringSelectValueInfo : TextSettingItemBase
    {
        #region Prop

        /// <summary>
        /// 値リストを取得・設定.
        /// </summary>
        public List<String> SelectableList
        {
            get { return selectableList; }
            set { selectableList = value; }
        }
        private List<String> selectableList = null;

        /// <summary>
        /// 選択値ごとの付随パラメータ情報を取得・設定.
        /// </summary>
        public Dictionary<string, List<NumericValueInfo>> OffsetDic
        {
            get { return this.offsetDic; }
            set { this.offsetDic = value; }
        }
        private Dictionary<string, List<NumericValueInfo>> offsetDic = null;

        #endregion


        #region Public

        /// <summary>
        /// パラメータ設定項目情報取得.
        /// </summary>
        /// <returns></returns>
        public override List<Tuple<ItemAttr, object, Func<object, string>>> GetParameterList(IValueData data)
        {
            var val = (IKeyDataList)data.ValueObj;

            var attrList = new List<Tuple<ItemAttr, object, Func<object, string>>>();
            var attrList_single = new Tuple<ItemAttr, object, Func<object, string>>(this.Attribute, val.KeyName, this.ToString);
            attrList.Add(attrList_single);
            // OffsetDic must be non-null and must contain the selected key, otherwise the indexer
            // throws. An empty list yields only the key row.
            var offsetInfoList = this.offsetDic[val.KeyName];
            for (var i = 0; i < offsetInfoList.Count; i++)
            {
                var offsetInfo = offsetInfoList[i];
				// Looks up each value by the numeric item's attribute name, so every item needs a
				// non-null Attribute. A parameter absent from the data adds no row: two items with
				// one matching parameter give two rows in total.
				var paramData = val.GetParameter(offsetInfo.Attribute.Name);
				if (paramData != null)
				{
					var tmp = offsetInfo.GetParameterList(paramData);
					attrList.AddRange(tmp);
				}
            }
            return attrList;
        }

        /// <summary>
        /// 文字列表現を取得.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Gives Caption:value when an attribute exists, otherwise only the value text.
            return ((this.Attribute != null) ? this.Attribute.Caption + ":" : "") + this.Value.ToString();
        }
        #endregion
    }
}
