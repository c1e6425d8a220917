/*
 * Holds one channel's calibration settings and converts them to and from a namespaced XML element
 * whose values are all attributes. GetInstance creates an empty object and fills it through
 * SetValuesFromXElement, and GetElement writes the same attribute names back, so the two must be
 * changed together to keep files readable. BaseIntensityOffset is optional in both directions.
 * Clone gives an independent copy because every field is a string or a value type.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// チャンネル毎の校正情報
    /// </summary>
    [Serializable]
    public class ChannelCalibrationInfo : ICloneable
    {
        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "ChannelCalibrationInfo";

        /// <summary>
        /// チャンネル
        /// </summary>
        private int ch;

        /// <summary>
        /// Darkファイルパス
        /// </summary>
        private string darkPath;

        /// <summary>
        /// Shadingファイルパス
        /// </summary>
        private string shadingPath;

        /// <summary>
        /// カメラパラメータキー
        /// </summary>
        private string cameraPrameterKey;

        /// <summary>
        /// 対物レンズ名
        /// </summary>
        private string objectLensName;

        /// <summary>
        /// 倍率補正率
        /// </summary>
        private decimal magnificationCalibrateRatio;

        /// <summary>
        /// ベース強度補正加減値(v3.1追加)
        /// </summary>
        /// <remarks>
        /// Version1情報の場合は、値は設定されません。
        /// </remarks>
        private double? baseIntensityOffset;

        /// <summary>
        /// チャンネル
        /// </summary>
        public int Ch
        {
            get { return ch; }
            set { ch = value; }
        }

        /// <summary>
        /// Darkファイルパス
        /// </summary>
        public string DarkPath
        {
            get { return darkPath; }
            set { darkPath = value; }
        }

        /// <summary>
        /// Shadingファイルパス
        /// </summary>
        public string ShadingPath
        {
            get { return shadingPath; }
            set { shadingPath = value; }
        }

        /// <summary>
        /// カメラパラメータキー
        /// </summary>
        public string CameraPrameterKey
        {
            get { return cameraPrameterKey; }
            set { cameraPrameterKey = value; }
        }

        /// <summary>
        /// 対物レンズ名
        /// </summary>
        public string ObjectLensName
        {
            get { return objectLensName; }
            set { objectLensName = value; }
        }

        /// <summary>
        /// 倍率補正率
        /// </summary>
        public decimal MagnificationCalibrateRatio
        {
            get { return magnificationCalibrateRatio; }
            set { magnificationCalibrateRatio = value; }
        }

        /// <summary>
        /// ベース強度補正加減値(v3.1追加)
        /// </summary>
        /// <remarks>
        /// Version1情報の場合は、値は設定されません。
        /// </remarks>
        public double? BaseIntensityOffset
        {
            get { return baseIntensityOffset; }
            set { baseIntensityOffset = value; }
        }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="element"><see cref="ChannelCalibrationInfo"/>エレメント</param>
        /// <returns>インスタンス</returns>
        public static ChannelCalibrationInfo GetInstance(XElement element)
        {
            var instance = new ChannelCalibrationInfo();
            // Reading uses ICMSchemaUtil.NS, the same namespace GetElement writes with, so an
            // attribute without that namespace is not found.
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// エレメント取得
        /// </summary>
        /// <returns>エレメント</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // SetAttributeValue adds no attribute when the value is null. A null DarkPath,
            // ShadingPath, CameraPrameterKey or ObjectLensName therefore produces no attribute and
            // reads back as null through the string cast.
            element.SetAttributeValue(ns + "Ch", Ch);
            element.SetAttributeValue(ns + "DarkPath", DarkPath);
            element.SetAttributeValue(ns + "ShadingPath", ShadingPath);
            element.SetAttributeValue(ns + "CameraPrameterKey", CameraPrameterKey);
            element.SetAttributeValue(ns + "ObjectLensName", ObjectLensName);
            // The decimal is written in XML number form, independent of the current culture, which
            // is the form the decimal cast in SetValuesFromXElement parses.
            element.SetAttributeValue(ns + "MagnificationCalibrateRatio", MagnificationCalibrateRatio);
            // ベース強度補正加減値
            if (this.baseIntensityOffset.HasValue)
            {
                // Writing only when a value exists keeps null distinct from zero: a missing
                // attribute reads back as null, while 0 reads back as 0.
                element.SetAttributeValue(ns + "BaseIntensityOffset", BaseIntensityOffset);
            }
            return element;
        }

        /// <summary>
        /// リスト要素から値を設定します。
        /// </summary>
        /// <param name="element"><see cref="ChannelCalibrationInfo"/>エレメント</param>
        /// <param name="ns">ネームスペース</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The int and decimal casts throw when the attribute is missing or is not a valid
            // number, so Ch and MagnificationCalibrateRatio are required; the string casts just
            // give null for a missing attribute.
            Ch = (int)element.Attribute(ns + "Ch");
            DarkPath = (string)element.Attribute(ns + "DarkPath");
            ShadingPath = (string)element.Attribute(ns + "ShadingPath");
            CameraPrameterKey = (string)element.Attribute(ns + "CameraPrameterKey");
            ObjectLensName = (string)element.Attribute(ns + "ObjectLensName");
            MagnificationCalibrateRatio = (decimal)element.Attribute(ns + "MagnificationCalibrateRatio");

            // ベース強度補正加減値
            var attrVal = element.Attribute(ns + "BaseIntensityOffset");
            // A missing attribute leaves the offset null instead of throwing. For example, an
            // element without BaseIntensityOffset reads as null, and GetElement then omits it
            // again.
            this.baseIntensityOffset = attrVal == null ? null : (double?)attrVal;
        }

        #region ICloneable メンバ

        /// <summary>
        /// コピーを作成します
        /// </summary>
        /// <returns>このインスタンスと同じ型、同じ値を所有するインスタンスを返します。</returns>
        public object Clone()
        {
            // MemberwiseClone is enough because strings are immutable and the other fields are
            // value types, so changing the copy never changes this instance.
            var instance = this.MemberwiseClone() as ChannelCalibrationInfo;
            return instance;
        }

        #endregion
    }
}
