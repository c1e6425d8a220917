/*
 * Holds a named series selection as comma-separated text such as 1,3-5, and turns it into a sorted
 * array of distinct integers through ItemValues. SetItemValues and ConvertToSting go the other way
 * and join an int array with commas, for example [1,2,3] becomes 1,2,3. ResetItems clears the
 * selection. XML reading and writing store Name and Items as attributes without change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 解析系列設定
    /// </summary>
    [Serializable]
    public class SeriesSetting : ICloneable
    {
        /// <summary>
        /// 解析系列設定定義XMLのElement名
        /// </summary>
        public const string Element_Name = "SeriesSetting";

        #region フィールド定義

        private string name;
        private string items;
        private const char SEPERATER = ',';

        /// <summary>
        /// The Items a reset gives (see ResetItems): no series selected.
        /// </summary>
        public const string Reset_Value = "";
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// 系列リスト
        /// </summary>
        public string Items
        {
            get { return items; }
            set { items = value; }
        }

        //リストから文字列作成
        public static string ConvertToSting(int[] array)
        {
            string ret = string.Empty;
            if (array != null && array.Length > 0)
                ret = string.Join(SEPERATER.ToString(), array);
            return ret;
        }

        /// <summary>
        /// A null or empty array leaves Items unchanged rather than clearing it.
        /// </summary>
        public void SetItemValues(int[] array)
        {
            string temp = ConvertToSting(array);
            if (!string.IsNullOrEmpty(temp))
                this.items = temp;
        }

        //文字列からリスト獲得
        public int[] ItemValues
        {
            get
            {
                // An empty Items returns null, the same result as text that holds no valid number.
                if (Items != string.Empty)
                {
                    List<string> items = Items.Split(SEPERATER).ToList();

                    // A part with a dash counts as an inclusive range when the text before the
                    // first dash and after the last dash both parse. 3-5 gives 3, 4, 5, while a
                    // reversed 5-3 gives nothing because the count is clamped to zero. -2 splits
                    // into an empty first part and is dropped.
                    int temp = 0;
                    //'-'付きの文字列=>数値取得
                    var ex_d1 = items.Where(str => str.Contains('-')).Select(str =>
                    new { str = str, splited = str.Split('-') }).
                    Where(a => int.TryParse(a.splited.First(), out temp) && int.TryParse(a.splited.Last(), out temp)).
                    Select(a => Enumerable.Range(int.Parse(a.splited.First()), Math.Max(0, int.Parse(a.splited.Last()) - int.Parse(a.splited.First()) + 1)));

                    //数字の列挙
                    var ex_d2 = items.Where(str => !str.Contains('-') && int.TryParse(str, out temp)).Select(str =>
                        new { str = str, v = int.Parse(str) }).Select(a => a.v);

                    List<int> list = new List<int>();
                    foreach (IEnumerable<int> item in ex_d1)
                    {
                        list.AddRange(item);
                    }
                    list.AddRange(ex_d2);

                    // Values are sorted and then de-duplicated, so 5,1-3,2 yields [1, 2, 3, 5].
                    // When no value is valid, the result is null instead of an empty array.
                    var ex = list.OrderBy(a => a);
                    if (ex.Count() <= 0)
                        return null;
                    return ex.Distinct().ToArray();
                }
                return null;
            }
        }

        public void ResetItems()
        {
            Items = string.Empty;
        }
        #endregion

        #region メソッド定義

        public static SeriesSetting GetInstance(XElement element)
        {
            var newIns = new SeriesSetting();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);
            outputElement.SetAttributeValue(ns + "Name", Name);
            outputElement.SetAttributeValue(ns + "Items", Items);
            return outputElement;

        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required, and reading Value on a missing one throws.
            Name = element.Attribute(ns + "Name").Value;
            Items = element.Attribute(ns + "Items").Value;
        }

        public static SeriesSetting GenDefault(string name)
        {
            // A default series has the given name and no items, so its ItemValues is null.
            return new SeriesSetting() { Name = name, Items = string.Empty };
        }

        public object Clone()
        {
            // Both fields are strings, so a memberwise copy shares nothing that can be changed in
            // place.
            return this.MemberwiseClone();
        }
        #endregion
    }
}
