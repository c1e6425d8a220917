/*
 * Aggregates the settings and summary of one imaging measurement as public properties. These cover
 * identity, timing, plate layout, channels, lenses, focus, timelapse, environment control, storage
 * and optics, in a form XmlSerializer can write and read. Members marked XmlIgnore, such as the
 * MIP/SUM flags, stitching targets and image sizes, exist only at runtime and are not written to
 * the XML. Per-well or per-area overrides live in SpecializedSettings and are linked through two
 * relation lists. GetSubItemByWell and GetSubItemByArea resolve a well or area to its override by
 * following a relation row's SubItemUID to the setting with that UniqueID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
// WellIdxSubItemIx and AreaIDSubItemIx are nested in ImagingProtocolProvider.
using static Welbetor.LS.ICM.Model.Models.ImagingProtocolProvider;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ImagingProtocolProviderとCellVoyagerDataCreatorとDataTransportとのデータのやりとりで使用する集約データサンプルイメージング測定結果
    /// </summary>
    [Serializable]
    public class MeasurementResult
    {
        /// <summary>
        /// XMLファイルのバージョン
        /// </summary>
        private FileVersion fileVersion = new FileVersion() { Major = 1, Miner = 0, Date = new DateTime(2013, 12, 17) };
        /// <summary>
        /// A new instance reports version 1.0 from the field initializer; deserializing XML that
        /// contains a FileVersion element replaces it through this setter.
        /// </summary>
        public FileVersion FileVersion
        {
            get { return this.fileVersion; }
            set { this.fileVersion = value; }
        }

        /// <summary>
        /// 測定UUID
        /// </summary>
        public string MeasurementUUID { get; set; }

        /// <summary>
        /// 製品モデル
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// 製品番号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// ファイル作成時のソフトウェアバージョン
        /// </summary>
        public string SoftVersion { get; set; }

        /// <summary>
        /// 測定日時（開始）
        /// </summary>
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 測定日時（終了）
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 記録状態
        /// </summary>
        public ERecordingStatus RecordingStatus { get; set; }

        /// <summary>
        /// 添付情報
        /// </summary>
        public Attachment Attachment { get; set; }

        /// <summary>
        /// 対象サンプル
        /// </summary>
        public SampleContainer SampleContainer { get; set; }

        /// <summary>
        /// ウェル列数
        /// </summary>
        public int ColumnCount { get; set; }

        /// <summary>
        /// ウェル行数
        /// </summary>
        public int RowCount { get; set; }

        /// <summary>
        /// 測定に使用するチャンネル
        /// </summary>
        public List<Channel> Channels { get; set; }

        /// <summary>
        /// 対物レンズ及びオートフォーカス設定
        /// </summary>
        public List<ObjectiveLens> ObjectiveLensList { get; set; }

        /// <summary>
        /// 対物レンズ設定
        /// </summary>
        public ObjectiveLens ObjectiveLens1 { get { return this.ObjectiveLensList.First(); } }

        /// <summary>
        /// Z方向設定情報
        /// </summary>
        public ZSetting ZStackConditions { get; set; }

        /// <summary>
        /// AF使用可能
        /// </summary>
        public bool IsAFAvailable { get; set; }

        /// <summary>
        /// SF有効使用可能
        /// </summary>
        /// <remarks>この変数は格納されていない可能性がある</remarks>
        public bool IsSFAvailable { get; set; }

        /// <summary>
        /// フォーカス制御設定
        /// </summary>
        public FocusSetting FocusCondition { get; set; }

        /// <summary>
        /// タイムラプス測定設定
        /// </summary>
        public TimelapsSetting TimelapsCondition { get; set; }

        /// <summary>
        /// ウェルごとに同一撮影位置を使うか
        /// </summary>
        public bool UsesSameAreaParWell { get; set; }

        /// <summary>
        /// 同一撮影位置を使うウェル
        /// </summary>
        public Well SameAreaUsingWell { get; set; }

        /// <summary>
        /// ウェル情報
        /// </summary>
        public List<Well> Wells { get; set; }

        /// <summary>
        /// ウェル単位測定並びピギーモード
        /// </summary>
        public ESubItemKeyMode SpecializedSettingsBy { get; set; }

        /// <summary>
        /// ウェル単位測定並びピギーモード
        /// </summary>
        public List<MeasurementSettingSubItem> SpecializedSettings { get; set; }

        /// <summary>
        /// ウェル単位測定時穴毎の番号
        /// </summary>
        public List<WellIdxSubItemIx> SpecializedSettingAndWellRelations { get; set; }

        /// <summary>
        /// ピギーモード時穴毎の番号
        /// </summary>
        public List<AreaIDSubItemIx> SpecializedSettingAndAreaRelations { get; set; }

        /// <summary>
        /// CO2コントロールの有無
        /// </summary>
        public BoolSettingItemBase IsCO2ControlEnabled { get; set; }

        /// <summary>
        /// ガスフローの有無
        /// </summary>
        public BoolSettingItemBase IsFlowControlEnabled { get; set; }

        /// <summary>
        /// 温度コントロールの有無
        /// </summary>
        public BoolSettingItemBase IsTemperatureControlEnabled { get; set; }

        /// <summary>
        /// CO2濃度
        /// </summary>
        public NumericSettingItemBase<decimal> CO2Concentration_percent { get; set; }

        /// <summary>
        /// CO2流量
        /// </summary>
        public NumericSettingItemBase<decimal> CO2Gasflow_mlPerMin { get; set; }

        /// <summary>
        /// チャンバ設定温度
        /// </summary>
        public NumericSettingItemBase<decimal> ChamberTemperature_degree { get; set; }

        /// <summary>
        /// ファイル分割方式
        /// </summary>
        public EFolderDividingMethod FolderDividingMethod { get; set; }

        /// <summary>
        /// 保存測定データ構造
        /// </summary>
        public DimensionsInfo DimensionsInfo { get; set; }

        /// <summary>
        /// 全チャンネル合計画像数
        /// </summary>
        public int TotalImageCount { get; set; }

        /// <summary>
        /// 合計ファイル容量
        /// </summary>
        public double TotalFileSize_MB { get; set; }

        /// <summary>
        /// 測定条件情報記述欄
        /// </summary>
        public List<DescriptionItem> Descriptions { get; set; }

        /// <summary>
        /// ダイクロイック
        /// </summary>
        public string Dichroic { get; set; }

        /// <summary>
        /// CSUヘッドのピンホールディスク
        /// </summary>
        public PinholeDisk PinholeDisk { get; set; }

        /// <summary>
        /// CSUヘッドの駆動速度
        /// </summary>
        public int PinholeDiskSpeed_rpm { get; set; }

        /// <summary>
        /// シャッター管理の有無
        /// </summary>
        public bool DoShutterManagement { get; set; }

        /// <summary>
        /// Backing field for the shading correction setting; it stays null until assigned.
        /// </summary>
        private FlatFieldCorrectSetting flatFieldCorrectSetting;
        /// <summary>
        /// シェーディング補正設定
        /// </summary>
        public FlatFieldCorrectSetting FlatFieldCorrectSetting
        {
            get { return this.flatFieldCorrectSetting; }
            set { this.flatFieldCorrectSetting = value; }
        }

        /// <summary>
        /// 測定に使用するカメラ情報
        /// </summary>
        public CameraConnectionInfo Camera { get; set; }

        /// <summary>
        /// ステッチ制御
        /// </summary>
        public StitchParameter StitchParameter { get; set; }

        /// <summary>
        /// MIPとSUM用のフラグ
        /// </summary>
        [XmlIgnore()]
        public bool mip { get; set; }
        /// <summary>
        /// Runtime-only companion of mip; as with the other XmlIgnore members, deserialized objects
        /// get the default false.
        /// </summary>
        [XmlIgnore()]
        public bool sum { get; set; }

        /// <summary>
        /// Runtime-only stitching target area; not saved to or restored from the XML.
        /// </summary>
        [XmlIgnore()]
        public Area StitchingArea { get; set; }

        /// <summary>
        /// Runtime-only stitching target well; like StitchingArea it is null after deserialization.
        /// </summary>
        [XmlIgnore()]
        public Well StitchingWell { get; set; }

#region SampleImageCreatorライブラリとのインターフェース

#region DataInfo

        /// <summary>
        /// 対物の1画像のY解像度
        /// </summary>
        [XmlIgnore()]
        public int ImageSizeY { get; set; }

        /// <summary>
        /// 対物の1画像のX解像度
        /// </summary>
        [XmlIgnore()]
        public int ImageSizeX { get; set; }

        /// <summary>
        /// Runtime-only objective lens ID number; not written to the XML, so it must be set again
        /// after loading.
        /// </summary>
        [XmlIgnore()]
        public int ObjectiveLensIDNum { get; set; }                    //対物IdxからObjectiveLensIDへの変換が必要。これを持つことで取り出しが簡単になる

#endregion

#endregion

        /// <summary>
        /// Two-step lookup: find the relation row whose WellIndex equals well.Number, then return
        /// the setting whose UniqueID equals that row's SubItemUID. For example, well 5 with row
        /// {WellIndex 5, SubItemUID X} yields the setting with UniqueID X. No row, or no setting
        /// with that ID, gives null. SingleOrDefault throws InvalidOperationException when more
        /// than one row or setting matches.
        /// </summary>
        public MeasurementSettingSubItem GetSubItemByWell(Well well)
        {
            // Unlike GetSubItemByArea, there is no null check on the relation list here, so a null
            // SpecializedSettingAndWellRelations throws ArgumentNullException.
            WellIdxSubItemIx row = this.SpecializedSettingAndWellRelations.SingleOrDefault(row1 => row1.WellIndex == well.Number);
            if (row != null)
            {
                return this.SpecializedSettings.SingleOrDefault(sp => sp.UniqueID == row.SubItemUID);
            }

            return null;
        }
        public MeasurementSettingSubItem GetSubItemByArea(Area area)
        {
            // A measurement without area relations has no per-area overrides, so null is returned
            // before any lookup.
            if (this.SpecializedSettingAndAreaRelations == null) { return null; }
            // Areas are matched by UniqueID, not by any number. Duplicate rows for the same area
            // make SingleOrDefault throw.
            AreaIDSubItemIx row = this.SpecializedSettingAndAreaRelations.SingleOrDefault(row1 => row1.AreaUID == area.UniqueID);
            if (row != null)
            {
                return this.SpecializedSettings.SingleOrDefault(sp => sp.UniqueID == row.SubItemUID);
            }
            return null;
        }
    }
}
