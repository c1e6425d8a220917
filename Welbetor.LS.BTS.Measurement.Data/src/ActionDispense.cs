using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// Dispense Operation action in a step.
    /// 薬注操作アクションのデータを格納する型です。
    /// </summary>
    public class ActionDispense : ActionItem
    {
        /// <summary>
        /// Serialize this item to an XElement.
        /// このアクション情報のデータをXElementにシリアライズします。
        /// </summary>
        /// <returns>
        /// XElement that represents an ActionItem object.
        /// アクション情報を表すXElementオブジェクトを返します。
        /// </returns>
        public override XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "DispenseSettingName", _DispenseSettingName ?? string.Empty));
            return element;
        }

        /// <summary>
        /// Deserialize content XElement to this item.
        /// XElementのデータをこのアクション情報にデシリアライズします。
        /// </summary>
        /// <param name="element">
        /// an XElement object that be deserialized.
        /// デシリアライズされたXElementオブジェクトを渡します。
        /// </param>
        public override void DeserializeFromXml(XElement element)
        {
            // This is the only field read back; the element has no children or other attributes.
            XmlUtil.GetAttributeValue(element, ".", "DispenseSettingName", out _DispenseSettingName);
        }
        /// <summary>
        /// XML namespace and name.
        /// XMLの名前空間と名称を表す値です。
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ActionDispense";
        /// <summary>
        /// The description to display in list.
        /// 一覧の表示名を表す文字列です。
        /// </summary>
        public override string Description
        {
            get { return "Dispense Operation"; }
        }

        string _DispenseSettingName;
        /// <summary>
        /// Gets or sets dispensing setting name.
        /// </summary>
        public string DispenseSettingName
        {
            get { return this._DispenseSettingName; }
            set { this._DispenseSettingName = value; }
        }

        /// <summary>
        /// Gets whether LiveOption has been specified.
        /// LiveOptionが指定されているかどうかを取得します。
        /// </summary>
        public override bool HasLiveOption
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether there is connection to Account.
        /// 計測アプリケーションとの接続があるかどうかを取得します。
        /// </summary>
        public override bool IsConnectedLiveOption
        {
            get { return false; }
        }

        public override bool IsWrite
        {
            // A dispense action produces no image output, so it is never written and never 3D.
            get { return false; }
        }

        public override bool IsWirte3D
        {
            get { return false; }
        }
        public override bool IsAction3D
        {
            get { return false; }
        }

        public override double? GetZOffset()
        {
            // Dispensing moves no Z stage, so it reports no Z offset at all instead of zero.
            return null;
        }

        public override int GetConnectedAction()
        {
            // 薬注は、コネクトアクションを持たない
            // Dispensing Operation can not link other actions.
            return -2;
        }

        public override LiveOption GetLiveOption()
        {
            return null;
        }
    }
}
