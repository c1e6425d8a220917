/*
 * Holds one channel's image geometry and camera and filter-wheel settings, and maps them to and
 * from a namespaced XML element made only of attributes. GetInstance creates an empty object and
 * fills it through SetValuesFromXElement, and GetElement writes the same names back. On read, Ch,
 * both pixel sizes, CameraNumber and the two filter-wheel values are required. PixelWidth,
 * PixelHeight and the four StitchROI values are nullable and round-trip as absent attributes.
 * Clone copies every field directly, since all are value types.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// チャンネル情報
    /// </summary>
    [Serializable]
    public class ChannelInfo : ICloneable
    {
        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "ChannelInfo";

        /// <summary>
        /// チャンネル
        /// </summary>
        private int ch;

        /// <summary>
        /// 縦視野幅(μm)
        /// </summary>
        private decimal horizontalPixelSize;

        /// <summary>
        /// 横視野幅(μm)
        /// </summary>
        private decimal verticalPixelSize;

        /// <summary>
        /// チャンネル毎のImageWidth(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        private int? pixelWidth;

        /// <summary>
        /// チャンネル毎のImageHeight(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        private int? pixelHeight;

        /// <summary>
        /// チャンネル毎のタイリング マージTopLeftX 座標(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        private int? stitchROITopLeftX;

        /// <summary>
        /// チャンネル毎のタイリング マージTopLeftY 座標(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        private int? stitchROITopLeftY;

        /// <summary>
        /// チャンネル毎のタイリング マージWidth(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        private int? stitchROIWidth;

        /// <summary>
        /// チャンネル毎のタイリング マージHeight(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        private int? stitchROIHeight;

        /// <summary>
        /// カメラ番号
        /// </summary>
        private int cameraNumber;

        /// <summary>
        /// FilterWheelのIndex(出力IDの制御用)
        /// </summary>
        private int filterWheelIndex;

        /// <summary>
        /// FilterWheelPosition(出力ID制御用)
        /// </summary>
        private int filterWheelPosition;

        /// <summary>
        /// チャンネル
        /// </summary>
        public int Ch
        {
            get { return ch; }
            set { ch = value; }
        }

        /// <summary>
        /// 縦視野幅(μm)
        /// </summary>
        public decimal HorizontalPixelSize
        {
            get { return horizontalPixelSize; }
            set { horizontalPixelSize = value; }
        }

        /// <summary>
        /// 横視野幅(μm)
        /// </summary>
        public decimal VerticalPixelSize
        {
            get { return verticalPixelSize; }
            set { verticalPixelSize = value; }
        }

        /// <summary>
        /// チャンネル毎のImageWidth(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)、且つタイリング画像ではないデータの場合は設定されない
        /// </remarks>
        public int? PixelWidth
        {
            get { return pixelWidth; }
            set { pixelWidth = value; }
        }

        /// <summary>
        /// チャンネル毎のImageHeight(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)、且つタイリング画像ではないデータの場合は設定されない
        /// </remarks>
        public int? PixelHeight
        {
            get { return pixelHeight; }
            set { pixelHeight = value; }
        }

        /// <summary>
        /// チャンネル毎のタイリング マージTopLeftX 座標(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)こ場合は設定されない
        /// </remarks>
        public int? StitchROITopLeftX
        {
            get { return stitchROITopLeftX; }
            set { stitchROITopLeftX = value; }
        }

        /// <summary>
        /// チャンネル毎のタイリング マージTopLeftY 座標(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        public int? StitchROITopLeftY
        {
            get { return stitchROITopLeftY; }
            set { stitchROITopLeftY = value; }
        }

        /// <summary>
        /// チャンネル毎のタイリング マージWidth(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        public int? StitchROIWidth
        {
            get { return stitchROIWidth; }
            set { stitchROIWidth = value; }
        }

        /// <summary>
        /// チャンネル毎のタイリング マージHeight(単位：pixel)
        /// </summary>
        /// <remarks>
        /// 旧バージョン(v3.0以前)の場合は設定されない
        /// </remarks>
        public int? StitchROIHeight
        {
            get { return stitchROIHeight; }
            set { stitchROIHeight = value; }
        }

        /// <summary>
        /// カメラ番号
        /// </summary>
        public int CameraNumber
        {
            get { return cameraNumber; }
            set { cameraNumber = value; }
        }

        /// <summary>
        /// FilterWheelのIndex(出力IDの制御用)
        /// </summary>
        public int FilterWheelIndex
        {
            get { return filterWheelIndex; }
            set { filterWheelIndex = value; }
        }

        /// <summary>
        /// FilterWheelPosition(出力ID制御用)
        /// </summary>
        public int FilterWheelPosition
        {
            get { return filterWheelPosition; }
            set { filterWheelPosition = value; }
        }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="element"><see cref="ChannelInfo"/>エレメント</param>
        /// <returns>インスタンス</returns>
        public static ChannelInfo GetInstance(XElement element)
        {
            // The nullable fields start as null on this new instance, and SetValuesFromXElement
            // assigns them only when their attribute exists, so absent ones stay null.
            var instance = new ChannelInfo();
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
            element.SetAttributeValue(ns + "Ch", Ch);
            // The decimals are written in XML number form regardless of culture, matching the
            // decimal casts used on read.
            element.SetAttributeValue(ns + "HorizontalPixelSize", HorizontalPixelSize);
            element.SetAttributeValue(ns + "VerticalPixelSize", VerticalPixelSize);

            // 値がある場合のみ設定
            if (this.pixelWidth.HasValue)
            {
                // Written only when set, so a channel without PixelWidth reads back as null rather
                // than 0. PixelHeight follows the same rule on its own, so either can be present
                // without the other.
                element.SetAttributeValue(ns + "PixelWidth", PixelWidth);
            }
            if (this.pixelHeight.HasValue)
            {
                element.SetAttributeValue(ns + "PixelHeight", PixelHeight);
            }

            // These three are written unconditionally, even when zero. SetValuesFromXElement
            // requires all of them, so an element without any one of them cannot be read back by
            // this class.
            element.SetAttributeValue(ns + "CameraNumber", CameraNumber);
            element.SetAttributeValue(ns + "FilterWheelIndex", FilterWheelIndex);
            element.SetAttributeValue(ns + "FilterWheelPosition", FilterWheelPosition);

            // チャンネル毎のタイリング マージ情報 (値がある場合のみ設定)
            if (this.StitchROITopLeftX.HasValue)
            {
                // Each of the four StitchROI values is checked on its own, so a partial region
                // (for example only TopLeftX and Width) is written and read back exactly as
                // partial. Nothing here enforces that all four exist together.
                element.SetAttributeValue(ns + "StitchROITopLeftX", StitchROITopLeftX);
            }
            if (this.StitchROITopLeftY.HasValue)
            {
                element.SetAttributeValue(ns + "StitchROITopLeftY", StitchROITopLeftY);
            }
            if (this.StitchROIWidth.HasValue)
            {
                element.SetAttributeValue(ns + "StitchROIWidth", StitchROIWidth);
            }
            if (this.StitchROIHeight.HasValue)
            {
                element.SetAttributeValue(ns + "StitchROIHeight", StitchROIHeight);
            }

            return element;
        }

        /// <summary>
        /// リスト要素から値を設定します。
        /// </summary>
        /// <param name="element"><see cref="ChannelInfo"/>エレメント</param>
        /// <param name="ns">ネームスペース</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The non-nullable casts throw when the attribute is missing or is not a valid number,
            // so an element lacking Ch, HorizontalPixelSize or VerticalPixelSize fails here rather
            // than defaulting to 0.
            Ch = (int)element.Attribute(ns + "Ch");
            HorizontalPixelSize = (decimal)element.Attribute(ns + "HorizontalPixelSize");
            VerticalPixelSize = (decimal)element.Attribute(ns + "VerticalPixelSize");

            // 値がある場合のみ設定
            var attrPixelWidth = element.Attribute(ns + "PixelWidth");
            // Checking for null before the int cast lets an element without this attribute load
            // with PixelWidth left null. The cast still throws if the attribute exists but holds
            // non-numeric text.
            if (attrPixelWidth != null)
            {
                PixelWidth = (int)attrPixelWidth;
            }
            var attrPixelHeight = element.Attribute(ns + "PixelHeight");
            if (attrPixelHeight != null)
            {
                PixelHeight = (int)attrPixelHeight;
            }

            // Read unconditionally, just as they are written, so each of these three attributes
            // must be present.
            CameraNumber = (int)element.Attribute(ns + "CameraNumber");
            FilterWheelIndex = (int)element.Attribute(ns + "FilterWheelIndex");
            FilterWheelPosition = (int)element.Attribute(ns + "FilterWheelPosition");

            // チャンネル毎のタイリング マージ情報 (値の存在チェック)
            var attrStitchROITopLeftX = element.Attribute(ns + "StitchROITopLeftX");
            // Same presence check as the pixel sizes: a missing attribute keeps the value null,
            // and GetElement then omits it again. For example, an element with only
            // StitchROIWidth="512" reloads with Width 512 and the other three null.
            if (attrStitchROITopLeftX != null)
            {
                StitchROITopLeftX = (int)attrStitchROITopLeftX;
            }
            var attrStitchROITopLeftY = element.Attribute(ns + "StitchROITopLeftY");
            if (attrStitchROITopLeftY != null)
            {
                StitchROITopLeftY = (int)attrStitchROITopLeftY;
            }
            var attrStitchROIWidth = element.Attribute(ns + "StitchROIWidth");
            if (attrStitchROIWidth != null)
            {
                StitchROIWidth = (int)attrStitchROIWidth;
            }
            var attrStitchROIHeight = element.Attribute(ns + "StitchROIHeight");
            if (attrStitchROIHeight != null)
            {
                StitchROIHeight = (int)attrStitchROIHeight;
            }
        }

        #region ICloneable メンバ

        /// <summary>
        /// コピーを作成します
        /// </summary>
        /// <returns>このインスタンスと同じ型、同じ値を所有するインスタンスを返します。</returns>
        public object Clone()
        {
            // The shallow copy is fully independent because every field is an int, decimal or
            // int?.
            var instance = this.MemberwiseClone() as ChannelInfo;
            return instance;
        }

        #endregion
    }
}
