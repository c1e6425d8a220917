/*
 * Stores image display settings as an XML file through PFSchemaUtil. The settings are two lists of
 * ChannelViewSetting, one for 3D and one for 2D viewing, a Z slice target and file metadata. Load
 * turns a file into an element and builds the object with GetInstance. Save stamps FileInformation
 * and writes what GetElement produces. GenDefault gives an instance with FileInformation set,
 * which GetElement and Save need, while the plain constructor leaves it null. ViewSetting holds
 * one display setting: contrast range, gamma, bit depth, colour, visibility and view mode, with
 * its own element form and copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 画像表示設定クラス
    /// </summary>
    [Serializable]
    public class ImageViewSetting
    {
        #region 定数定義

        /// <summary>
        /// 構造体のバージョン番号を表す文字列定数
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// 現在の設定ファイルのバージョン番号を表す文字列
        /// </summary>
        public const string Current_Version = "1.0";

        /// <summary>
        /// 画像表示設定ファイル名
        /// </summary>
        public const string File_Name = "ImageViewSetting.xml";

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "ImageViewSetting";

        /// <summary>
        /// 表示設定(3D観察用)リスト要素名
        /// </summary>
        public const string ChannelViewSettingList3D_Element_Name = "ChannelViewSettingList3D";

        /// <summary>
        /// 表示設定(2D観察用)リスト要素名
        /// </summary>
        public const string ChannelViewSettingList2D_Element_Name = "ChannelViewSettingList2D";

        #endregion

        #region メンバ變數

        /// <summary>
        /// 構造体のバージョン番号
        /// </summary>
        private string structVersion;

        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// Zスライスの対象
        /// </summary>
        private ZTargetEnum zTarget;

        /// <summary>
        /// 表示設定(3D観察用)リスト
        /// </summary>
        private List<ChannelViewSetting> channelViewSettingList3D = new List<ChannelViewSetting>();

        /// <summary>
        /// 表示設定(2D観察用)リスト
        /// </summary>
        private List<ChannelViewSetting> channelViewSettingList2D = new List<ChannelViewSetting>();

        #endregion

        #region プロパティ

        /// <summary>
        /// 構造体のバージョン番号
        /// </summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        /// <summary>
        /// ファイル情報
        /// </summary>
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        /// <summary>
        /// Zスライスの対象
        /// </summary>
        public ZTargetEnum ZTarget
        {
            get { return this.zTarget; }
            set { this.zTarget = value; }
        }

        /// <summary>
        /// 表示設定(3D観察用)リスト
        /// </summary>
        public List<ChannelViewSetting> ChannelViewSettingList3D
        {
            // The field starts as an empty list; reading from XML replaces it with a new list, so
            // references taken earlier stop tracking the object.
            get { return this.channelViewSettingList3D; }
            set { this.channelViewSettingList3D = value; }
        }

        /// <summary>
        /// 表示設定(2D観察用)リスト
        /// </summary>
        public List<ChannelViewSetting> ChannelViewSettingList2D
        {
            get { return this.channelViewSettingList2D; }
            set { this.channelViewSettingList2D = value; }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImageViewSetting()
        {
            // SetValuesFromXElement overwrites this version with the file's value when loading.
            this.StructVersion = ImageViewSetting.Struct_Version;
        }

        #endregion

        #region メソッド

        #region 入出力

        /// <summary>
        /// XMLファイルから取得
        /// </summary>
        /// <param name="path">ファイル出力先</param>
        public static ImageViewSetting Load(string path)
        {
            return ImageViewSetting.GetInstance(PFSchemaUtil.Load(path, true));
        }
        /// <summary>
        /// XMLファイルに保存
        /// </summary>
        /// <param name="path">ファイル出力先</param>
        /// <param name="user">ユーザ名</param>
        public void Save(string path, string user)
        {
            // Creation time and user are set only when no file exists at path yet, so overwriting
            // a file keeps the creation details FileInformation already holds. FileInformation
            // must be non-null here.
            if (!System.IO.File.Exists(path))
            {
                this.FileInformation.CreateTime = System.DateTimeOffset.Now;
                this.FileInformation.CreateUser = user;
            }

            // The update stamp is set on every save before GetElement runs, so the written file
            // carries it.
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = user;

            PFSchemaUtil.Save(path, this.GetElement(), null);
        }
        #endregion

        #region XML

        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static ImageViewSetting GetInstance(XElement element)
        {
            var instance = new ImageViewSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + ImageViewSetting.Element_Name);
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // ZTarget is written by enum name, matching Enum.Parse on reading.
            element.SetAttributeValue(ns + "ZTarget", this.ZTarget);
            // FileInformation must be non-null here, which holds after GenDefault or loading but
            // not after the plain constructor.
            element.Add(this.FileInformation.GetElement("FileInformation"));
            element.Add(this.GetElementChannelViewSettingList(ns + ImageViewSetting.ChannelViewSettingList3D_Element_Name, this.ChannelViewSettingList3D));
            element.Add(this.GetElementChannelViewSettingList(ns + ImageViewSetting.ChannelViewSettingList2D_Element_Name, this.ChannelViewSettingList2D));

            return element;
        }


        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing StructVersion reads as null, because the string conversion of a null
            // attribute gives null; ZTarget is required.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.ZTarget = (ZTargetEnum)Enum.Parse(typeof(ZTargetEnum), element.Attribute(ns + "ZTarget").Value);
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            // Both list elements must be present: a missing one passes null to
            // GetInstanceChannelViewSettingList, whose Elements call then fails.
            this.ChannelViewSettingList3D = GetInstanceChannelViewSettingList(element.Element(ns + ImageViewSetting.ChannelViewSettingList3D_Element_Name));
            this.ChannelViewSettingList2D = GetInstanceChannelViewSettingList(element.Element(ns + ImageViewSetting.ChannelViewSettingList2D_Element_Name));
        }

        /// <summary>
        /// 表示設定リストの要素を取得
        /// </summary>
        /// <param name="name">要素名</param>
        /// <param name="list">表示設定リスト</param>
        /// <returns>表示設定リストの要素</returns>
        private XElement GetElementChannelViewSettingList(XName name, List<ChannelViewSetting> list)
        {
            var element = new XElement(name);
            // Items are written in list order, each as its own child element.
            for (int i = 0; i < list.Count; i++)
            {
                element.Add(list[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// 表示設定リストのインスタンスを取得
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>表示設定リストのインスタンス</returns>
        private static List<ChannelViewSetting> GetInstanceChannelViewSettingList(XElement element)
        {
            var list = new List<ChannelViewSetting>();
            // Every child element is read as a ChannelViewSetting in document order, whatever its
            // name; an empty list element gives an empty list.
            foreach (var ele in element.Elements())
            {
                list.Add(ChannelViewSetting.GetInstance(ele));
            }
            return list;
        }
        #endregion

        /// <summary>
        /// 画像表示設定のデフォルト値取得
        /// </summary>
        /// <returns>画像表示設定</returns>
        public static ImageViewSetting GenDefault()
        {
            // The lists start empty from the field initializers and ZTarget takes its enum
            // default; CreateUser stays empty until Save fills it on the first write to a new
            // path.
            return new ImageViewSetting()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = String.Empty
                }
            };
        }
        #endregion
    }

    /// <summary>
    /// 表示設定
    /// </summary>
    [Serializable]
    public class ViewSetting : IViewSetting, ICloneable
    {
        #region 定数定義

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "ViewSetting";

        #endregion

        #region メンバ変数

        /// <summary>
        /// オートコントラスト
        /// </summary>
        private bool isAuto;

        /// <summary>
        /// 表示可否
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// 最小コントラスト
        /// </summary>
        private double minContrast;

        /// <summary>
        /// 最大コントラスト
        /// </summary>
        private double maxContrast = 0xFFFF;

        /// <summary>
        /// ガンマ補正
        /// </summary>
        private double gammaValue = 1.0;

        /// <summary>
        /// ビット深度
        /// </summary>
        private int bitDepth;

        /// <summary>
        /// 色
        /// </summary>
        private Color color;

        /// <summary>
        /// 画像の表示モードの種別
        /// </summary>
        private ImageViewModeType viewMode;

        /// <summary>
        /// 輝度・位相差などの輝度系チャンネル名
        /// </summary>
        private string baseChIdentifier;

        #endregion

        #region プロパティ

        /// <summary>
        /// 表示可否
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set { this.isVisible = value; }
        }

        /// <summary>
        /// オートコントラスト
        /// </summary>
        public bool IsAuto
        {
            get { return this.isAuto; }
            set { this.isAuto = value; }
        }

        /// <summary>
        /// 最小コントラスト
        /// </summary>
        public double MinContrast
        {
            get { return this.minContrast; }
            set { this.minContrast = value; }
        }

        /// <summary>
        /// 最大コントラスト
        /// </summary>
        public double MaxContrast
        {
            // A new instance starts at 0xFFFF (65535); reading XML without a MaxContrast attribute
            // derives the value from BitDepth instead.
            get { return this.maxContrast; }
            set { this.maxContrast = value; }
        }

        /// <summary>
        /// ガンマ補正
        /// </summary>
        public double GammaValue
        {
            // Starts at 1.0 and keeps its current value when the XML has no GammaValue attribute.
            get { return this.gammaValue; }
            set { this.gammaValue = value; }
        }

        /// <summary>
        /// ビット深度
        /// </summary>
        public int BitDepth
        {
            get { return this.bitDepth; }
            set { this.bitDepth = value; }
        }

        /// <summary>
        /// 色
        /// </summary>
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        /// <summary>
        /// 画像の表示モードの種別
        /// </summary>
        public ImageViewModeType ViewMode
        {
            get { return this.viewMode; }
            set { this.viewMode = value; }
        }

        /// <summary>
        /// 輝度・位相差などの輝度系チャンネル名
        /// </summary>
        public string BaseChIdentifier
        {
            // Not part of the XML form; only the copy constructor and Clone carry it.
            get { return this.baseChIdentifier; }
            set { this.baseChIdentifier = value; }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ViewSetting()
        {
        }

        /// <summary>
        /// Copies every property of source one by one; source must be non-null.
        /// </summary>
        public ViewSetting(ViewSetting source)
        {
            this.IsAuto = source.IsAuto;
            this.IsVisible = source.IsVisible;
            this.MinContrast = source.MinContrast;
            this.MaxContrast = source.MaxContrast;
            this.BitDepth = source.BitDepth;
            this.Color = source.Color;
            this.GammaValue = source.GammaValue;
            this.ViewMode = source.ViewMode;
            this.BaseChIdentifier = source.BaseChIdentifier;
        }

        #endregion

        #region メソッド

        #region XML

        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static ViewSetting GetInstance(XElement element)
        {
            var instance = new ViewSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + ViewSetting.Element_Name);
            // SetValuesToXElement is protected, so derived types can write the same attributes
            // into their own element.
            this.SetValuesToXElement(element, ns);
            return element;
        }

        /// <summary>XElementに値を設定する
        /// </summary>
        /// <param name="parent">親XElement</param>
        /// <param name="ns">XNamespace</param>
        protected void SetValuesToXElement(XElement parent, XNamespace ns)
        {
            // ConvertToString needs a ColorConverter instance; reading uses the static
            // ConvertFromString.
            var colorConverter = new ColorConverter();
            parent.SetAttributeValue(ns + "IsAuto", this.IsAuto);
            // The contrast values are cast to int before writing, so any fraction is dropped: 10.7
            // is written as 10.
            parent.SetAttributeValue(ns + "MinContrast", (int)this.MinContrast);
            parent.SetAttributeValue(ns + "MaxContrast", (int)this.MaxContrast);
            parent.SetAttributeValue(ns + "GammaValue", this.GammaValue);
            parent.SetAttributeValue(ns + "BitDepth", this.BitDepth);
            parent.SetAttributeValue(ns + "Color", colorConverter.ConvertToString(this.Color));
            parent.SetAttributeValue(ns + "IsVisible", this.IsVisible);
            parent.SetAttributeValue(ns + "ViewMode", this.ViewMode);
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // IsAuto, BitDepth, Color and IsVisible are required; the other attributes have
            // fallbacks.
            this.IsAuto = (bool)element.Attribute(ns + "IsAuto");

            // BitDepth is read before the contrast values because the MaxContrast fallback below
            // depends on it.
            this.BitDepth = (int)element.Attribute(ns + "BitDepth");

            var minElement = element.Attribute(ns + "MinContrast");
            if (minElement != null)
            {
                this.MinContrast = (int)minElement;
            }
            else
            {
                this.MinContrast = 0;
            }

            var maxElement = element.Attribute(ns + "MaxContrast");
            if (maxElement != null)
            {
                this.MaxContrast = (int)maxElement;
            }
            else
            {
                // Without a MaxContrast attribute the maximum is the top value for BitDepth bits:
                // BitDepth 12 gives 2^12 - 1 = 4095, and BitDepth 0 gives 0.
                this.MaxContrast = (int)Math.Pow(2, this.BitDepth) - 1;
            }

            // A missing GammaValue or ViewMode keeps the current value, which for an instance from
            // GetInstance is 1.0 and the enum default.
            var gammaElement = element.Attribute(ns + "GammaValue");
            if (gammaElement != null)
            {
                this.GammaValue = (double)gammaElement;
            }
            var viewModeElement = element.Attribute(ns + "ViewMode");
            if (viewModeElement != null)
            {
                this.ViewMode = (ImageViewModeType) Enum.Parse(typeof(ImageViewModeType), viewModeElement.Value);
            }
            // Parses the colour string that SetValuesToXElement wrote with ConvertToString.
            this.Color = (Color)ColorConverter.ConvertFromString((string)element.Attribute(ns + "Color"));
            this.IsVisible = (bool)element.Attribute(ns + "IsVisible");
        }
        #endregion

        /// <summary>
        /// Every field is a value type or a string, so the member-wise copy shares nothing that can
        /// be changed through it.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as ViewSetting;
        }
        #endregion
    }
}
