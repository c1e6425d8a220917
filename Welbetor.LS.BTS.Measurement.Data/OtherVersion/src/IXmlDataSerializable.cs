using System.Xml.Linq;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// XMLデータのシリアライズ要求を宣言します
	/// </summary>
	public interface IXmlDataSerializable
	{
		/// <summary>
		/// XMLへシリアライズします
		/// </summary>
		/// <returns></returns>
		XElement SerializeToXml();

		/// <summary>
		/// XMLからロードします
		/// </summary>
		/// <param name="element"></param>
		void DeserializeFromXml(XElement element);
	}
}
