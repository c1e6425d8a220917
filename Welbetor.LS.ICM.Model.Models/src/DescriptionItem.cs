using System.Xml.Serialization;


namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 説明欄用Class
    /// </summary>
    public class DescriptionItem
    {
        /// <summary>
        /// 説明欄のタグ要素
        /// Key要素に格納する
        /// </summary>
        [XmlAttribute]
        public string Tag { get; set; }

        /// <summary>
        /// 説明欄に格納する文字列データ
        /// 
        /// 注）タグ要素内では、制御文字は表記できない
        /// </summary>
        [XmlText]
        public string Content { get; set; }
    }
}
