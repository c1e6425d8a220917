/*
 * Holds one autofocus sample record and converts it to and from an XML element in the
 * ICMSchemaUtil namespace. The record has stage X and Y positions in pulses, an absolute
 * observation-origin position in mm, an autofocus result value, a reliability flag and a frame
 * index. GetInstance creates an empty instance and fills it through SetValuesFromXElement.
 * GetElement writes the same six attributes under the same names, so an element it produces reads
 * back into an equal record. ToString and ToMessageString format the same fields for logs and for
 * user-facing messages.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// EF企画_AF対応 サンプル群がオートフォーカス(自動焦点合わせ)の設定に使用するデータ
    /// </summary>
    public class AutoFocusData
    {
        /// <summary>XMLエレメント名</summary>
        public const string Element_Name = "AutoFocusData";

        /// <summary>StageX[pulse]</summary>
        private int stageX_Pulse;
        public int StageX_Pulse
        {
            get => stageX_Pulse;
            set => stageX_Pulse = value;
        }

        /// <summary>StageY[pulse]</summary>
        private int stageY_Pulse;
        public int StageY_Pulse
        {
            get => stageY_Pulse;
            set => stageY_Pulse = value;
        }

        /// <summary>観察原点の絶対位置[mm]</summary>
        private decimal observeOrignAbs_mm;
        public decimal ObserveOrignAbs_mm
        {
            get => observeOrignAbs_mm;
            set => observeOrignAbs_mm = value;
        }

        /// <summary>AF取得時の取得結果</summary>
        private int afGetResult;
        public int AfGetResult
        {
            get => afGetResult;
            set => afGetResult = value;
        }

        /// <summary>信頼できるか</summary>
        private bool isReliable = true;
        /// <summary>
        /// New instances start as reliable because the field initializer is true. The flag is
        /// overwritten by the IsReliable attribute when an instance is loaded from XML.
        /// </summary>
        public bool IsReliable
        {
            get => isReliable;
            set => isReliable = value;
        }

        /// <summary>
        /// Defaults to 0 until it is set or loaded from the T_Index attribute.
        /// </summary>
        private int t_Index;
		/// <summary>XY座標の一連のフレーム中 何番目のフレーム時か</summary>
		public int T_Index
        {
            get => t_Index;
            set => t_Index = value;
        }


		/// <summary>
		/// XMLエレメントからModelData.Schema.AutoFocusDataインスタンスを生成する
		/// </summary>
		/// <param name="element">XMLエレメント</param>
		public static AutoFocusData GetInstance(XElement element)
        {
            // A null element fails inside SetValuesFromXElement as soon as it reads the first
            // attribute.
            var instance = new AutoFocusData();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// ModelData.Schema.AutoFocusDataインスタンスからXMLエレメントを生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // SetAttributeValue formats int and decimal through XmlConvert, so the text does not
            // depend on the current culture (a decimal such as 12.5 is written as "12.5").
            element.SetAttributeValue(ns + "StageX_Pulse", StageX_Pulse);
            element.SetAttributeValue(ns + "StageY_Pulse", StageY_Pulse);
            element.SetAttributeValue(ns + "ObserveOrignAbs_mm", ObserveOrignAbs_mm);
            element.SetAttributeValue(ns + "AfGetResult", AfGetResult);
            // Booleans are written as lowercase "true" or "false", which the bool cast in
            // SetValuesFromXElement accepts.
            element.SetAttributeValue(ns + "IsReliable", IsReliable);
            element.SetAttributeValue(ns + "T_Index", T_Index);
            return element;
        }

        /// <summary>
        /// XMLエレメントからメンバーに必要値のセットを行う
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All six attributes are required. An explicit cast of a missing attribute to int,
            // decimal or bool throws ArgumentNullException, and malformed text throws
            // FormatException, so GetInstance returns nothing in either case.
            StageX_Pulse = (int)element.Attribute(ns + "StageX_Pulse");
            StageY_Pulse = (int)element.Attribute(ns + "StageY_Pulse");
            ObserveOrignAbs_mm = (decimal)element.Attribute(ns + "ObserveOrignAbs_mm");
            AfGetResult = (int)element.Attribute(ns + "AfGetResult");
            IsReliable = (bool)element.Attribute(ns + "IsReliable");
            T_Index = (int)element.Attribute(ns + "T_Index");
        }

        /// <summary>
        /// 文字列への変換
        /// </summary>
        public override string ToString()
        {
            // base.ToString() is object's implementation and appends the full type name. For
            // example, AF 3, frame 0, X 100, Y 200 gives "AF=3 T_Index=0 X=100 Y=200
            // IsReliable=True, " followed by that type name.
            return "AF=" + AfGetResult.ToString() + " T_Index=" + T_Index.ToString() + " X=" + StageX_Pulse.ToString() + " Y=" + StageY_Pulse.ToString() + "  IsReliable=" + IsReliable.ToString() + ", " + base.ToString();
        }

        /// <summary>
        /// 使用者向けメッセージ用の文字列生成 骨格だけ EF企画_AF対応
        /// </summary>
        public string ToMessageString()
        {
            // AfGetResult is labelled "Z:" here. ObserveOrignAbs_mm and IsReliable are left out,
            // so 3, 0, 100, 200 gives "Z:3, T0, X:100, Y:200".
            return "Z:" + AfGetResult.ToString() + ", T" + T_Index.ToString() + ", X:" + StageX_Pulse.ToString() + ", Y:" + StageY_Pulse.ToString();
        }

    }
}
