using System.Xml.Linq;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// <see cref="XElement"/>を使ったシリアライズをサポートするクラスのインターフェース。
    /// </summary>
    public interface IXmlDataSerializable
    {
        /// <summary>
        /// 内部状態をシリアライズし、<see cref="XElement"/>オブジェクトを返します。
        /// </summary>
        /// <returns>シリアライズしたデータ。</returns>
        XElement SerializeToXml();

        /// <summary>
        /// 指定された <see cref="XElement"/>オブジェクトからデータを復元し、内部状態を設定します。
        /// </summary>
        /// <param name="element">デシリアライズ元データ。このメソッドがこの引数を変更することはありません。</param>
        void DeserializeFromXml(XElement element);
    }    
}
