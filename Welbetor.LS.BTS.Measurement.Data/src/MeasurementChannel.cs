/*
 * Holds the acquisition settings of one measurement channel and converts them to and from a single
 * XML element whose attributes live in XmlUtil.NS. Six values are required and always written. The
 * nullable values and the shading source are written only when set, and when reading, an absent
 * optional attribute becomes null. Lookup tables built once and shared by every instance supply a
 * default original image size from a camera type and binning factor when no stored size exists.
 * The magnification getter likewise replaces a missing or non-positive ratio with 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class MeasurementChannel : IXmlDataSerializable
    {
        /// <summary>
        /// Qualified element name; MeasurementDetail selects channel children by it when reading,
        /// so the writer and reader must keep using the same name.
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "MeasurementChannel";

        #region フィールド
        private int _Ch;
        private double _HorizontalPixelDimension;
        private double _VerticalPixelDimension;
        private int _CameraNumber;
        private int _InputBitDepth;
        private int _InputLevel;
        /// <summary>
        /// The nullable fields below use null to mean "not recorded": such a value is left out when
        /// writing and reset to null when reading a file without it.
        /// </summary>
        private int? _HorizontalPixels;
        private int? _VerticalPixels;
        private int? _FilterWheelPosition;
        private int? _FilterPosition;
        private string _ShadingCorrectionSource;
        private double? _ObjectiveMagnificationRatio;
        private int? _OriginalHorizontalPixels;
        private int? _OriginalVerticalPixels;
        #endregion
        #region プロパティ
        /// <summary>
        /// チャンネル番号（0,1,2,...）を取得または設定します。カメラ番号ではありません。
        /// </summary>
        public int Ch
        {
            get { return _Ch; }
            set { _Ch = value; }
        }

        /// <summary>
        /// 水平方向イメージのピクセルサイズ単位（μm）を取得または設定します。
        /// </summary>
        public double HorizontalPixelDimension
        {
            get { return _HorizontalPixelDimension; }
            set { _HorizontalPixelDimension = value; }
        }

        /// <summary>
        /// 垂直方向イメージのピクセルサイズ単位（μm）を取得または設定します。
        /// </summary>
        public double VerticalPixelDimension
        {
            get { return _VerticalPixelDimension; }
            set { _VerticalPixelDimension = value; }
        }

        /// <summary>
        /// カメラ番号を取得または設定します。
        /// </summary>
        public int CameraNumber
        {
            get { return _CameraNumber; }
            set { _CameraNumber = value; }
        }

        /// <summary>
        /// ビットデプスを取得または設定します。
        /// </summary>
        public int InputBitDepth
        {
            get { return _InputBitDepth; }
            set { _InputBitDepth = value; }
        }

        /// <summary>
        /// Inputレベル（事前の設定値、ローカルに保存）を取得または設定します。
        /// </summary>
        public int InputLevel
        {
            get { return _InputLevel; }
            set { _InputLevel = value; }
        }

        /// <summary>
        /// 画像の幅をピクセル数で取得または設定します。
        /// ValueTypeをNullableにするため、nullもとりうる点に注意してください。
        /// </summary>
        public int? HorizontalPixels
        {
            get { return _HorizontalPixels; }
            set { _HorizontalPixels = value; }
        }

        /// <summary>
        /// 画像の高さをピクセル数で取得または設定します。
        /// ValueTypeをNullableにするため、nullもとりうる点に注意してください。
        /// </summary>
        public int? VerticalPixels
        {
            get { return _VerticalPixels; }
            set { _VerticalPixels = value; }
        }

        /// <summary>
        /// フィルターホイールの位置（1,2,3）を取得または設定します。
        /// ValueTypeをNullableにするため、nullもとりうる点に注意してください。
        /// </summary>
        public int? FilterWheelPosition
        {
            get { return _FilterWheelPosition; }
            set { _FilterWheelPosition = value; }
        }

        /// <summary>
        /// フィルターの位置（1,2）を取得または設定します。
        /// ValueTypeをNullableにするため、nullもとりうる点に注意してください。
        /// </summary>
        public int? FilterPosition
        {
            get { return _FilterPosition; }
            set { _FilterPosition = value; }
        }

        /// <summary>
        /// Shading Correctionに使用したファイルパスを取得または設定します。設定が無い場合はnull。
        /// </summary>
        public string ShadingCorrectionSource
        {
            get { return _ShadingCorrectionSource; }
            set { _ShadingCorrectionSource = value; }
        }

        /// <summary>
        /// レンズの倍率を取得または設定します。
        /// ValueTypeをNullableにするため、nullもとりうる点に注意してください。
        /// </summary>
        public double? ObjectiveMagnificationRatio
        {
            get { return _ObjectiveMagnificationRatio; }
            set { _ObjectiveMagnificationRatio = value; }
        }

        /// <summary>
        /// 元の画像の幅をピクセル数で取得または設定します。
        /// ValueTypeをNullableにするため、nullもとりうる点に注意してください。
        /// </summary>
        public int? OriginalHorizontalPixels
        {
            get { return _OriginalHorizontalPixels; }
            set { _OriginalHorizontalPixels = value; }
        }

        /// <summary>
        /// 元の画像の高さをピクセル数で取得または設定します。
        /// ValueTypeをNullableにするため、nullもとりうる点に注意してください。
        /// </summary>
        public int? OriginalVerticalPixels
        {
            get { return _OriginalVerticalPixels; }
            set { _OriginalVerticalPixels = value; }
        }
        #endregion

        #region IXmlDataSerializable メンバ
        /// <summary>
        /// このフィールド値をXMLにシリアライズします。
        /// </summary>
        /// <returns>XEmelent</returns>
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // The six required values are added unconditionally, so a freshly constructed channel
            // still writes zeros for them; XAttribute formats the numbers independently of the
            // current culture.
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Ch", _Ch),
                new XAttribute(ns + "HorizontalPixelDimension", _HorizontalPixelDimension),
                new XAttribute(ns + "VerticalPixelDimension", _VerticalPixelDimension),
                new XAttribute(ns + "CameraNumber", _CameraNumber),
                new XAttribute(ns + "InputBitDepth", _InputBitDepth),
                new XAttribute(ns + "InputLevel", _InputLevel)
                );

            // Each optional attribute is added only when its field is non-null, so a null
            // round-trips as an absent attribute rather than an empty one.
            if (_HorizontalPixels != null)
            {
                element.Add(new XAttribute(ns + "HorizontalPixels", _HorizontalPixels));
            }

            if (_VerticalPixels != null)
            {
                element.Add(new XAttribute(ns + "VerticalPixels", _VerticalPixels));
            }

            if (_FilterWheelPosition != null)
            {
                element.Add(new XAttribute(ns + "FilterWheelPosition", _FilterWheelPosition));
            }

            if (_FilterPosition != null)
            {
                element.Add(new XAttribute(ns + "FilterPosition", _FilterPosition));
            }

            // An empty string is not null, so it is written as an empty attribute, unlike an unset
            // source, which is omitted.
            if (_ShadingCorrectionSource != null)
            {
                element.Add(new XAttribute(ns + "ShadingCorrectionSource", _ShadingCorrectionSource));
            }

            if (_ObjectiveMagnificationRatio != null)
            {
                element.Add(new XAttribute(ns + "ObjectiveMagnificationRatio", _ObjectiveMagnificationRatio));
            }

            if (_OriginalHorizontalPixels != null)
            {
                element.Add(new XAttribute(ns + "OriginalHorizontalPixels", _OriginalHorizontalPixels));
            }

            if (_OriginalVerticalPixels != null)
            {
                element.Add(new XAttribute(ns + "OriginalVerticalPixels", _OriginalVerticalPixels));
            }

            return element;
        }

        /// <summary>
        /// このフィールド値をXMLから逆シリアライズします。
        /// </summary>
        /// <param name="element">シリアライズされたインスタンスを含むXEmelent</param>
        public void DeserializeFromXml(XElement element)
        {
            // Required values are read through XmlUtil's out parameters with the success flag
            // ignored, so each field takes whatever the helper writes even when the attribute is
            // absent.
            XmlUtil.GetAttributeValue(element, ".", "Ch", out _Ch);
            XmlUtil.GetAttributeValue(element, ".", "HorizontalPixelDimension", out _HorizontalPixelDimension);
            XmlUtil.GetAttributeValue(element, ".", "VerticalPixelDimension", out _VerticalPixelDimension);
            XmlUtil.GetAttributeValue(element, ".", "CameraNumber", out _CameraNumber);
            XmlUtil.GetAttributeValue(element, ".", "InputBitDepth", out _InputBitDepth);
            XmlUtil.GetAttributeValue(element, ".", "InputLevel", out _InputLevel);
            // For optional numbers the helper's boolean result decides the value: true keeps the
            // parsed number and false stores null. The single local "value" is reused by the
            // following lines, and each line reads it before the next call overwrites it.
            _HorizontalPixels = (int?)((XmlUtil.GetAttributeValue(element, ".", "HorizontalPixels", out int value)) ? (int?)value : null);
            _VerticalPixels = (int?)((XmlUtil.GetAttributeValue(element, ".", "VerticalPixels", out value)) ? (int?)value : null);
            _FilterWheelPosition = (int?)((XmlUtil.GetAttributeValue(element, ".", "FilterWheelPosition", out value)) ? (int?)value : null);
            _FilterPosition = (int?)((XmlUtil.GetAttributeValue(element, ".", "FilterPosition", out value)) ? (int?)value : null);
            _OriginalHorizontalPixels = (int?)((XmlUtil.GetAttributeValue(element, ".", "OriginalHorizontalPixels", out value)) ? (int?)value : null);
            _OriginalVerticalPixels = (int?)((XmlUtil.GetAttributeValue(element, ".", "OriginalVerticalPixels", out value)) ? (int?)value : null);

            string s;
            // The shading source follows the same present-or-null rule through the string
            // overload.
            _ShadingCorrectionSource = XmlUtil.GetAttributeValue(element, ".", "ShadingCorrectionSource", out s) ? s : null;
            // The magnification uses its own double local; when the attribute is missing, the
            // ratio is left null, which GetObjectiveMagnificationRatio later turns into 1.
            _ObjectiveMagnificationRatio = (double?)((XmlUtil.GetAttributeValue(element, ".", "ObjectiveMagnificationRatio", out double d)) ? (double?)d : null);
        }
        #endregion

        #region 有効な値を返す
        /// <summary>
        /// ObjectiveMagnificationRatioや、ObjectiveMagnificationRatioが未設定のときのデフォルト値1を返します。
        /// </summary>
        public double GetObjectiveMagnificationRatio()
        {
            // Falls back to 1.0 for null and for any value that is not greater than zero. For
            // example, 20 returns 20, while null, 0, -5 and NaN all return 1.0, so the result is
            // always positive.
            if (ObjectiveMagnificationRatio != null && (double)ObjectiveMagnificationRatio > 0)
            {
                return (double)ObjectiveMagnificationRatio;
            }
            else
            {
                return 1.0; //1x
            }
        }

        /// <summary>
        /// OriginalHorizontalPixelsや、OriginalHorizontalPixelsが未設定のときの画像解像度設定値を返します。
        /// </summary>
        public int? GetOriginalHorizontalPixels(string cameraType, int binning)
        {
            // A stored original width is used as is; only when it is null does the table supply
            // one. For example, null with ("Andor", 2) gives 1280 and null with ("DCAM", 4) gives
            // 500, while an unlisted or null camera type, or an unlisted binning such as ("DCAM",
            // 3), gives null.
            if (OriginalHorizontalPixels == null)
            {
                return cameraSize.GetWidth(cameraType, binning);
            }
            else
            {
                return OriginalHorizontalPixels;
            }
        }

        /// <summary>
        /// OriginalVerticalPixelsや、OriginalVerticalPixelsが未設定のときの画像解像度設定値を返します。
        /// </summary>
        public int? GetOriginalVerticalPixels(string cameraType, int binning)
        {
            // Mirrors the width getter but uses the table's second entry: null with ("Andor", 3)
            // gives 720, and null with ("DCAM", 2) gives 1000.
            if (OriginalVerticalPixels == null)
            {
                return cameraSize.GetHeight(cameraType, binning);
            }
            else
            {
                return OriginalVerticalPixels;
            }
        }

        /// <summary>
        /// A static table created at type initialization and only read afterwards, by every
        /// instance.
        /// </summary>
        private static CameraSize cameraSize = new CameraSize();

        /// <summary>
        /// Maps a camera type name to a per-binning table whose arrays hold the width at index 0
        /// and the height at index 1. Keys use the default string comparer, so a camera type must
        /// match "DCAM" or "Andor" exactly, including case.
        /// </summary>
        private class CameraSize : Dictionary<string, Dictionary<int, int[]>>
        {
            public CameraSize()
            {
                Add("DCAM", new DCAMSize());
                Add("Andor", new AndorSize());
            }

            /// <summary>
            /// Returns null rather than throwing when GetValue finds no entry, so an unknown
            /// combination shows up as a missing size.
            /// </summary>
            public int? GetWidth(string cameraType, int binning)
            {
                int[] value = GetValue(cameraType, binning);
                if (value == null)
                {
                    return null;
                }

                return value[0];
            }

            public int? GetHeight(string cameraType, int binning)
            {
                int[] value = GetValue(cameraType, binning);
                if (value == null)
                {
                    return null;
                }

                return value[1];
            }

            public int[] GetValue(string cameraType, int binning)
            {
                // A null camera type is filtered out before TryGetValue, which would throw
                // ArgumentNullException on a null key; a type that is not listed also yields null.
                Dictionary<int, int[]> sizeInCameraType = (cameraType != null && TryGetValue(cameraType, out sizeInCameraType)) ? sizeInCameraType : null;
                // The inner lookup runs only when the camera type was found; an unlisted binning
                // leaves the result null.
                int[] value = (sizeInCameraType != null && sizeInCameraType.TryGetValue(binning, out value)) ? value : null;
                return value;
            }
        }

        /// <summary>
        /// DCAM sizes for binning 1, 2 and 4 come from integer division of 2000, giving 2000, 1000
        /// and 500 on each side; binning 3 has no entry.
        /// </summary>
        private class DCAMSize : Dictionary<int, int[]>
        {
            private const int width = 2000;
            private const int height = 2000;

            public DCAMSize()
            {
                Add(1, new[] { width, height });
                Add(2, new[] { width / 2, height / 2 });
                Add(4, new[] { width / 4, height / 4 });
            }
        }

        /// <summary>
        /// Andor sizes are listed literally; binning 3 gives 853 x 720, the truncated results of
        /// 2560 / 3 and 2160 / 3. The width and height constants are used only for binning 1.
        /// </summary>
        private class AndorSize : Dictionary<int, int[]>
        {
            private const int width = 2560;
            private const int height = 2160;

            public AndorSize()
            {
                Add(1, new[] { width, height });
                Add(2, new[] { 1280, 1080 });
                Add(3, new[] { 853, 720 });
                Add(4, new[] { 640, 540 });
            }
        }
        #endregion
    }
}
