/*
 * Holds whether images are compressed and with which EImageCompressType, and maps that pair onto
 * the WPF TiffCompressOption used for TIFF encoding. The pair is read from and written to an
 * ImageCompressParameter XML element in the ICMSchemaUtil.NS namespace. GenDefault produces LZW
 * settings, and Clone gives an independent copy.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Xml.Linq;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 画像圧縮パラメーター
    /// </summary>
    [Serializable]
    public class ImageCompressParameter : ICloneable
    {
        public const string Element_Name = "ImageCompressParameter";

        private bool isImageCompress;
        /// <summary>
        /// The compression type is kept even while IsImageCompress is false, so turning compression
        /// back on restores the previous format.
        /// </summary>
        private EImageCompressType imageCompressType;

        /// <summary>
        /// 画像の圧縮を行うかどうかのフラグ
        /// </summary>
        public bool IsImageCompress
        {
            get
            {
                return isImageCompress;
            }
            set
            {
                isImageCompress = value;
            }
        }

        /// <summary>
        /// 画像圧縮の形式
        /// </summary>
        public EImageCompressType ImageCompressType
        {
            get
            {
                return imageCompressType;
            }
            set
            {
                imageCompressType = value;
            }
        }
        #region 追加したメソッド
        /// <summary>
        /// 圧縮設定をTiffCompressOptionに変換するメソッド
        /// </summary>
        /// <param name="isImageCompress"></param>
        /// <param name="imageCompressType"></param>
        /// <returns></returns>
        public static TiffCompressOption ConvertTiffCompressOption(bool isImageCompress, EImageCompressType imageCompressType)
        {
            // Starts from None so that a disabled flag always yields uncompressed output, whatever
            // imageCompressType holds; for example, (false, Lzw) returns TiffCompressOption.None.
            TiffCompressOption option = TiffCompressOption.None;
            if (isImageCompress)
            {
                // This is a plain numeric cast: each EImageCompressType member becomes the
                // TiffCompressOption with the same underlying value, so the numbers of the two
                // enums must line up for the mapping to hold.
                option = (TiffCompressOption)imageCompressType;
            }

            return option;
        }

        /// <summary>
        /// 画像圧縮パラメータをTiffCompressOption型で取得
        /// </summary>
        /// <returns></returns>
        public TiffCompressOption GetTiffCompressOption()
        {
            return ConvertTiffCompressOption(this.IsImageCompress, this.ImageCompressType);
        }
        #endregion

        #region IO方法
        /// <summary>
        /// XmlファイルからImageCompressParameterのインスタンスにデータを取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ImageCompressParameter GetInstance(XElement element)
        {
            ImageCompressParameter param = new ImageCompressParameter();
            param.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return param;
        }

        /// <summary>
        /// ImageCompressParameterを[IsImageCompress]と[ImageCompressType]属性をセットしたXElement形式で返す
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement result = new XElement(ns + Element_Name);
            result.SetAttributeValue(ns + "IsImageCompress", this.IsImageCompress);
            // The enum is written as the text of its ToString form, normally the member name, and
            // the Enum.Parse in SetValuesFromXElement turns that text back into a value.
            result.SetAttributeValue(ns + "ImageCompressType", this.ImageCompressType);
            return result;
        }

        /// <summary>
        /// XElementよりIsImageCompressとImageCompressTypeの属性を読み込んで変数にセットする
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.IsImageCompress = (bool)element.Attribute(ns + "IsImageCompress");
            // Enum.Parse accepts a member name or a numeric string. A missing ImageCompressType
            // attribute makes .Value throw NullReferenceException, and an unknown name throws
            // ArgumentException.
            this.ImageCompressType = (EImageCompressType)Enum.Parse(typeof(EImageCompressType), element.Attribute(ns + "ImageCompressType").Value);
        }
        #endregion

        /// <summary>
        /// デフォルト値の設定
        /// 引数にbool値が入ってない場合、デフォルトではtrueが設定される
        /// </summary>
        /// <param name="isImageCompress"></param>
        /// <returns></returns>
        public static ImageCompressParameter GenDefault(bool isImageCompress = true)
        {
            // Assigns the backing field directly, which has the same effect as the IsImageCompress
            // setter, since that property only stores the value.
            ImageCompressParameter result = new ImageCompressParameter()
            {
                isImageCompress = isImageCompress,
                ImageCompressType = EImageCompressType.Lzw
            };

            return result;
        }

        /// <summary>
        /// 要素を複製する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies a bool and an enum, both value types, so the clone shares no
            // state with the original.
            return this.MemberwiseClone() as ImageCompressParameter;
        }
    }
}
