/*
 * Holds one channel's calibration data (dark and shading image paths, a camera parameter key, the
 * objective lens name, a magnification correction ratio and an optional intensity offset) and
 * converts it to and from one XML element. GetInstance builds a fresh instance and fills it from
 * attributes in the ICMSchemaUtil namespace. GetElement writes the same attributes back and leaves
 * out the offset when it is null, so an absent attribute in the file and null in memory mean the
 * same thing.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// CH較正情報
    /// </summary>
    [System.Serializable()]
    public class ChannelCalibrationInfo : System.ICloneable
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "ChannelCalibrationInfo";

        /// <summary>
        /// チャンネル番号
        /// </summary>
        public int Ch
        {
            get { return this.ch; }
            set { this.ch = value; }
        }

        /// <summary>
        /// 暗画像ファイルパス
        /// </summary>
        public string DarkPath
        {
            get { return this.darkPath; }
            set { this.darkPath = value; }
        }

        /// <summary>
        /// シェーディング画像のファイルパス
        /// </summary>
        public string ShadingPath
        {
            get { return this.shadingPath; }
            set { this.shadingPath = value; }
        }

        /// <summary>
        /// カメライニシャライズパラメータキー
        /// </summary>
        public string CameraPrameterKey
        {
            get { return this.cameraPrameterKey; }
            set { this.cameraPrameterKey = value; }
        }

        /// <summary>
        /// 対物レンズ名
        /// </summary>
        public string ObjectLensName
        {
            get { return this.objectLensName; }
            set { this.objectLensName = value; }
        }

        /// <summary>
        /// 倍率較正のCマウント換算補正率
        /// </summary>
        public decimal MagnificationCalibrateRatio
        {
            get { return this.magnificationCalibrateRatio; }
            set { this.magnificationCalibrateRatio = value; }
        }

        /// <summary>
        /// ベース輝度（オフセット）
        /// </summary>
        public double? BaseIntensityOffset
        {
            get { return this.baseIntensityOffset; }
            set { this.baseIntensityOffset = value; }
        }

        #region インスタンス取得・保存用

        /// <summary>
        /// XElementからインスタンスを取得します
        /// </summary>
        public static ChannelCalibrationInfo GetInstance(XElement element)
        {
            // No defaults are applied. Ch and MagnificationCalibrateRatio must be present or their
            // conversions throw, while missing string attributes simply become null.
            var ret = new ChannelCalibrationInfo();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return ret;
        }

        /// <summary>
        /// インスタンスからXElementを取得します
        /// </summary>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "Ch", this.Ch);
            // A null path, key or lens name removes the attribute instead of writing it, and the
            // string conversion reads it back as null.
            element.SetAttributeValue(ns + "DarkPath", this.DarkPath);
            element.SetAttributeValue(ns + "ShadingPath", this.ShadingPath);
            element.SetAttributeValue(ns + "CameraPrameterKey", this.CameraPrameterKey);
            element.SetAttributeValue(ns + "ObjectLensName", this.ObjectLensName);
            element.SetAttributeValue(ns + "MagnificationCalibrateRatio", this.MagnificationCalibrateRatio);
            if (this.baseIntensityOffset != null)
            {
                element.SetAttributeValue(ns + "BaseIntensityOffset", this.BaseIntensityOffset);
            }

            return element;
        }

        /// <summary>
        /// XElementから各プロパティの値を設定します
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Ch = (int)element.Attribute(ns + "Ch");
            this.DarkPath = (string)element.Attribute(ns + "DarkPath");
            this.ShadingPath = (string)element.Attribute(ns + "ShadingPath");
            this.CameraPrameterKey = (string)element.Attribute(ns + "CameraPrameterKey");
            this.ObjectLensName = (string)element.Attribute(ns + "ObjectLensName");
            this.MagnificationCalibrateRatio = (decimal)element.Attribute(ns + "MagnificationCalibrateRatio");
            // A missing attribute yields null, matching GetElement, which omits the attribute when
            // the offset is null.
            var basicIntensityElement = element.Attribute(ns + "BaseIntensityOffset");
            this.baseIntensityOffset = (basicIntensityElement != null) ? (double?)basicIntensityElement : null;
        }
        #endregion

        /// <summary>
        /// MemberwiseClone copies every field. All fields are ints, decimals, nullable doubles or
        /// strings, so assigning new values on the clone does not affect the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as ChannelCalibrationInfo;
        }

        #region フィールド
        /// <summary>
        /// チャンネル番号
        /// </summary>
        private int ch;
        /// <summary>
        /// 暗画像ファイルパス
        /// </summary>
        private string darkPath;
        /// <summary>
        /// シェーディング画像のファイルパス
        /// </summary>
        private string shadingPath;
        /// <summary>
        /// カメライニシャライズパラメータキー
        /// </summary>
        private string cameraPrameterKey;
        /// <summary>
        /// 対物レンズ名
        /// </summary>
        private string objectLensName;
        /// <summary>
        /// 倍率較正のCマウント換算補正率
        /// </summary>
        private decimal magnificationCalibrateRatio;
        /// <summary>
        /// ベース輝度（オフセット）
        /// </summary>
        private double? baseIntensityOffset;
        #endregion
    }
}
