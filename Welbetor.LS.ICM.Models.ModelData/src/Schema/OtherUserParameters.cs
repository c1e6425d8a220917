/*
 * Keeps user options that are saved to XML, next to runtime flags that are not. Maintenance mode
 * and offline-viewer mode each have a saved field and a runtime field. The private FromFile
 * setters copy each value they are given into the matching public runtime property. As a result,
 * loading and GenDefault set both fields, while later runtime changes leave the saved value alone.
 * GetInstance builds a new object and fills it through SetValuesFromXElement, and GetElement
 * writes five child elements back. The Fast100, CE brightfield and imaging range search flags are
 * never read or written by these methods.
 */
using System;
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// The [XmlIgnore] marks only affect System.Xml.Serialization. The hand-written GetElement and
    /// SetValuesFromXElement below choose on their own which values reach the file.
    /// </summary>
    [Serializable]
    public class OtherUserParameters 
    {
        /// <summary>
        /// The root element name, placed in the ICMSchemaUtil.NS namespace by both GetElement and
        /// SetValuesFromXElement.
        /// </summary>
        public const string Element_Name = "OtherUserParameters";

        /// <summary>
        /// フォルダ分割方法
        /// </summary>
        private Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod folderDividingMethod;

        /// <summary>
        /// ファイルに保存されたメンテナンスモードフラグ
        /// </summary>
        private bool asMaintenanceModeFromFile;       

        /// <summary>
        /// ファイルに保存されたオフラインビューワー起動フラグ
        /// </summary>
        private bool isOffLineViewerModeFromFile;

        /// <summary>
        /// z-step幅の調整モード
        /// </summary>
        private ZProperStepMode zProperStepMode;

        /// <summary>
        /// 記録時に保存設定ウィンドウを表示するかどうか
        /// </summary>
        private bool isShownSaveSettingWindowAtRec;

        #region [Don't serialize]

        /// <summary>
        /// メンテナンスモードフラグ
        /// </summary>
        private bool asMaintenanceMode;

        /// <summary>
        /// offline-viewer起動フラグ
        /// </summary>
        private bool isOffLineViewerMode;

        /// <summary>
        /// TL:Fast100を使用するかどうか
        /// </summary>
        private bool isUsingFast100TimeLapseEnabled;

        /// <summary>
        /// TL:CEをbrightfieldで使用するかどうか
        /// </summary>
        private bool isUsingCEBrightFieldEnabled;

        /// <summary>
        /// 計測する際に各カメラの測定範囲外を自動で検索するか
        /// </summary>
        private bool isUsingImagingRangeSearchEnabled;

        #endregion

        /// <summary>
        /// フォルダ分割方法プロパティ
        /// </summary>
        public Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod FolderDividingMethod
        {
            get
            {
                return this.folderDividingMethod;
            }
            set
            {
                this.folderDividingMethod = value;
            }
        }

        /// <summary>
        /// ファイルに保存されたメンテナンスモードフラグ（設定時にAsMaintenanceModeも更新）
        /// </summary>
        private bool AsMaintenanceModeFromFile
        {
            get
            {
                return this.asMaintenanceModeFromFile;
            }
            set
            {
                this.asMaintenanceModeFromFile = value;
                // Setting the persisted value also resets the runtime flag, so loading or
                // GenDefault overwrites any runtime change.
                this.AsMaintenanceMode = value;
            }
        }


        /// <summary>
        /// ファイルに保存されたオフラインビューワー起動フラグ（設定時にIsOffLineViewerModeも更新）
        /// </summary>
        private bool IsOffLineViewerModeFromFile
        {
            get
            {
                return this.isOffLineViewerModeFromFile;
            }
            set
            {
                this.isOffLineViewerModeFromFile = value;
                // Like the maintenance-mode setter, this makes the runtime IsOffLineViewerMode
                // follow whatever value is loaded or defaulted.
                this.IsOffLineViewerMode = value;
            }
        }

        /// <summary>
        /// z-step幅の調整モード
        /// </summary>
        public ZProperStepMode ZProperStepMode
        {
            get
            {
                return this.zProperStepMode;
            }
            set
            {
                this.zProperStepMode = value;
            }
        }

        /// <summary>
        /// 記録時に保存設定ウィンドウを表示するかどうか
        /// </summary>
        public bool IsShownSaveSettingWindowAtRec
        {
            get
            {
                return this.isShownSaveSettingWindowAtRec;
            }
            set
            {
                this.isShownSaveSettingWindowAtRec = value;
            }
        }

        /// <summary>
        /// AsMaintenanceMode
        /// [XmlIgnore]
        /// </summary>
        [XmlIgnore]
        public bool AsMaintenanceMode
        {
            get
            {
                return this.asMaintenanceMode;
            }
            set
            {
                this.asMaintenanceMode = value;
            }
        }

        /// <summary>
        /// IsOffLineViewerMode
        /// </summary>
        [XmlIgnore]
        public bool IsOffLineViewerMode
        {
            get
            {
                return this.isOffLineViewerMode;
            }
            set
            {
                this.isOffLineViewerMode = value;
            }
        }

        /// <summary>
        /// IsUsingFast100TimeLapseEnabled
        /// </summary>
        [XmlIgnore]
        public bool IsUsingFast100TimeLapseEnabled
        {
            get
            {
                return this.isUsingFast100TimeLapseEnabled;
            }
            set
            {
                this.isUsingFast100TimeLapseEnabled = value;
            }
        }

        /// <summary>
        /// IsUsingCEBrightFieldEnabled
        /// </summary>
        [XmlIgnore]
        public bool IsUsingCEBrightFieldEnabled
        {
            get
            {
                return this.isUsingCEBrightFieldEnabled;
            }
            set
            {
                this.isUsingCEBrightFieldEnabled = value;
            }
        }

        /// <summary>
        /// IsUsingImagingRangeSearchEnabled
        /// </summary>
        [XmlIgnore]
        public bool IsUsingImagingRangeSearchEnabled
        {
            get
            {
                return isUsingImagingRangeSearchEnabled;
            }
            set
            {
                isUsingImagingRangeSearchEnabled = value;
            }
        }

        #region I/Oメソッド
        /// <summary>
        /// XMLファイルよりインスタンスを作成します。
        /// </summary>
        /// <param name="element"></param>
        public static OtherUserParameters GetInstance(XElement element)
        {
            // Fields whose elements are absent keep the constructor defaults: false for bools and
            // the enum default for ZProperStepMode.
            OtherUserParameters param = new OtherUserParameters();
            // A null element makes the first element.Element call in SetValuesFromXElement throw
            // NullReferenceException.
            param.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return param;
        }

        /// <summary>
        /// XML要素を作る
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            // Values are stored as child elements rather than attributes, unlike the other setting
            // classes.
            XElement root = new XElement(ns + Element_Name);

            // An enum content value is written as its ToString name, which is the form Enum.Parse
            // reads back on load.
            root.Add(new XElement(ns + "FolderDividingMethod", this.FolderDividingMethod));

            // The persisted value is written here, not the current runtime AsMaintenanceMode.
            root.Add(new XElement(ns + "AsMaintenanceMode", this.AsMaintenanceModeFromFile));

            // Only the saved offline-viewer value is written, so a runtime switch does not persist
            // unless the file value is changed.
            root.Add(new XElement(ns + "IsOffLineViewerMode", this.IsOffLineViewerModeFromFile));

            // Written as the enum name, so renaming an enum member breaks loading of older files
            // that hold the old name.
            root.Add(new XElement(ns + "ZProperStepMode", this.ZProperStepMode));

            // A bool content value is written through XmlConvert as lowercase "true" or "false".
            root.Add(new XElement(ns + "IsShownSaveSettingWindowAtRec", this.IsShownSaveSettingWindowAtRec));

            return root;
        }

        /// <summary>
        /// This expects to run on a freshly constructed instance, because elements that are absent
        /// leave the current values unchanged.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // FolderDividingMethod, AsMaintenanceMode and IsOffLineViewerMode are required: a
            // missing element throws.
            this.FolderDividingMethod = (Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod)Enum.Parse(typeof(Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod), element.Element(ns + "FolderDividingMethod").Value);

            // The explicit bool cast parses with XmlConvert, so "true", "false", "1" and "0" are
            // accepted, while "True" throws FormatException. Going through the private setter also
            // sets the runtime AsMaintenanceMode.
            this.AsMaintenanceModeFromFile = (bool)element.Element(ns + "AsMaintenanceMode");

            // Same parsing rules as AsMaintenanceMode, and it also updates the runtime
            // IsOffLineViewerMode through the private setter.
            this.IsOffLineViewerModeFromFile = (bool)element.Element(ns + "IsOffLineViewerMode");

            // ZProperStepMode and IsShownSaveSettingWindowAtRec are optional, so files without
            // them still load with the enum default and false.
            XElement zProperStepModeElement = element.Element(ns + "ZProperStepMode");
            // If the element is present but holds an unknown name or an empty string, Enum.Parse
            // throws ArgumentException. A numeric string such as "1" parses as the matching value.
            if (zProperStepModeElement != null)
            { this.ZProperStepMode = (ZProperStepMode)Enum.Parse(typeof(ZProperStepMode), zProperStepModeElement.Value); }

            // This element is read with the same bool rules as the required flags, but only when
            // it exists.
            XElement saveSettingWindowElement = element.Element(ns + "IsShownSaveSettingWindowAtRec");
            if (saveSettingWindowElement != null)
            { this.IsShownSaveSettingWindowAtRec = (bool)saveSettingWindowElement; }

        }
        #endregion

        /// <summary>
        /// The initializer assigns through the private FromFile setters, so the runtime maintenance
        /// and offline-viewer flags start false as well. The three runtime-only flags are not
        /// touched and stay false.
        /// </summary>
        public static OtherUserParameters GenDefault()
        {
            // ZProperStepMode is not set here, so it keeps the enum default value.
            OtherUserParameters result = new OtherUserParameters()
            {
                FolderDividingMethod = Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod.ByWell,
                AsMaintenanceModeFromFile = false,
                IsOffLineViewerModeFromFile = false,
                IsShownSaveSettingWindowAtRec = false
            };

            // Each call returns a new instance, so a caller can change it without affecting
            // others.
            return result;
        }
    }
}
