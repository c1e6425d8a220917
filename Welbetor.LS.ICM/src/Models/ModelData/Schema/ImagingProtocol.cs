/*
 * Holds one complete set of imaging conditions and turns it to and from XML under
 * ICMSchemaUtil.NS. The conditions cover objective lenses, channels, the pinhole disk, wells, Z,
 * focus, time-lapse, flat-field correction and image-output flags. GetInstance builds a default
 * instance and fills it from an ImagingProtocol element, and GetElement writes the parts back in a
 * fixed order. Per-well and per-area override sub-items live in an observable list and in two
 * dictionaries, one keyed by Well and one by Area, and are saved as a separate SpecialSubItems
 * element. SubItemKeyMode picks which dictionary lookups use. Index helpers turn 1-based well,
 * area, field and channel indices into objects, mostly through the enabled wells and channels,
 * then find the matching sub-item to work out Z slice counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 測定条件設定データ一式
    /// </summary>
    [Serializable]
    public class ImagingProtocol : ICloneable
    {
        #region Public/Protected定数
        /// <summary> XMLタグ名称：ImagingProtocol </summary>
        public const string Element_Name = @"ImagingProtocol";
        /// <summary> 対物レンズリスト </summary>
        public const string ObjectiveList_Element_Name = @"ObjectiveList";
        /// <summary> 特殊Well/Area測定 SubItems </summary>
        public const string SpecialSubItems_Element_Name = @"SpecialSubItems";
        /// <summary> 特殊Well/Area測定 SubItems </summary>
        public const string WellSubItems_Element_Name = @"WellSubItems";
        /// <summary>
        /// Name of the SpecialSubItems child that holds the Area-keyed sub-items; WellSubItems
        /// holds the Well-keyed ones.
        /// </summary>
        public const string AreaSubItems_Element_Name = @"AreaSubItems";
        /// <summary> 構造バージョン </summary>
        public const string Struct_Version = @"1.0";
        #endregion

        #region プライベート変数
        /// <summary> 構造バージョン  </summary>
        private string structVersion;
        /// <summary> 対物レンズリスト </summary>
        private List<ObjectiveLens> objectiveList = new List<ObjectiveLens>();
        /// <summary>
        /// Has no initializer, so it stays null until it is set or read from XML; GetElement,
        /// EnabledChannels and the Z slice helpers dereference it.
        /// </summary>
        private ChannelList channelList;
        /// <summary>
        /// Also starts null, and GetElement calls GetElement on it without a check.
        /// </summary>
        private PinholeDiskSetting pinholeDiskSetting;
        /// <summary>
        /// The fields from here on start from defaults, so an instance built by the constructor
        /// alone already has usable wells and Z, focus, time-lapse and flat-field settings.
        /// </summary>
        private Wells wells = new Wells();
        private ZSetting zSetting = ZSetting.GenDefault();
        /// <summary>
        /// Focus uses the GenDefault_ICM variant, not a plain GenDefault like the settings around
        /// it.
        /// </summary>
        private FocusSetting focusSetting = FocusSetting.GenDefault_ICM();
        private TimelapsSetting timelapsSetting = TimelapsSetting.GenDefault();
        private FlatFieldCorrectSetting flatFieldCorrectSetting = FlatFieldCorrectSetting.GenDefault();
        /// <summary> プライオリティMode </summary>
        private PriorityMode priorityMode;
        /// <summary> 
        ///  選択中Well
        /// </summary>
        private Well selectedWell;

        /// <summary> 
        /// 現在のArea 
        /// </summary>
        private Area currentArea;

        /// <summary> 好野保存する画像出力情報 </summary>
        private SaveImageFileInfo imageFileInfo = SaveImageFileInfo.GenDefault();

        /// <summary>
        /// Starts as one Area that holds a single default Field; it is exposed as OneArea and
        /// cloned by Clone, but it is not written to XML.
        /// </summary>
        private Area oneArea = new Area()
        {
            Fields = new List<Welbetor.LS.ICM.Models.ModelData.Schema.Field>()
            {
                new Field()
            }
        };

        /// <summary> 特殊Well/Area測定 SubItems 　リスト  </summary>
        private ObservableCollection<MeasurementSettingSubItem> measurementSettingSubItems = new ObservableCollection<MeasurementSettingSubItem>();
        /// <summary> 特殊Well/Area測定 SubItems 辞書 WellKey  Well <-- MeasurementSettingSubItem(Value)</summary>
        private Dictionary<Well, MeasurementSettingSubItem> wellSubItemDic = new Dictionary<Well, MeasurementSettingSubItem>();
        /// <summary> 特殊Well/Area測定 SubItems 辞書 Area Key Area <-- MeasurementSettingSubItem(Value)  </summary>
        private Dictionary<Area, MeasurementSettingSubItem> areaSubItemDic = new Dictionary<Area, MeasurementSettingSubItem>();

        /// <summary>
        /// Starts as Area, and the SubItemKeyMode setter is the only place that changes it.
        /// </summary>
        private ESubItemKeyMode subItemKeyMode = ESubItemKeyMode.Area;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImagingProtocol()
        {
            // SetValuesFromXElement overwrites this with the StructVersion attribute, which
            // becomes null if the attribute is absent.
            this.StructVersion = Struct_Version;
        }
        #endregion

        #region publicプロパティー
        /// <summary> 構造バージョン </summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }
        /// <summary> 対物レンズリスト </summary>
        public List<ObjectiveLens> ObjectiveList
        {
            get { return this.objectiveList; }
            set { this.objectiveList = value; }
        }
        public ChannelList ChannelList
        {
            get { return this.channelList; }
            set { this.channelList = value; }
        }
        public PinholeDiskSetting PinholeDiskSetting
        {
            get { return this.pinholeDiskSetting; }
            set { this.pinholeDiskSetting = value; }
        }
        public Wells Wells
        {
            get { return this.wells; }
            set { this.wells = value; }
        }
        public ZSetting ZSetting
        {
            get { return this.zSetting; }
            set { this.zSetting = value; }
        }
        public FocusSetting FocusSetting
        {
            get { return this.focusSetting; }
            set { this.focusSetting = value; }
        }

        public TimelapsSetting TimelapsSetting
        {
            get { return this.timelapsSetting; }
            set { this.timelapsSetting = value; }
        }

        public FlatFieldCorrectSetting FlatFieldCorrectSetting
        {
            get { return this.flatFieldCorrectSetting; }
            set { this.flatFieldCorrectSetting = value; }
        }

        public SaveImageFileInfo ImageFileInfo
        {
            get { return this.imageFileInfo; }
            set { this.imageFileInfo = value; }
        }


        /// <summary>
        /// ImageViewSetting 取得
        /// </summary>
        public ImageViewSetting GetImageViewSetting()
        {
            // The header carries the current local time with its offset and the name of the OS
            // user; the channel entries are then filled in by ToImageViewSetting.
            ImageViewSetting result = new ImageViewSetting()
            {
                FileInformation = new FileInformation
                {
                    Version = Struct_Version,
                    Name = "ImageViewSetting",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName
                },
            };
            // Passed by ref, but the method changes the object's channel list in place rather than
            // replacing it.
            this.ToImageViewSetting(ref result);
            return result;
        }

        /// <summary>
        /// ImageViewSetting 取得
        /// </summary>
        public void ToImageViewSetting(ref ImageViewSetting setting)
        {
            // Clearing first means a repeat call replaces the entries instead of adding to them.
            // One entry is added per channel in ChannelList order, whether or not the channel is
            // enabled.
            setting.ChannelViewSettingList.Clear();
            foreach (Channel ch in this.ChannelList)
            {
                setting.ChannelViewSettingList.Add(new ChannelViewSetting(ch.Number, ch.ViewSetting));
            }
        }
        /// <summary>
        /// OutputImageInfo 取得
        /// </summary>
        public OutputImageInfo GetOutputImageInfo()
        {
            // Uses the adjusted flags from GetImageFileInfoForOutput, not the stored ImageFileInfo
            // as it stands.
            return new OutputImageInfo()
            {
                FileInformation = new FileInformation
                {
                    Version = Struct_Version,
                    Name = "OutputImageInfo",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName
                },
                ImageFileInfo = this.GetImageFileInfoForOutput()
            };
        }

        /// <summary>
        /// SaveImageFileInfo情報を取得
        /// </summary>
        public SaveImageFileInfo GetImageFileInfoForOutput()
        {
            // MIP and SUM outputs are kept only for a real Z stack. For example, Slices = 1 with
            // ExistsMIP true gives false, while Slices = 5 keeps it true. ExistsSlice is copied as
            // it is.
            bool is3D = this.ZSetting.Slices > 1;
            SaveImageFileInfo ret = new SaveImageFileInfo()
            {
                ExistsSlice = this.ImageFileInfo.ExistsSlice,
                ExistsMIP = (is3D && this.ImageFileInfo.ExistsMIP),
                ExistsSUM = (is3D && this.ImageFileInfo.ExistsSUM),
            };
            return ret;
        }

        #endregion

        #region public method
        /// <summary>
        /// XElementからプロパティを取得し、インスタスを作る。
        /// </summary>
        /// <param name="element">子要素を含む、ImagingProtocolのXElement</param>
        /// <returns>インスタンス</returns>
        public static ImagingProtocol GetInstance(XElement element)
        {
            // Starts from the constructor defaults, so a SaveImageFileInfo element missing from
            // the XML leaves the default output info in place.
            ImagingProtocol result = new ImagingProtocol();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }
        /// <summary>
        /// 設定のXElement。
        /// </summary>
        /// <returns>子要素を含む、ImagingProtocolのXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            // Children are written in this fixed order. The sub-item list and dictionaries are not
            // part of this element; GetElementEx writes them separately.
            XElement result = new XElement(ns + Element_Name);
            result.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            result.Add(this.GetElementObjectiveList());
            result.Add(this.ChannelList.GetElement());
            result.Add(this.PinholeDiskSetting.GetElement());
            result.Add(this.Wells.GetElement(false));
            result.Add(this.ZSetting.GetElement());
            result.Add(this.FocusSetting.GetElement());
            result.Add(this.TimelapsSetting.GetElement());
            result.Add(this.FlatFieldCorrectSetting.GetElement());
            // ImageFileInfo is the only part written conditionally; every other part must be
            // non-null or this throws.
            if (this.ImageFileInfo != null) result.Add(this.ImageFileInfo.GetElement());

            return result;
        }
        /// <summary>
        /// XElementからプロパティに値を設定する
        /// </summary>
        /// <param name="element">子要素を含む、ImagingProtocolのXElement</param>
        private void SetValuesFromXElement(XElement element,
        XNamespace ns)
        {
            // Children are looked up by name, so their order in the XML does not matter, but each
            // lookup yields null when an element is missing and that null goes to the part's
            // GetInstance.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // The ObjectiveList element must be present, since GetInstanceObjectiveList enumerates
            // its children without a null check.
            this.ObjectiveList = GetInstanceObjectiveList(element.Element(ns + ObjectiveList_Element_Name));
            this.ChannelList = ChannelList.GetInstance(element.Element(ns + "ChannelList"));
            this.PinholeDiskSetting = PinholeDiskSetting.GetInstance(element.Element(ns + "PinholeDiskSetting"));
            this.Wells = ICM.Models.ModelData.Schema.Wells.GetInstance(element.Element(ns + "Wells"));
            this.ZSetting = ZSetting.GetInstance(element.Element(ns + "ZSetting"));
            this.FocusSetting = FocusSetting.GetInstance(element.Element(ns + "FocusSetting"));
            this.TimelapsSetting = TimelapsSetting.GetInstance(element.Element(ns + "TimelapsSetting"));
            this.FlatFieldCorrectSetting = FlatFieldCorrectSetting.GetInstance(element.Element(ns + "FlatFieldCorrectSetting"));

            // SaveImageFileInfo is optional: when it is absent, the current ImageFileInfo value is
            // kept.
            XElement elemImageFileInfo = element.Element(ns + "SaveImageFileInfo");
            if (elemImageFileInfo != null)
            {
                this.ImageFileInfo = SaveImageFileInfo.GetInstance(elemImageFileInfo);
            }
        }

        /// <summary>
        /// Writes one child per lens in list order; an empty list gives an empty ObjectiveList
        /// element, which GetInstanceObjectiveList reads back as an empty list.
        /// </summary>
        public XElement GetElementObjectiveList()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + ObjectiveList_Element_Name);

            for (int i = 0; i < this.ObjectiveList.Count; i++ )
            {
                result.Add(this.ObjectiveList[i].GetElement());
            }
            return result;
        }


        /// <summary>
        /// Every child element is parsed as an ObjectiveLens, whatever its name.
        /// </summary>
        private static List<ObjectiveLens> GetInstanceObjectiveList(XElement element)
        {
            List<ObjectiveLens> result = new List<ObjectiveLens>();

            foreach (XElement child in element.Elements())
            {
                result.Add(ObjectiveLens.GetInstance(child));
            }
            return result;
        }

        /// <summary>
        /// クローンを作る。
        /// </summary>
        /// <returns>ImagingProtocol</returns>
        public object Clone()
        {
            // MemberwiseClone copies value fields and leaves reference fields shared. Each
            // reference below is replaced with a clone. StructVersion and PriorityMode are not
            // replaced.
            ImagingProtocol result = (this.MemberwiseClone()) as ImagingProtocol;

            // Each part gets its own null check, so a null part stays null in the clone instead of
            // throwing.
            result.ImageFileInfo = this.ImageFileInfo == null ? null : this.ImageFileInfo.Clone() as SaveImageFileInfo;

            result.ChannelList = this.ChannelList == null ? null : this.ChannelList.Clone() as ChannelList;

            result.PinholeDiskSetting = this.PinholeDiskSetting == null ? null : this.PinholeDiskSetting.Clone() as PinholeDiskSetting;

            result.Wells = this.Wells == null ? null : this.Wells.Clone() as Wells;

            result.ZSetting = this.ZSetting == null ? null : this.ZSetting.Clone() as ZSetting;

            result.FocusSetting = this.FocusSetting == null ? null : this.FocusSetting.Clone() as FocusSetting;

            result.TimelapsSetting = this.TimelapsSetting == null ? null : this.TimelapsSetting.Clone() as TimelapsSetting;

            result.FlatFieldCorrectSetting = this.FlatFieldCorrectSetting == null ? null : this.FlatFieldCorrectSetting.Clone() as FlatFieldCorrectSetting;

            // When ObjectiveList is null, the clone keeps the null it got from MemberwiseClone.
            if (this.ObjectiveList != null)
            {
                result.ObjectiveList = new List<ObjectiveLens>();
                foreach(ObjectiveLens ob in this.ObjectiveList)
                {
                    result.ObjectiveList.Add(ob.Clone() as ObjectiveLens);
                }
            }

            // SelectedWell, OneArea and CurrentArea are cloned on their own, separately from Wells
            // and from the dictionary keys below. Sub-item lookups on the clone therefore depend
            // on how Well and Area compare as dictionary keys.
            result.SelectedWell = this.SelectedWell == null ? null : this.SelectedWell.Clone() as Well;

            result.OneArea = this.OneArea == null ? null : this.OneArea.Clone() as Area;

            result.CurrentArea = this.CurrentArea == null ? null : this.CurrentArea.Clone() as Area;

            // The list and both dictionaries each call Clone on their own sub-items, so one
            // sub-item held in both the list and a dictionary is cloned once for each.
            if (MeasurementSettingSubItems != null)
            {
                result.MeasurementSettingSubItems = new ObservableCollection<MeasurementSettingSubItem>();
                foreach (MeasurementSettingSubItem item in this.MeasurementSettingSubItems)
                {
                    result.MeasurementSettingSubItems.Add(item.Clone() as MeasurementSettingSubItem);
                }
            }

            if (this.WellSubItemDic != null)
            {
                result.WellSubItemDic = new Dictionary<Well, MeasurementSettingSubItem>();

                foreach (KeyValuePair<Well, MeasurementSettingSubItem> pair in this.WellSubItemDic)
                {
                     // Dictionary.Add throws if two cloned keys compare equal.
                     result.WellSubItemDic.Add(pair.Key.Clone() as Well, pair.Value.Clone() as MeasurementSettingSubItem);
                }
            }

            if (this.AreaSubItemDic != null)
            {
                result.AreaSubItemDic = new Dictionary<Area, MeasurementSettingSubItem>();

                foreach (KeyValuePair<Area, MeasurementSettingSubItem> pair in this.AreaSubItemDic)
                {
                    result.AreaSubItemDic.Add(pair.Key.Clone() as Area, pair.Value.Clone() as MeasurementSettingSubItem);
                }
            }


            return result;
        }
        #endregion

        #region Public/Protected メンバ
        /// <summary> プライオリティMode </summary>
        [XmlIgnore]
        public PriorityMode PriorityMode
        {
            // Marked XmlIgnore and absent from GetElement, so it is not persisted in either form.
            get { return this.priorityMode; }
            set { this.priorityMode = value; }
        }
        /// <summary> 有効なチャンネルたち </summary>
        [XmlIgnore]
        public List<Channel> EnabledChannels
        {
            get
            {
                // Builds a new list on every read, in ChannelList order; callers that index it
                // inside a loop rebuild it each time.
                return this.ChannelList.Where(ch => ch.IsEnabled).ToList();
            }
        }
        /// <summary> 有効なチャンネル数 </summary>
        [XmlIgnore]
        public int EnabledChannelsCount
        {
            get
            {
                return this.EnabledChannels.Count();
            }
        }

        /// <summary> 現在Well </summary>
        [XmlIgnore]
        public Well CurrentWell
        {
            get
            {
                // While wells share one setting, this returns Wells.SameSetting and ignores
                // SelectedWell.
                if (this.Wells.UsesSameSettingParWell)
                    return this.Wells.SameSetting;
                else
                    return this.SelectedWell;
            }
            set
            {
                // Common items from SameSetting are copied into the incoming well before it is
                // stored; a null value throws here. The setter stores SelectedWell even in shared
                // mode, where the getter still returns SameSetting.
                value.CopyCommonItem(this.Wells.SameSetting);
                this.SelectedWell = value;
            }
        }
        /// <summary> 
        /// 選択中Well
        /// </summary>
        [XmlIgnore]
        public Well SelectedWell
        {
            get { return this.selectedWell; }
            set { this.selectedWell = value; }
        }

        /// <summary> 有効なWellたち </summary>
        [XmlIgnore]
        public List<Well> EnabledWells
        {
            get
            {
                // Reads the wells field directly; the result is in collection order and is rebuilt
                // on each access.
                return this.wells.Where(w => w.IsEnabled).ToList();
            }
        }

        /// <summary> 全Wellが無視対象か </summary>
        [XmlIgnore]
        public bool IsAllWellIgnored
        {
            get
            {
                // All() returns true for an empty Wells collection, so a plate with no wells
                // counts as all ignored.
                return this.Wells.All(w => w.IsIgnore);
            }
        }
        /// <summary> 取りうるWell列挙（無視を除く、ジグザグ順に） </summary>
        [XmlIgnore]
        public List<Well> ZigZagWells
        {
            get
            {
                // Example: with enabled wells in rows 2, 3 and 4, row 2 comes in ascending Number,
                // row 3 descending and row 4 ascending again. Parity is counted from the first
                // enabled row, and a row in between with no enabled wells adds nothing but still
                // flips the direction.
                IEnumerable<Well> enabledWells = (from w in this.Wells where w.IsEnabled select w);
                List<Well> enabledWellList = enabledWells.ToList();

                List<Well> zigzagWells = new List<Well>();
                // The row range comes from the first and last enabled wells in collection order,
                // so Wells must be ordered by row. With no enabled well the list stays empty.
                if (enabledWellList.Count == 0)
                {
                    return zigzagWells;
                }
                int firstWellRow = enabledWells.First().Row;
                int lastWellRow = enabledWells.Last().Row;
                for (int i = firstWellRow; i <= lastWellRow; i++)
                {
                    if ((i - firstWellRow) % 2 == 0)
                    {
                        //奇数行は左から右へ
                        zigzagWells.AddRange(enabledWellList.Where(x => x.Row == i).OrderBy(x => x.Number).ToList());
                    }
                    else
                    {
                        //偶数行は右から左へ
                        zigzagWells.AddRange(enabledWellList.Where(x => x.Row == i).OrderByDescending(x => x.Number).ToList());
                    }
                }
                return zigzagWells;

            }
        }

        /// <summary>
        /// バッチキャプチャモードの設定
        /// </summary>
        [XmlIgnore]
        public Area OneArea
        {
            get { return this.oneArea; }
            set { this.oneArea = value; }
        }


        /// <summary>
        /// 現在Area
        /// </summary>
        [XmlIgnore]
        public Area CurrentArea
        {
            get { return this.currentArea; }
            set { this.currentArea = value; }
        }

        /// <summary> チャンネルのスライス数で少ないほうを採用して枚数へ </summary>
        public static int GetChannelZSliceNum(Channel c, ZSetting zr)
        {
            // Example with Slices = 10: All gives 10, Center1 gives 1, NSlices or CenterNSlices
            // with ZSliceNumber 3 gives 3, and any other mode falls back to 10.
            switch (c.ZParameter.ZStackMode)
            {
                case EChannelZStackMode.All:
                    return zr.Slices;
                case EChannelZStackMode.Center1:
                    return 1;
                case EChannelZStackMode.NSlices:
                case EChannelZStackMode.CenterNSlices:
                    return c.ZParameter.ZSliceNumber;
                default:
                    return zr.Slices;
            }
        }
        /// <summary> Well Indexを返す（何番目の有効Wellか、1起算） </summary>
        /// <param name="wellNumber">ウェル番号</param>
        /// <returns>所定のWell Index（なかったらnull）</returns>
        public int? GetWellIndex(int wellNumber)
        {
            // Returns the 1-based position among the enabled wells. For example, enabled wells
            // numbered 3, 5 and 8 give 2 for well 5, and a disabled or unknown number gives null.
            // EnabledWells is rebuilt on each loop pass.
            int result;
            for (result = 0; result < this.EnabledWells.Count; result++)
            {
                if (this.EnabledWells[result].Number == wellNumber) return result + 1;
            }
            return null;
        }

        public int? GetWellIndex(int col , int row)
        {
            // SingleOrDefault throws if more than one enabled well has this column and row. When
            // none matches, the method returns null.
            Well current = EnabledWells.Where(item => item.Column == col && item.Row == row).SingleOrDefault();
            if(current != null)
            {
                int wellNumber = current.Number;

                int result;
                for (result = 0; result < this.EnabledWells.Count; result++)
                {
                    if (this.EnabledWells[result].Number == wellNumber) return result + 1;
                }
            }
     

            return null;
        }

        /// <summary> wellIXからWellを取得 </summary>
        public Well GetWellFromWellIndex(int wellIx)
        {
            // On a single-well plate the index is ignored and CurrentWell is returned. Otherwise
            // wellIx is 1-based into the enabled wells, an index past their count falls back to
            // CurrentWell, and 0 or less throws from the list indexer.
            Well currentWell = null;
            if (wells.Count == 1)
            {
                currentWell = this.CurrentWell;
            }
            else
            {
                List<Well> enabledWells = this.wells.Where(w => w.IsEnabled).ToList();
                if (wellIx <= enabledWells.Count)
                { // well数は増えているはず
                    currentWell = enabledWells[wellIx - 1];
                }
                else
                { // 全Wellから削除したらWellIndexがおかしくなるので
                    currentWell = this.CurrentWell;
                }
            }
            return currentWell;
        }

        /// <summary> ChannelIdxからChannelを取得 </summary>
        public Channel GetChannelFromChIndex(int chIdx)
        {
            // chIdx is 1-based: 1 gives the first enabled channel, and 0 or a value past the count
            // throws.
            return this.EnabledChannels[chIdx -1];
        }

        /// <summary>
        /// The comparison uses Channel's equality against the last enabled channel of the sub-item,
        /// or against the last channel overall when there is no sub-item. Last() throws when the
        /// chosen set has no enabled channel.
        /// </summary>
        public bool IsLastChannel(int wellIx, int fieldIx, Channel ch)
        {
            // 特殊測定の場合
            MeasurementSettingSubItem subItem = (GetSubItemWellFieldIndex(wellIx, fieldIx));
            if (subItem != null)
            {
                return subItem.Channels.Where(item => item.IsEnabled).ToList().Last() == ch;
            }
            // 通常の測定の場合
            return this.EnabledChannels.Last() == ch;
        }


        /// <summary>
        /// Field variant: the well's area is found from a field index through
        /// GetSubItemWellFieldIndex, and the result is then computed as in
        /// GetZStackSlicesFromSubItem.
        /// </summary>
        public int GetZStackSlicesWellFieldIndex(int wellIx, int fieldIx)
        {
            MeasurementSettingSubItem subItem = (GetSubItemWellFieldIndex(wellIx, fieldIx));
            return GetZStackSlicesFromSubItem(subItem);
        }
        /// <summary>
        /// Area variant: areaIx is 1-based into the well's Areas, and a failed lookup turns into
        /// the global settings.
        /// </summary>
        public int GetZStackSlicesWellAreaIndex(int wellIx, int areaIx)
        {
            MeasurementSettingSubItem subItem = (GetSubItemWellAreaIndex(wellIx, areaIx));
            return GetZStackSlicesFromSubItem(subItem);
        }


        public int GetZStackSlicesFromAllSubItem()
        {
            // A non-empty sub-item list switches to the sub-items' maximum: the area sub-items in
            // Area key mode, else the WellSubItemDic entries whose well is enabled.
            if (this.MeasurementSettingSubItems.Count != 0)
            {
                List<MeasurementSettingSubItem> t = this.SubItemKeyMode == ESubItemKeyMode.Area
                    ? AreaSubItemDic.Values.ToList()
                    : WellSubItemDic.Where(item => item.Key.IsEnabled).Select(item => item.Value).ToList();
                // In Area mode this branch is used when the dictionary is empty; in Well mode,
                // when no enabled well has an entry. Both fall back to the global Slices.
                if(t.Count == 0)
                {
                    return ZSetting.Slices;
                }
                return t.Max(item => item.ZSetting.Slices);
            }

            // Without sub-items, the result is 1 only when every enabled channel is Center1, which
            // also holds when none is enabled. Otherwise it is the global Slices, even when some
            // channels use NSlices. For example, one All channel with Slices = 8 gives 8.
            if(EnabledChannels.All( item => item.ZParameter.ZStackMode == EChannelZStackMode.Center1 ))
            {
                return 1;
            }

            return ZSetting.Slices;

        }

        /// <summary>
        /// Uses the sub-item's Slices directly, without the per-channel reduction done by
        /// GetZStackSlicesFromSubItem.
        /// </summary>
        public int GetCurrentZstackSlices()
        {
            MeasurementSettingSubItem subItem = GetCurrentSubItem();
            if(subItem == null)
            {
                return ZSetting.Slices;
            }
            return subItem.ZSetting.Slices;
        }

        #endregion

        /// <summary>
        /// In Area mode areaIx is a 1-based index into the well's Areas, and in Well mode it is
        /// ignored. Any exception, such as an index out of range, is traced and turned into null,
        /// so callers then use the global settings.
        /// </summary>
        MeasurementSettingSubItem GetSubItemWellAreaIndex(int wellIx, int areaIx)
        {
           
            MeasurementSettingSubItem subitem =  null;
            try
            {


                if (this.SubItemKeyMode == ESubItemKeyMode.Area)
                {
                    Well well = this.GetWellFromWellIndex(wellIx);
                    // A well with no areas also gives null, before the index is used.
                    if (well == null) return null;
                    if (well.Areas.Count == 0)
                    {
                        return null;
                    }

                    Area area = well.Areas[areaIx - 1];


                    subitem = this.GetSubItemByArea(area);

                }
                else if (this.SubItemKeyMode == ESubItemKeyMode.Well)
                {
                    Well well = this.GetWellFromWellIndex(wellIx);
                    subitem = this.GetSubItemByWell(well);
                }
                else
                {
                    subitem = null;
                }
            }
            catch (Exception ex)
            {
                subitem = null;
                Trace.WriteLine("GetZStackSlicesWellAreaIndex():" + ex.Message);
            }
            return subitem;
        }

        int GetZStackSlicesFromSubItem(MeasurementSettingSubItem subItem)
        {
            if (subItem != null && subItem.ZSetting != null)
            {
                // Takes the largest per-channel slice count. For example, with sub-item Slices =
                // 10, one All channel and one Center1 channel give max(10, 1) = 10. Max throws
                // when no channel is enabled.
                return subItem.Channels.Where(ch => ch.IsEnabled).Max(c => GetChannelZSliceNum(c, subItem.ZSetting));
            }
            else
            {
                // The fallback applies the same reduction to the global channels and ZSetting; it
                // is used when there is no sub-item or the sub-item has no ZSetting.
                return this.ChannelList.Where(ch => ch.IsEnabled).Max(c => GetChannelZSliceNum(c, this.ZSetting));
            }
        }

        #region public method
        /// <summary>
        /// 特殊Well/Area測定 SubItemsのXElement。
        /// </summary>
        /// <returns>子要素を含む、SpecialSubItemsのXElement</returns>
        public XElement GetElementEx()
        {
            // WellSubItems is always written first and AreaSubItems second, each present even when
            // its dictionary is empty.
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + SpecialSubItems_Element_Name);
            result.Add(this.GetElementWellSubItems());
            result.Add(this.GetElementAreaSubItems());

            return result;
        }

        /// <summary>
        /// XElementからプロパティに値を設定する
        /// </summary>
        /// <param name="element">子要素を含む、SpecialSubItemsのXElement</param>
        private void SetValuesFromXElementEx(XElement element,
        XNamespace ns)
        {
            // Both child elements must be present, since each parser enumerates its element's
            // children without a null check.
            this.WellSubItemDic = GetInstanceWellSubItems(element.Element(ns + WellSubItems_Element_Name));

            this.AreaSubItemDic = GetInstanceAreaSubItems(element.Element(ns + AreaSubItems_Element_Name));

            // Values are appended without clearing the list first, Well entries before Area
            // entries, in dictionary enumeration order.
            foreach (KeyValuePair<Well, MeasurementSettingSubItem> well in this.WellSubItemDic)
            {
                this.MeasurementSettingSubItems.Add(well.Value);
            }
            foreach (KeyValuePair<Area, MeasurementSettingSubItem> area in this.AreaSubItemDic)
            {
                this.MeasurementSettingSubItems.Add(area.Value);
            }
        }

        private XElement GetElementWellSubItems()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + WellSubItems_Element_Name);

            foreach (KeyValuePair<Well, MeasurementSettingSubItem> well in this.WellSubItemDic)
            {
                // Each entry becomes the sub-item's own element with the key's element appended
                // inside it; the parsers read the key and the value back from that same child.
                XElement element = well.Value.GetElement();
                element.Add(well.Key.GetElement());
                result.Add(element);
            }
            return result;
        }

        private static Dictionary<Well, MeasurementSettingSubItem> GetInstanceWellSubItems(XElement element)
        {
            Dictionary<Well, MeasurementSettingSubItem> result = new Dictionary<Well, MeasurementSettingSubItem>();

            foreach (XElement child in element.Elements())
            {
                // If the parsed key is not a Well, the as cast yields null and Add throws; a
                // duplicate key also throws.
                result.Add(MeasurementSettingSubItem.GetInstanceKey(child) as Well,
                    MeasurementSettingSubItem.GetInstanceValue(child));
            }
            return result;
        }


        private XElement GetElementAreaSubItems()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + AreaSubItems_Element_Name);
            
            foreach(KeyValuePair<Area,MeasurementSettingSubItem> area in this.AreaSubItemDic)
            {
                // Same layout as the Well entries: the Area key's element is nested inside the
                // sub-item's element.
                XElement element = area.Value.GetElement();
                element.Add(area.Key.GetElement());
                result.Add(element);
            }

            return result;
        }

        static private Dictionary<Area, MeasurementSettingSubItem> GetInstanceAreaSubItems(XElement element)
        {
            Dictionary<Area, MeasurementSettingSubItem> result = new Dictionary<Area, MeasurementSettingSubItem>();

            foreach(XElement child in element.Elements())
            {
                // As with wells, a key that is not an Area, or a duplicate key, makes Add throw.
                result.Add(MeasurementSettingSubItem.GetInstanceKey(child) as Area,
                    MeasurementSettingSubItem.GetInstanceValue(child));
            }
            return result;
        }

        /// <summary>
        /// MeasurementSettingSubItems
        /// </summary>
        public ObservableCollection<MeasurementSettingSubItem> MeasurementSettingSubItems
        {
            // Unlike the two dictionaries, this list is not marked XmlIgnore. Its count decides
            // whether GetZStackSlicesFromAllSubItem looks at sub-items at all.
            get { return this.measurementSettingSubItems; }
            set { this.measurementSettingSubItems = value; }
        }

        /// <summary>
        /// WellSubItemDic
        /// </summary>
        [XmlIgnore]
        public Dictionary<Well, MeasurementSettingSubItem> WellSubItemDic
        {
            get { return this.wellSubItemDic; }
            set { this.wellSubItemDic = value; }
        }

        /// <summary>
        /// AreaSubItemDic
        /// </summary>
        [XmlIgnore]
        public Dictionary<Area, MeasurementSettingSubItem> AreaSubItemDic
        {
            get { return this.areaSubItemDic; }
            set { this.areaSubItemDic = value; }
        }

        /// <summary>
        /// Returns null for a null key or a key with no entry, so callers can fall back to the
        /// global settings without catching KeyNotFoundException.
        /// </summary>
        public MeasurementSettingSubItem GetSubItemByWell(Well keyWell)
        {
            if (keyWell == null)
            {
                return null;
            }
            if (!WellSubItemDic.ContainsKey(keyWell))
            {
                return null;
            }
            return WellSubItemDic[keyWell];
        }

        public MeasurementSettingSubItem GetSubItemByArea(Area keyArea)
        {
            if (keyArea == null)
            {
                return null;
            }
            if (!AreaSubItemDic.ContainsKey(keyArea))
            {
                return null;
            }
            return AreaSubItemDic[keyArea];

        }

        /// <summary>
        /// Area mode keys by CurrentArea and Well mode by CurrentWell, and CurrentWell becomes
        /// Wells.SameSetting while wells share one setting.
        /// </summary>
        public MeasurementSettingSubItem GetCurrentSubItem()
        {
            MeasurementSettingSubItem item;
            if (this.SubItemKeyMode == ESubItemKeyMode.Area)
            {
                item = GetSubItemByArea(this.CurrentArea);
            }
            else if (this.SubItemKeyMode == ESubItemKeyMode.Well)
            {
                item = GetSubItemByWell(this.CurrentWell);
            }
            else
            {
                item = null;
            }
            return item;
        }

        /// <summary>
        /// This mode decides which dictionary GetCurrentSubItem, GetSubItemWellFieldIndex,
        /// GetSubItemWellAreaIndex and GetZStackSlicesFromAllSubItem consult.
        /// </summary>
        public ESubItemKeyMode SubItemKeyMode
        {
            get
            {
                return subItemKeyMode;
            }
            set
            {
                // DontSplit is never stored; it maps to Area. Since the field starts as Area and is
                // only written here, the key mode is always Area or Well.
                if (value == ESubItemKeyMode.DontSplit)
                {
                    subItemKeyMode = ESubItemKeyMode.Area;
                }
                else
                {
                    subItemKeyMode = value;
                }
            }
        }

                #endregion



        /// <summary>
        /// The new sub-item is seeded from the current ZSetting and ChannelList and is not
        /// registered anywhere until it is passed to the add methods below.
        /// </summary>
        public MeasurementSettingSubItem CreateSubItem()
        {
            return MeasurementSettingSubItem.Create(this.ZSetting, this.ChannelList);
        }

        /// <summary>
        /// Only the list changes here; the caller must also add the item to a dictionary for
        /// lookups to find it.
        /// </summary>
        public void AddSubItemToList(MeasurementSettingSubItem subItem)
        {
            this.MeasurementSettingSubItems.Add(subItem);
        }

        /// <summary>
        /// Removes the first equal item from the list only; dictionary entries stay in place.
        /// </summary>
        public void DeleteSubItemFromList(MeasurementSettingSubItem subItem)
        {
            this.MeasurementSettingSubItems.Remove(subItem);
        }

        /// <summary>
        /// The list gets a null check but the dictionaries do not, so a dictionary set to null
        /// makes this throw.
        /// </summary>
        public void ClearSubItem()
        {
            if (this.MeasurementSettingSubItems != null)
            {
                this.MeasurementSettingSubItems.Clear();
            }
            this.AreaSubItemDic.Clear();
            this.WellSubItemDic.Clear();
        }

        /// <summary>
        /// Assigning through the indexer replaces an existing entry for the same well instead of
        /// throwing like Add; the list is not touched.
        /// </summary>
        public void AddWellSubItem(Well well, MeasurementSettingSubItem subItem)
        {
            this.WellSubItemDic[well] = subItem;
        }

        /// <summary>
        /// A well with no entry is a no-op.
        /// </summary>
        public void RemoveWellSubItem(Well well)
        {
            if (this.WellSubItemDic.ContainsKey(well))
            {
                MeasurementSettingSubItem item = this.WellSubItemDic[well];
                this.WellSubItemDic.Remove(well);
            }
        }

        /// <summary>
        /// Replaces any entry for the same area; the list is not touched.
        /// </summary>
        public void AddAreaSubItem(Area area, MeasurementSettingSubItem subItem)
        {
            this.AreaSubItemDic[area] = subItem;
        }
        /// <summary>
        /// An area with no entry is a no-op.
        /// </summary>
        public void RemoveAreaSubItem(Area area)
        {
            if (this.AreaSubItemDic.ContainsKey(area))
            {
                MeasurementSettingSubItem item = this.AreaSubItemDic[area];
                this.AreaSubItemDic.Remove(area);
            }
        }

        /// <summary>
        /// Returns CurrentWell only when it has its own entry in WellSubItemDic, and null
        /// otherwise.
        /// </summary>
        public Well GetSubItemSpecializedWell()
        {
            Well well = null;
            if (this.CurrentWell != null)
            {
                well = this.WellSubItemDic.ContainsKey(this.CurrentWell) ? this.CurrentWell : null;
            }
            return well;
        }

        /// <summary>
        /// Returns CurrentArea only when it has its own entry in AreaSubItemDic, and null
        /// otherwise.
        /// </summary>
        public Area GetSubItemSpecializedArea()
        {
            Area area = null;
            if (this.CurrentArea != null)
            {
                area = this.AreaSubItemDic.ContainsKey(this.CurrentArea) ? this.CurrentArea : null;
            }
            return area;
        }

        /// <summary>
        /// Unlike GetSubItemWellAreaIndex, there is no try/catch, so exceptions from resolving the
        /// well or its area reach the caller. In Area mode the area is found from a field index
        /// through GetAreaFromFieldIndexOnWell.
        /// </summary>
        public MeasurementSettingSubItem GetSubItemWellFieldIndex(int wellIx, int fieldIx)
        {
            Well well = this.GetWellFromWellIndex(wellIx);
            MeasurementSettingSubItem item;
            if (this.SubItemKeyMode == ESubItemKeyMode.Area)
            {
                Area area = well.GetAreaFromFieldIndexOnWell(fieldIx);
                item = GetSubItemByArea(area);
            }
            else if (this.SubItemKeyMode == ESubItemKeyMode.Well)
            {
                item = GetSubItemByWell(well);
            }
            else
            {
                item = null;
            }
            return item;
        }
    }
}
