/*
 * Represents one preset of channel settings kept as an XML file: a FileInformation header plus a
 * ChannelList, with an optional file path and a flag marking system-defined presets. Load builds
 * an instance from a path and reads both children; it logs any failure through Provider.Current
 * and returns null. Save stamps the structure version and writes GetElement's output back to
 * FileNameFullPath. Delete removes the file unless the preset is system-defined or has no path.
 * Name and Description read through to FileInformation, so they need it set.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ViewerでプリセットされているChannelの設定
    /// </summary>
    [Serializable]
    public class PresetChannelList : ICloneable
    {
        
        /// <summary>
        /// Element_Name
        /// </summary>
        public const string Element_Name = "PresetChannelList";

        /// <summary>
        /// 登録されているチャンネル情報ファイルの拡張子.
        /// </summary>
        public const string PresetChannelFileExtention = ".xml";

        /// <summary>
        /// 構造Version.
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// 1.0.0版の構造Version
        /// </summary>
        public const string Struct_Version1 = "1.0";

        /// <summary>
        /// 現CurrentVersion.
        /// </summary>
        public const string Current_Version = "1.0";

        #region Serialize

        private string structVersion;

        #endregion Serialize

        #region Serialize Class Properties
        /// <summary>
        /// User定義のチャンネル情報の連番番号.
        /// </summary>
        [XmlIgnore]
        public int Number { get; set; }

        /// <summary>
        /// 初期状態で登録されている標準のシステム定義チャンネル情報か？
        /// </summary>
        [XmlIgnore]
        public bool IsSystemPreset { get; }

        /// <summary>
        /// 登録されているチャンネル情報の名称.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            // Throws when FileInformation is null, for example on an instance built by the
            // constructor alone and not yet loaded.
            get
            {
                return this.FileInformation.Name;
            }
        }

        /// <summary>
        /// 登録されているチャンネル情報の説明.
        /// </summary>
        [XmlIgnore]
        public string Description
        {
            get
            {
                return this.FileInformation.Description;
            }
        }

        /// <summary>
        /// Gets チャンネル情報ファイルのフルパス.
        /// </summary>
        /// <value>
        /// チャンネル情報ファイルのフルパス.<br />
        /// システム定義のチャンネル情報の場合、<c>NULL</c>.
        /// </value>
        [XmlIgnore]
        public string FileNameFullPath { get; }

        /// <summary>
        /// Gets or sets シリアライズされたファイルの構造Version
        /// システム定義のCHではnull
        /// </summary>
        /// <value>
        /// The シリアライズされたファイルの構造Version.
        /// </value>
        public string StructVersion
        {
            get
            {
                return this.structVersion;
            }
            set
            {
                this.structVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets ファイル情報
        /// </summary>
        /// <value>ファイル情報.</value>
        public FileInformation FileInformation { get;  set; }

        /// <summary>
        /// Gets or sets チャンネルリストのオブジェクトのインスタンス
        /// </summary>
        /// <value>チャンネルリストのオブジェクトのインスタンス.</value>
        public ChannelList Channels { get; set; }
        #endregion

        #region Constructor etc.
        /// <summary>
        /// A system preset never keeps a path. With isSystemPreset true, FileNameFullPath is null
        /// whatever path is passed, so Delete returns at once and Save hands ICMSchemaUtil.Save a
        /// null path.
        /// </summary>
        public PresetChannelList(string path = null,bool isSystemPreset = false)
        {
            this.FileNameFullPath = isSystemPreset ? null : path;
            this.IsSystemPreset = isSystemPreset;
        }

        public override string ToString()
        {
            // For Number 3 and a system preset named Sample with four channels this gives
            // "#3:Sample(ch:4)(System)". Both FileInformation and Channels must be set, or the
            // call throws.
            return string.Format(
                "#{0}:{1}(ch:{2}){3}",
                this.Number,
                this.Name,
                this.Channels.Count(),
                this.IsSystemPreset ? "(System)" : "");
        }
        #endregion

        public static PresetChannelList Load(string path, bool isSystem)
        {
            // The instance is built before reading so that it carries the path and system flag. On
            // failure the method returns null instead of throwing, so callers must check the
            // result for null.
            var presetChannelList = new PresetChannelList(path, isSystem);
            try
            {
                XElement element = ICMSchemaUtil.Load(path);
                presetChannelList.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            }
            catch (Exception ex)
            {
                // Any exception thrown by ICMSchemaUtil.Load or SetValuesFromXElement ends here.
                // It is logged together with the path and is not rethrown.
                Provider.Current.WriteLog(new HandledException
                {
                    InnerException = ex,
                    Information = "PresetChannelListのdeSerializeに失敗, " + path
                });
                return null;
            }
            return presetChannelList;
        }

        #region Xmlシリアライズ・デシリアライズ
        /// <summary>
        /// 登録されているチャンネル情報ファイルを保存.
        /// </summary>
        public void Save()
        {
            // StructVersion is overwritten with Struct_Version before serialising, so a saved file
            // carries the current structure version whatever the instance held before.
            this.StructVersion = Struct_Version;
            ICMSchemaUtil.Save(this.FileNameFullPath, this.GetElement(), null);
        }



        /// <summary>
        /// 登録されているチャンネル情報ファイルを削除
        /// </summary>
        public void Delete()
        {
            // System presets and presets without a path have no file of their own, so the call
            // returns without deleting or logging anything.
            if (this.IsSystemPreset || string.IsNullOrEmpty(this.FileNameFullPath))
            {
                return;
            }

            File.Delete(this.FileNameFullPath);
            // The log entry is written only after File.Delete returns; if the delete throws,
            // nothing is logged here.
            Provider.Current.WriteLog(new OperationLog { Information = "Preset [" + this.FileNameFullPath + "] has deleted." });
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // StructVersion can be null here, since loading never sets it; SetAttributeValue with
            // a null value leaves the attribute out.
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            if (this.FileInformation != null)
            {
                element.Add(this.FileInformation.GetElement("FileInformation"));
            }

            if (this.Channels != null)
            {
                element.Add(this.Channels.GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Reads only the FileInformation and ChannelList children and stores clones of the
            // parsed objects. The StructVersion attribute that GetElement writes is not read back,
            // so StructVersion stays null after Load.
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation")).Clone() as FileInformation;
            this.Channels = ChannelList.GetInstance(element.Element(ns + "ChannelList")).Clone() as ChannelList;
        }

        public object Clone()
        {            
                // Channels and FileInformation are cloned, and the path and system flag are
                // carried over. Number and StructVersion are not copied, so the clone starts with
                // 0 and null. A null Channels or FileInformation makes this throw.
                var newClone = new PresetChannelList(this.FileNameFullPath, this.IsSystemPreset)
                {
                    Channels = this.Channels.Clone() as ChannelList,
                    FileInformation = this.FileInformation.Clone() as FileInformation,
                };

                return newClone;            
           
        }
        #endregion Xmlシリアライズ・デシリアライズ
    }
}
