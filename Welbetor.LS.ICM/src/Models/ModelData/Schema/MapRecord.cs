/*
 * Stores one map entry: a well number, a magnification and a folder path. The path is the
 * element's text and the other two are attributes. Equality and hashing use only Well and
 * FolderPath, so two records that differ only in magnification count as equal.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>MapRecordクラス
    /// </summary>
    [Serializable]
    public class MapRecord : IEquatable<MapRecord>
    {
        #region 

        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "MapRecord";
        #endregion
        #region プロパティ

        /// <summary>Well</summary>
        public int Well
        {
            get { return this.well; }
            set { this.well = value; }
        }

        /// <summary>倍率</summary>
        public decimal Magnification
        {
            get { return this.magnification; }
            set { this.magnification = value; }
        }

        /// <summary>FolderPath</summary>
        public String FolderPath
        {
            get { return this.folderPath; }
            set { this.folderPath = value; }
        }
        #endregion

        public MapRecord()
        {
        }

        #region メソッド
        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static MapRecord GetInstance(XElement element)
        {
            MapRecord structure = new MapRecord();
            structure.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return structure;
        }

        /// <summary>
        /// XML Element取得
        /// </summary>
        /// <returns>XML Element情報</returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            XElement mapRecord = new XElement(ns + Element_Name);
            mapRecord.SetAttributeValue(ns + "Well", Well);
            mapRecord.SetAttributeValue(ns + "Magnification", Magnification);
            // A null path is written as empty text, so it reloads as "" rather than null.
            mapRecord.Value = FolderPath == null ? "" : FolderPath;
            return mapRecord;
        }

        /// <summary>
        /// XMLから値を取り込むメソッド
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <param name="ns">nameSpace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Well and Magnification are required, and a missing attribute makes the cast throw
            // ArgumentNullException.
            this.Well = (int)element.Attribute(ns + "Well");
            this.Magnification = (decimal)element.Attribute(ns + "Magnification");
            // Value joins all descendant text of the element, and a record with no text gets "".
            this.FolderPath = element.Value;
        }
        #endregion
        #region メンバ

        /// <summary>
        /// Well
        /// </summary>
        private int well;

        /// <summary>
        /// 倍率
        /// </summary>
        private decimal magnification;

        /// <summary>
        /// FolderPath
        /// </summary>
        private string folderPath = "";
        #endregion
        #region IEquatable<MapRecord> メンバ

        /// <summary>
        /// ハッシュ値を求める
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode()
        {
            // The hash combines the same two fields that Equals compares, so equal records hash
            // alike. For example, Well 3 with a null path hashes to 3.
            return this.Well.GetHashCode() ^ (this.FolderPath == null ? 0 : this.FolderPath.GetHashCode());
        }

        /// <summary>
        /// このオブジェクトが指定されたオブジェクトと等しいかどうかを示す値を返します
        /// </summary>
        /// <param name="obj">比較対象のオブジェクト</param>
        /// <returns>
        /// 指定されたオブジェクトが等しい場合はtrueを、それ以外の場合はfalseを返します。
        /// objがnullの場合、falseを返します。
        /// </returns>
        public override bool Equals(object obj)
        {
            // A null obj fails the type test and returns false.
            if (!(obj is MapRecord))
            {
                return false;
            }
            return this.Equals(obj as MapRecord);
        }

        /// <summary>
        /// このオブジェクトが指定されたオブジェクトと等しいかどうかを示す値を返します
        /// </summary>
        /// <param name="other">比較対象のオブジェクト</param>
        /// <returns>指定されたオブジェクトが等しい場合はtrueを、それ以外の場合はfalseを返します</returns>
        public bool Equals(MapRecord other)
        {
            // The string equality used here is ordinal and case-sensitive, so paths that differ
            // only in letter case are not equal.
            return other != null && this.Well == other.Well && this.FolderPath == other.FolderPath;
        }
        #endregion
    }


}
