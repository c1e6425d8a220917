/*
 * Keeps a list of MapRecord entries and persists it as a MapDirectory XML file. Each record
 * becomes one child element in list order, and loading appends one record per child in document
 * order. No file metadata is written.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>MapDirectoryクラス
    /// </summary>
    [Serializable]
    public class MapDirectory : List<MapRecord>
    {
        #region 定数 

        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "MapDirectory";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "MapDirectory.xml";

        #endregion
        #region メソッド
        /// <summary>
        /// XMLファイルのロード
        /// </summary>
        /// <param name="path">Msファイルパス</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static MapDirectory Load(string path)
        {
            // 特殊なため、別に実装
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// XMLファイルのセーブ
        /// </summary>
        /// <param name="path">XML格納フォルダパス</param>
        public void Save(string path)
        {
            // Only the element tree is passed to ICMSchemaUtil.Save; unlike ImageViewSetting, no
            // FileInformation is added.
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static MapDirectory GetInstance(XElement element)
        {
            MapDirectory structure = new MapDirectory();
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
            XElement mapDirectory = new XElement(ns + Element_Name);


            // Records are written in list order, and duplicates are written as well.
            for (var i = 0; i < this.Count; i++)
            {
                mapDirectory.Add(this[i].GetElement());
            }
            return mapDirectory;
        }

        /// <summary>
        /// XMLから値を取り込むメソッド
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <param name="ns">nameSpace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every child is parsed as a MapRecord whatever its name. Records that are equal by
            // Well and FolderPath are still both added.
            IEnumerable<XElement> elements = element.Elements();
            foreach (XElement ele in elements)
            {
                this.Add(MapRecord.GetInstance(ele));
            }
        }
        #endregion

    }


}
