/*
 * Holds per-user options for folder dividing, maintenance mode, offline viewer mode and fast
 * time-lapse, and maps the first three to child elements of an OtherUserParameters element. Each
 * mode has two copies: the value loaded from file, set only through private properties during
 * loading or GenDefault, and a public current value that those private setters also overwrite.
 * GetElement writes the loaded copies, so the public mode properties can change for the running
 * session without the change being saved. IsUsingFastTimeLapseEnabled is neither read nor written
 * by the XML methods and stays false after GetInstance.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// その他ユーザーパラメーター
    /// </summary>
    [Serializable]
    public class OtherUserParameters
    {
        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "OtherUserParameters";

        /// <summary>
        /// フォルダ分割方法
        /// </summary>
        private EFolderDividingMethod folderDividingMethod;

        /// <summary>
        /// メンテナンスモード（ロードしたもの）
        /// </summary>
        private bool asMaintenanceModeFromFile;

        /// <summary>
        /// オフラインビューアーモード。（ロードしたもの
        /// </summary>
        private bool isOffLineViewerModeFromFile;

        /// <summary>
        /// メンテナンスモード
        /// </summary>
        private bool asMaintenanceMode;

        /// <summary>
        /// オフラインビューアーモード
        /// </summary>
        private bool isOffLineViewerMode;

        /// <summary>
        /// 高速連続取得を利用するか（R104限定）
        /// </summary>
        private bool isUsingFastTimeLapseEnabled;

        /// <summary>
        /// フォルダ分割方法
        /// </summary>
        public EFolderDividingMethod FolderDividingMethod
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
        /// Setting this also sets AsMaintenanceMode, so after loading both hold the file value
        /// until the public property is changed.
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
                this.AsMaintenanceMode = value;
            }
        }

        /// <summary>
        /// This uses the same pairing as AsMaintenanceModeFromFile: setting it also overwrites
        /// IsOffLineViewerMode.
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
                this.IsOffLineViewerMode = value;
            }
        }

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

        public bool IsUsingFastTimeLapseEnabled
        {
            get
            {
                return this.isUsingFastTimeLapseEnabled;
            }

            set
            {
                this.isUsingFastTimeLapseEnabled = value;
            }
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static OtherUserParameters GetInstance(XElement element)
        {
            var value = new OtherUserParameters();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // The enum is written as its name, which Enum.Parse in SetValuesFromXElement turns
            // back into the value.
            element.Add(new XElement(ns + "FolderDividingMethod", this.FolderDividingMethod));
            // This writes the loaded value, not AsMaintenanceMode, so a session change through the
            // public property never reaches the file.
            element.Add(new XElement(ns + "AsMaintenanceMode", this.AsMaintenanceModeFromFile));
            element.Add(new XElement(ns + "IsOffLineViewerMode", this.IsOffLineViewerModeFromFile));

            return element;
        }

        /// <summary>
        /// 要素から値設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing FolderDividingMethod element throws on .Value, and a name that is not a
            // member of EFolderDividingMethod makes Enum.Parse throw.
            this.FolderDividingMethod = (EFolderDividingMethod)Enum.Parse(typeof(EFolderDividingMethod), element.Element(ns + "FolderDividingMethod").Value);
            // Assigning through the private property also sets the public mode. A missing element
            // makes the bool cast throw.
            this.AsMaintenanceModeFromFile = (bool)element.Element(ns + "AsMaintenanceMode");
            this.IsOffLineViewerModeFromFile = (bool)element.Element(ns + "IsOffLineViewerMode");
        }

        /// <summary>
        /// デフォルト値取得
        /// </summary>
        /// <returns></returns>
        public static OtherUserParameters GenDefault()
        {
            // Uses the private FromFile setters so that the public modes start equal to the saved
            // defaults.
            var ret = new OtherUserParameters
            {
                FolderDividingMethod = EFolderDividingMethod.None,
                AsMaintenanceModeFromFile = false,
                IsOffLineViewerModeFromFile = false,
            };

            return ret;
        }
    }
}
