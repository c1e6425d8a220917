/*
 * Holds a list of map directory records, each with a well index, Z-stack flag, magnification,
 * per-channel min and max intensities and a folder path. It writes that list to, or reads it from,
 * an XML file whose elements and attributes use the NS namespace with the bts prefix. Save drives
 * the write: Open starts the root element, AddXmlElement appends one record per entry, and Close
 * ends the document and releases the writer and stream, so AddXmlElement works only between Open
 * and Close. ReadMapDirXML rebuilds the list from such a file, logging and skipping records it
 * cannot parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models
{
    public class MapPreDir
    {
        #region 定数
        /// <summary>
        /// 名前空間
        /// </summary>
        public static string NS = "http://www.welbetor.co.jp/BTS/BTSSchema/1.0";

        /// <summary>
        /// 名前空間のプレフィックス
        /// </summary>
        public static string NSPrefix = "bts";

        /// <summary>
        /// タグ「Well」
        /// </summary>
        private static string ATT_Well = "Well";

        /// <summary>
        /// タグ「ZStack」
        /// </summary>
        private static string ATT_ZStack = "ZStack";

        /// <summary>
        /// タグ「Magnification」
        /// </summary>
        private static string ATT_Magnification = "Magnification";

        /// <summary>
        /// タグ「ChanenlNumber」
        /// </summary>
        private static string ATT_ChannelNumber = "ChannelNumber";

        /// <summary>
        /// タグ「MaxIntensity」
        /// </summary>
        private static string ATT_MaxIntensity = "MaxIntensity";

        /// <summary>
        /// タグ「MinIntensity」
        /// </summary>
        private static string ATT_MinIntensity = "MinIntensity";

        /// <summary>
        /// MapDirData joins this name to the recording folder path when saving.
        /// </summary>
        public const string MAP_DIRECTORY_XML_FILE_NAME = "MapDir.xml";

        #endregion

        #region 変数
        /// <summary>
        /// ファイルストリーム
        /// </summary>
        private StreamWriter stream;

        /// <summary>
        /// Xmlライター
        /// </summary>
        private XmlTextWriter xmlTexWriter;
        /// <summary>
        /// Root of the last file read by ReadMapDirXML; it stays on the instance after the read.
        /// </summary>
        private XElement _xel;

        #endregion

        #region プロパティ
        /// <summary>
        /// XML保存用座標フォルダ名リスト
        /// </summary>
        public List<MapDirIndex> ListMapIndex { get; set; }
        #endregion

        public MapPreDir()
        {
            this.ListMapIndex = new List<MapDirIndex>();
        }



        #region メソッド

        /// <summary>
        /// ★保存先ファイル名付きでLogStreamを開いて構造情報格納
        /// </summary>
        /// <param name="fileName">保存先ファイル名</param>
        public void Save(string fileName)
        {
            // Writes the whole list in one pass; an empty list produces a file holding only the
            // root element.
            this.Open(fileName);
            foreach (MapDirIndex dirpath in this.ListMapIndex)
            {
                this.AddXmlElement(dirpath);
            }
            this.Close();
        }

        /// <summary>
        /// ★保存先ファイル名付きでLogStreamを開く
        /// </summary>
        /// <param name="fileName">保存先ファイル名</param>
        public void Open(string fileName)
        {
            this.stream = this.OpenLogStream(fileName);
            this.xmlTexWriter = new XmlTextWriter(this.stream);

            this.xmlTexWriter.Formatting = Formatting.Indented;
            this.xmlTexWriter.Indentation = 2;

            this.xmlTexWriter.WriteStartDocument();
            // The root element stays open until Close, so every record from AddXmlElement becomes
            // its child.
            this.xmlTexWriter.WriteStartElement(NSPrefix, "MapIndex", NS);
        }

        /// <summary>
        /// ファイル名からファイルストリーム生成
        /// </summary>
        /// <param name="fileName">保存先ファイル名</param>
        /// <returns>ファイルストリーム</returns>
        private StreamWriter OpenLogStream(string fileName)
        {
            // ファイルがあれば上書き; a missing file is created. Both are written as UTF-8.
            return new StreamWriter(fileName, false, Encoding.UTF8);
        }

        /// <summary>
        /// 座標フォルダXML追加
        /// </summary>
        /// <param name="mapIndex">座標フォルダ情報</param>
        public void AddXmlElement(MapDirIndex mapIndex)
        {

            // The writer field is null unless Open has run. Each record gets its attributes, then
            // one ChannelInfo child per channel, then the path as text.
            this.xmlTexWriter.WriteStartElement("MapDirectoryRecord", NS);

            this.xmlTexWriter.WriteAttributeString(ATT_Well, NS, mapIndex.WellIndex.ToString());
            this.xmlTexWriter.WriteAttributeString(ATT_ZStack, NS, mapIndex.IsStack.ToString());
            this.xmlTexWriter.WriteAttributeString(ATT_Magnification, NS, mapIndex.Magnification.ToString());

            foreach (var pair in mapIndex.MaxIntensityDic)
            {
                this.xmlTexWriter.WriteStartElement("ChannelInfo", NS);
                this.xmlTexWriter.WriteAttributeString(ATT_ChannelNumber, NS, pair.Key.ToString());
                this.xmlTexWriter.WriteAttributeString(ATT_MaxIntensity, NS, pair.Value.ToString());
                // The loop walks the max dictionary and looks up the min by the same key, so every
                // channel in MaxIntensityDic must also be in MinIntensityDic; SetIntensity always
                // fills both.
                this.xmlTexWriter.WriteAttributeString(ATT_MinIntensity, NS, mapIndex.MinIntensityDic[pair.Key].ToString());
                this.xmlTexWriter.WriteEndElement();
            }

            // The path text follows the ChannelInfo children; ReadMapDirXML recovers it through
            // element.Value, to which those empty children add no text.
            this.xmlTexWriter.WriteValue(mapIndex.DirPath);
            this.xmlTexWriter.WriteEndElement();
        }

        /// <summary>
        /// ★ファイルストリームClose 
        /// </summary>
        public void Close()
        {
            // Without an open stream this does nothing, so a second Close call has no effect.
            if (this.stream != null)
            {
                this.xmlTexWriter.WriteEndElement();
                this.xmlTexWriter.WriteEndDocument();

                this.xmlTexWriter.Flush();
                this.xmlTexWriter.Close();
                this.xmlTexWriter = null;

                this.stream.Close();
                this.stream = null;
            }
        }

        /// <summary>
        /// MapDirIndexList全コピー
        /// </summary>
        public void Copy(MapPreDir mapPreDirIndex)
        {
            // Appends the same MapDirIndex instances and keeps existing entries, so a later change
            // to one of those objects shows through both lists.
            foreach (MapDirIndex mapIndex in mapPreDirIndex.ListMapIndex)
            {
                this.ListMapIndex.Add(mapIndex);
            }
        }

        /// <summary>
        /// ★指定インデックスのMapDirIndexをListMapIndexから削除する
        /// </summary>
        /// <param name="wellIndex"></param>
        public void Clear(int wellIndex)
        {
            // Builds a filtered list and swaps the reference, so code still holding the old list
            // keeps seeing the removed entries.
            List<MapDirIndex> newList = new List<MapDirIndex>();
            foreach (MapDirIndex dir in this.ListMapIndex)
            {
                if (dir.WellIndex != wellIndex)
                {
                    newList.Add(dir);
                }
            }
            this.ListMapIndex = null;
            this.ListMapIndex = newList;
        }

        /// <summary>
        /// ListMapIndexをすべてクリアする。
        /// </summary>
        public void AllClear()
        {
            // The list object is replaced rather than emptied, so a reference taken earlier keeps
            // its entries.
            this.ListMapIndex = null;
            this.ListMapIndex = new List<MapDirIndex>();
        }

        /// <summary>
        /// ★保存するウェルインデックスとそのフォルダパスをListに保持する
        /// </summary>
        public void AddMapIndex(int wellIndex,bool isZStack,decimal magnification, string filePath)
        {
            // No check is made for an existing record of the same well, so repeated calls add
            // duplicates.
            MapDirIndex mapIndex = new MapDirIndex { WellIndex = wellIndex, IsStack = isZStack, Magnification = magnification, DirPath = filePath };

            this.ListMapIndex.Add(mapIndex);
        }

        /// <summary>
        /// ListMapIndexのパスに撮影データ保存先フォルダを挿入
        /// </summary>
        public void ChangeDirPath(string recFolderName)
        {
            foreach (MapDirIndex mapIndex in this.ListMapIndex)
            {
                // Inserts the folder with a backslash separator: folder Rec1 and path W01 give
                // Rec1\W01. A second call prefixes the path again.
                mapIndex.DirPath = recFolderName + "\\" + mapIndex.DirPath;
            }
        }

        /// <summary>
        /// ★ListMapIndexにintensitiesセット
        /// </summary>
        public void SetIntensity(int channelNumber, int minIntensity, int maxIntensity,int wellNumber)
        {
            // Last throws on an empty list, so a record must exist first. For a new well, a clone
            // of the last record relabelled with that well is appended; for example, last well 3
            // and a call for well 4 append a clone marked 4.
            if (this.ListMapIndex.Last().WellIndex != wellNumber)
            {
                var _list =( MapDirIndex)this.ListMapIndex.Last().Clone();
                _list.WellIndex = wellNumber;
                this.ListMapIndex.Add(_list);
            }

            // Adds or overwrites the channel's value, so a repeated call for the same well and
            // channel keeps only the newest values.
            if (!this.ListMapIndex.Last().MaxIntensityDic.ContainsKey(channelNumber))
            {
                this.ListMapIndex.Last().MaxIntensityDic.Add(channelNumber, maxIntensity);
            }
            else
            {
                this.ListMapIndex.Last().MaxIntensityDic[channelNumber] = maxIntensity;
            }

            if (!this.ListMapIndex.Last().MinIntensityDic.ContainsKey(channelNumber))
            {
                this.ListMapIndex.Last().MinIntensityDic.Add(channelNumber, minIntensity);
            }
            else
            {
                this.ListMapIndex.Last().MinIntensityDic[channelNumber] = minIntensity;
            }
            
           
        }

        /// <summary>
        /// 撮影データ保存フォルダのリストをXMLファイルから取得する。
        /// </summary>
        public void ReadMapDirXML(string path)
        {

            // The list is emptied before loading, so a file that fails to load leaves it empty.
            ListMapIndex.Clear();
            XNamespace ns = NS;
            this._xel = XDocument.Load(path).Root;
            // Every direct child of the root is read as one record; element names are not checked.
            foreach(XElement element in this._xel.Elements())
            {
                try
                {
                    MapDirIndex mapIndex = new MapDirIndex();
                    // A missing attribute, unparsable text or a repeated channel number in the
                    // dictionaries below throws, and the catch then skips only this record.
                    mapIndex.WellIndex = (int)element.Attribute(ns + ATT_Well);
                    mapIndex.IsStack = (bool)element.Attribute(ns + ATT_ZStack);
                    mapIndex.Magnification = (decimal)element.Attribute(ns + ATT_Magnification);

                    

                    foreach(XElement c in element.Elements(ns + "ChannelInfo"))
                    {
                        mapIndex.MinIntensityDic.Add((int)c.Attribute(ns + ATT_ChannelNumber), (int)c.Attribute(ns + ATT_MinIntensity));
                        mapIndex.MaxIntensityDic.Add((int)c.Attribute(ns + ATT_ChannelNumber), (int)c.Attribute(ns + ATT_MaxIntensity));
                    }
                    

                    mapIndex.DirPath = element.Value;

                    // A record is added only after all of its fields have parsed.
                    ListMapIndex.Add(mapIndex);

                }
                catch (Exception e)
                {
                    // The failure is logged with its inner exception and reading moves on to the
                    // next element.
                    var exception = new HandledException();
                    exception.InnerException = e;
                    exception.Information = "MapDir.XMLの属性読込に失敗";
                    Provider.Current.WriteLog(exception);
                    continue;
                }
            }
        }


        #endregion


    }


}
