/*
 * Holds one imaging protocol: objective lenses, channels, acquisition, pinhole disk, Z, focus,
 * time-lapse, flat-field and save settings, and the wells. It reads and writes them as LINQ to XML
 * elements in the ICMSchemaUtil.NS namespace. A second group of state holds per-well or per-area
 * measurement sub-items in two dictionaries and an observable list, and SubItemKeyMode chooses
 * which dictionary lookups use. Well/field/area index queries first turn a 1-based index among
 * enabled wells into a Well, then into an Area or straight into a sub-item. When no sub-item is
 * found, they fall back to the protocol-wide ZSetting and ChannelList. The sub-items are
 * serialized to their own element by GetElementEx, apart from GetElement.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Marked Serializable and cloneable. Most getters and queries dereference Wells, ChannelList
    /// and the sub-item dictionaries without null checks, so these must stay non-null while the
    /// protocol is in use.
    /// </summary>
    [Serializable]
    public class ImagingProtocol : ICloneable
    {
        /// <summary>
        /// Local name of the root element written by GetElement. The four names below it are the
        /// child containers used for objective lists and the separately serialized sub-items.
        /// </summary>
        public const string Element_Name = "ImagingProtocol";
        public const string ObjectiveList_Element_Name = "ObjectiveList";
        public const string SpecialSubItems_Element_Name = "SpecialSubItems";
        public const string WellSubItems_Element_Name = "WellSubItems";
        public const string AreaSubItems_Element_Name = "AreaSubItems";


        /// <summary>
        /// The constructor stamps this value into StructVersion, and the value is also written into
        /// the FileInformation of every ImageViewSetting and OutputImageInfo built here.
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// Set by the constructor, then overwritten on load from the StructVersion attribute;
        /// casting a missing XAttribute to string gives null, so a file without the attribute
        /// leaves this null.
        /// </summary>
        private string structVersion;

        private List<ObjectiveLens> objectiveList = new List<ObjectiveLens>();
        /// <summary>
        /// ChannelList, AcquisitionSetting and PinholeDiskSetting start null. GetElement
        /// dereferences ChannelList and PinholeDiskSetting directly, so both must be assigned (by
        /// loading or by a caller) before serializing, while AcquisitionSetting may stay null.
        /// </summary>
        private ChannelList channelList;
        private AcquisitionSetting acquisitionSetting;
        private PinholeDiskSetting pinholeDiskSetting;
        /// <summary>
        /// These settings start from their GenDefault values; when the optional SaveImageFileInfo
        /// or ImagingOption elements are absent on load, the defaults below stay in place.
        /// </summary>
        private Wells wells = new Wells();
        private ZSetting zSetting = ZSetting.GenDefault();
        private FocusSetting focusSetting = FocusSetting.GenDefault_ICM();
        private R104.TimelapsSetting timelapsSetting = R104.TimelapsSetting.GenDefault();
        private FlatFieldCorrectSetting flatFieldCorrectSetting = FlatFieldCorrectSetting.GenDefault();
        private SaveImageFileInfo imageFileInfo = SaveImageFileInfo.GenDefault();
        private ImagingOption imagingOption = ImagingOption.GenDefault();
        /// <summary>
        /// Returned by CurrentWell only when the wells do not share one setting; otherwise
        /// Wells.SameSetting is used instead.
        /// </summary>
        private Well selectedWell;

        /// <summary>
        /// プロトコル未選択時のArea
        /// </summary>
        private Area oneArea = new Area { Fields = new List<Field> { new Field() } };

        /// <summary>
        /// Key used by GetCurrentSubItem and GetSubItemSpecializedArea when SubItemKeyMode is Area;
        /// it is not serialized.
        /// </summary>
        private Area currentArea;

        #region Add for ImageConnect

        /// <summary>
        /// Measure最適化用でウェルに対応する内容を保存するキー
        /// </summary>
        private ESubItemKeyMode subItemKeyMode = ESubItemKeyMode.Area;

        /// <summary>
        /// ウェル単位のZSettingChannelSettings保存するリスト
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<MeasurementSettingSubItem> measurementSettingSubItems =
            new System.Collections.ObjectModel.ObservableCollection<MeasurementSettingSubItem>();
        /// <summary>
        /// Lookups in both dictionaries go through the key type's own equality, so a Well or Area
        /// only finds its entry if it compares equal to the stored key.
        /// </summary>
        private Dictionary<Well, MeasurementSettingSubItem> wellSubItemDic = new Dictionary<Well, MeasurementSettingSubItem>();
        private Dictionary<Area, MeasurementSettingSubItem> areaSubItemDic = new Dictionary<Area, MeasurementSettingSubItem>();
        #endregion

        /// <summary>
        /// Loading through GetInstance runs this first, so the version is replaced by whatever the
        /// file's attribute holds.
        /// </summary>
        public ImagingProtocol()
        {
            this.StructVersion = Struct_Version;
        }

        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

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

        public AcquisitionSetting AcquisitionSetting
        {
            get { return this.acquisitionSetting; }
            set { this.acquisitionSetting = value; }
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

        public R104.TimelapsSetting TimelapsSetting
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

        public ImagingOption ImagingOption
        {
            get { return this.imagingOption; }
            set { this.imagingOption = value; }
        }

        /// <summary>
        /// 作成したImagingProtocolから表示用のImageViewSettingを生成する
        /// </summary>
        /// <returns></returns>
        public ImageViewSetting GetImageViewSetting()
        {
            // The FileInformation is stamped with the current local time and the OS user name at
            // the moment of the call, so two calls give different CreateTime values.
            var setting = new ImageViewSetting()
            {
                FileInformation = new FileInformation()
                {
                    Version = Struct_Version,
                    Name = "ImageViewSetting",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName
                },
            };

            this.ToImageViewSetting(ref setting);
            return setting;
        }

        /// <summary>
        /// The target's channel list is cleared first, so calling this repeatedly on the same
        /// setting does not pile up entries; one ChannelViewSetting is added per channel in
        /// ChannelList order, enabled or not.
        /// </summary>
        public void ToImageViewSetting(ref ImageViewSetting setting)
        {
            setting.ChannelViewSettingList.Clear();
            foreach (var ch in this.ChannelList)
            {
                setting.ChannelViewSettingList.Add(new ChannelViewSetting(ch.Number, ch.ViewSetting));
            }
        }

        /// <summary>
        /// Only FileInformation and ImageFileInfo are filled; ImageFileInfo comes from
        /// GetImageFileInfoForOutput, so MIP/SUM flags reflect the current Z slice count.
        /// </summary>
        public OutputImageInfo GetOutputImageInfo()
        {
            return new OutputImageInfo
            {
                FileInformation = new FileInformation()
                {
                    Version = Struct_Version,
                    Name = "OutputImageInfo",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName
                },

                ImageFileInfo = this.GetImageFileInfoForOutput(),

            };
        }

        public SaveImageFileInfo GetImageFileInfoForOutput()
        {
            // MIP and SUM outputs only make sense for a Z stack, so they are forced off unless
            // there is more than one slice: with Slices = 1 and ExistsMIP = true the result has
            // ExistsMIP = false, while ExistsSlice is copied unchanged. ImageFileInfo must be
            // non-null here.
            var hasZstack = 1 < this.ZSetting.Slices;
            return new SaveImageFileInfo
            {
                ExistsSlice = this.ImageFileInfo.ExistsSlice,

                ExistsMIP = hasZstack && this.ImageFileInfo.ExistsMIP,
                ExistsSUM = hasZstack && this.ImageFileInfo.ExistsSUM,

            };
        }


        /// <summary>
        /// 要素からインスタンスを生成する
        /// </summary>
        /// <param name="element">生成に使用する要素</param>
        /// <returns>生成したインスタンス</returns>
        public static ImagingProtocol GetInstance(XElement element)
        {
            // Builds on a fresh instance so any element absent from the XML keeps the
            // constructor's default.
            var value = new ImagingProtocol();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return value;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // Children are added in a fixed order after the version attribute; XElement.Add
            // ignores null content, so a null AcquisitionSetting simply produces no child. The
            // measurement sub-items are not part of this element; GetElementEx writes them.
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            element.Add(this.GetElementObjectiveList());

            element.Add(this.ChannelList.GetElement());
            element.Add(this.AcquisitionSetting?.GetElement());
            element.Add(this.PinholeDiskSetting.GetElement());
            element.Add(this.Wells.GetElement(false));
            element.Add(this.ZSetting.GetElement());
            element.Add(this.FocusSetting.GetElement());
            element.Add(this.TimelapsSetting.GetElement());
            element.Add(this.FlatFieldCorrectSetting.GetElement());

            if (ImageFileInfo != null)
            {
                element.Add(this.ImageFileInfo.GetElement());
            }

            if (this.ImagingOption != null)
            {
                element.Add(this.ImagingOption.GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The ObjectiveList child must be present, because GetInstanceObjectiveList calls
            // Elements() on it without a null check.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            this.ObjectiveList = GetInstanceObjectiveList(element.Element(ns + ObjectiveList_Element_Name));

            // The other settings are passed their child element even when it is missing, leaving
            // the handling of a null element to each type's GetInstance.
            this.ChannelList = ChannelList.GetInstance(element.Element(ns + "ChannelList"));
            this.AcquisitionSetting = AcquisitionSetting.GetInstance(element.Element(ns + "AcquisitionSetting"));
            this.PinholeDiskSetting = PinholeDiskSetting.GetInstance(element.Element(ns + "PinholeDiskSetting"));
            this.Wells = Wells.GetInstance(element.Element(ns + "Wells"));
            this.ZSetting = ZSetting.GetInstance(element.Element(ns + "ZSetting"));
            this.FocusSetting = FocusSetting.GetInstance(element.Element(ns + "FocusSetting"));
            this.TimelapsSetting = R104.TimelapsSetting.GetInstance(element.Element(ns + "TimelapsSetting"));
            this.FlatFieldCorrectSetting = FlatFieldCorrectSetting.GetInstance(element.Element(ns + "FlatFieldCorrectSetting"));

            // SaveImageFileInfo and ImagingOption are optional: only when their element exists is
            // the default replaced.
            var imageFileInfoElement = element.Element(ns + "SaveImageFileInfo");
            if (imageFileInfoElement != null)
            {
                ImageFileInfo = SaveImageFileInfo.GetInstance(imageFileInfoElement);
            }

            var imagingOptionElement = element.Element(ns + "ImagingOption");
            if (imagingOptionElement != null)
            {
                this.ImagingOption = ImagingOption.GetInstance(imagingOptionElement);
            }
        }

        /// <summary>
        /// One child per lens in list order; an empty list yields an empty ObjectiveList element,
        /// which GetInstanceObjectiveList reads back as an empty list.
        /// </summary>
        public XElement GetElementObjectiveList()
        {
            var element = new XElement(ICMSchemaUtil.NS + ObjectiveList_Element_Name);

            for (int i = 0; i < this.ObjectiveList.Count; i++)
            {
                element.Add(this.ObjectiveList[i].GetElement());
            }

            return element;
        }

        /// <summary>
        /// Every direct child is parsed as an ObjectiveLens regardless of its element name, in
        /// document order.
        /// </summary>
        private static List<ObjectiveLens> GetInstanceObjectiveList(XElement element)
        {
            var value = new List<ObjectiveLens>();
            var elements = element.Elements();
            foreach (var item in elements)
            {
                value.Add(ObjectiveLens.GetInstance(item));
            }

            return value;
        }

        #region ICloneable メンバ

        /// <summary>
        /// MemberwiseClone first copies every field, then the settings below are replaced with deep
        /// copies. AcquisitionSetting and ImagingOption are not re-cloned here, so the clone and
        /// the original hold the same references to them.
        /// </summary>
        public object Clone()
        {
            // Each setting below that is null in the original stays null in the clone; non-null
            // ones are replaced by their own Clone.
            var clone = this.MemberwiseClone() as ImagingProtocol;

            clone.ChannelList = (this.ChannelList == null) ? null : this.ChannelList.Clone() as ChannelList;
            clone.PinholeDiskSetting = (this.PinholeDiskSetting == null) ? null : this.PinholeDiskSetting.Clone() as PinholeDiskSetting;
            clone.Wells = (this.Wells == null) ? null : this.Wells.Clone() as Wells;
            clone.ZSetting = (this.ZSetting == null) ? null : this.ZSetting.Clone() as ZSetting;
            clone.FocusSetting = (this.FocusSetting == null) ? null : this.FocusSetting.Clone() as FocusSetting;
            clone.TimelapsSetting = (this.TimelapsSetting == null) ? null : this.TimelapsSetting.Clone() as R104.TimelapsSetting;
            clone.FlatFieldCorrectSetting = (this.FlatFieldCorrectSetting == null) ? null : this.FlatFieldCorrectSetting.Clone() as FlatFieldCorrectSetting;
            clone.ImageFileInfo = (this.ImageFileInfo == null) ? null : this.ImageFileInfo.Clone() as SaveImageFileInfo;

            // When ObjectiveList is null the clone keeps the null copied by MemberwiseClone;
            // otherwise each lens is cloned into a new list.
            if (this.ObjectiveList != null)
            {
                clone.ObjectiveList = new List<ObjectiveLens>();
                foreach (var obj in this.ObjectiveList)
                {
                    clone.ObjectiveList.Add(obj.Clone() as ObjectiveLens);
                }
            }

            //ウェル識別ライブラリ
            clone.SelectedWell = this.SelectedWell != null ? this.SelectedWell.Clone() as Well : null;
            // SelectedWell, OneArea and CurrentArea are cloned on their own, so in the clone they
            // are different objects from the cloned Wells entries and dictionary keys; whether
            // they still find their sub-items depends on the equality of Well and Area.
            clone.OneArea = this.OneArea != null ? this.OneArea.Clone() as Area : null;
            clone.CurrentArea = this.CurrentArea != null ? this.CurrentArea.Clone() as Area : null;

            // The list and the two dictionaries are cloned separately, so a sub-item that was in
            // both the list and a dictionary becomes two distinct objects in the clone.
            if (this.MeasurementSettingSubItems != null)
            {
                clone.MeasurementSettingSubItems = new System.Collections.ObjectModel.ObservableCollection<MeasurementSettingSubItem>();
                foreach (var item in this.MeasurementSettingSubItems)
                {
                    clone.MeasurementSettingSubItems.Add(item.Clone() as MeasurementSettingSubItem);
                }
            }

            // Keys and values are both cloned, giving the clone a dictionary that shares no
            // objects with the original.
            if (WellSubItemDic != null)
            {
                clone.WellSubItemDic = new Dictionary<Well, MeasurementSettingSubItem>();
                foreach (var pair in this.WellSubItemDic)
                {
                    clone.WellSubItemDic.Add(pair.Key.Clone() as Well, pair.Value.Clone() as MeasurementSettingSubItem);
                }
            }

            if (AreaSubItemDic != null)
            {
                clone.AreaSubItemDic = new Dictionary<Area, MeasurementSettingSubItem>();
                foreach (var pair in this.AreaSubItemDic)
                {
                    clone.AreaSubItemDic.Add(pair.Key.Clone() as Area, pair.Value.Clone() as MeasurementSettingSubItem);
                }
            }

            return clone;
        }

        #endregion

        /// <summary>
        /// 有効なチャンネルのリスト
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<Channel> EnabledChannels
        {
            // A new list is built on every access, filtered by IsEnabled in ChannelList order;
            // callers indexing it in a loop rebuild it each time.
            get { return this.ChannelList.Where(ch => ch.IsEnabled).ToList(); }
        }

        /// <summary>
        /// 有効なチャンネル数
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int EnabledChannelsCount
        {
            // Counts the freshly filtered list, so the value tracks channel enable flags at the
            // moment of the call.
            get { return this.EnabledChannels.Count(); }
        }

        /// <summary>
        /// 選択中のウェル
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Well CurrentWell
        {
            // With one shared setting for all wells, the shared Wells.SameSetting object is
            // returned; otherwise SelectedWell, which may be null.
            get
            {
                if (this.Wells.UsesSameSettingParWell)
                {
                    return this.Wells.SameSetting;
                }
                else
                {
                    return this.SelectedWell;
                }
            }

            // The incoming well first receives the common items from Wells.SameSetting and is then
            // stored as SelectedWell; the value must be non-null, and while the shared-setting
            // flag is on, the getter still returns SameSetting rather than this well.
            set
            {
                value.CopyCommonItem(this.Wells.SameSetting);
                this.SelectedWell = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Well SelectedWell
        {
            get { return this.selectedWell; }
            set { this.selectedWell = value; }
        }

        /// <summary>
        /// 有効なウェルのリスト
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<Well> EnabledWells
        {
            // Filters only on IsEnabled, not IsIgnore, and builds a new list each access;
            // GetWellIndex uses this list for its 1-based positions.
            get { return this.Wells.Where(w => w.IsEnabled).ToList(); }
        }

        /// <summary>
        /// 全てのWellがIgnoreか？
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAllWellIgnored
        {
            // All() returns true for an empty Wells collection, so a protocol with no wells counts
            // as all ignored.
            get { return this.Wells.All(w => w.IsIgnore); }
        }

        /// <summary>
        /// Well順変Zigzag順
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<Well> ZigZagWells
        {
            // Recomputed on every access from the current enable flags.
            get { return GetZigzagWells(this.Wells); }
        }

        /// <summary>
        /// プロトコル未選択時のArea
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Area OneArea
        {
            get { return this.oneArea; }
            set
            {
                this.oneArea = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Area CurrentArea
        {
            get { return this.currentArea; }
            set
            {
                this.currentArea = value;
            }
        }

        /// <summary>
        /// Per-channel slice count. With zr.Slices = 5: All gives 5, Center1 gives 1, NSlices or
        /// CenterNSlices with ZSliceNumber = 3 gives 3, and any other mode falls back to 5.
        /// </summary>
        public static int GetChannelZSliceNum(Channel c, ZSetting zr)
        {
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


        /// <summary>
        /// ImagingProtocol.Wellsのうち、ImagingProtocol.Wells[i].IsEnable==trueかつ、ImagingProtocol.Wells[i].IsIgnore==false。のものはすべて撮影対象。
        /// ・ImagingProtocol.Wellsのうち、ImagingProtocol.Wells[i].UsesSameSettingParWell==trueの場合は、
        ///・ImagingProtocol.CurrentWellが撮影対象。
        ///・Plate撮影回数＝ImagingProtocol.Wellsのうち、ImagingProtocol.Wells[i].IsEnable==trueかつ、ImagingProtocol.Wells[i].IsIgnore==falseのWell数。
        ///・一回のPlate撮影 = ImagingProtocol.CurrentWellの[撮影対象フィールド数] x Plate撮影回数。
        ///　→[撮影対象フィールド数]は単にCurrentWell.Areas[n].Fields.Countの総和。
        ///・ImagingProtocol.Wellsのうち、ImagingProtocol.Wells[i].UseSameSettingParWell==falseの場合は、
        ///・ImagingProtocol.Wells[i].UsesSameSettingParWell==false　かつ、ImagingProtocol.Wells[i].IsEnable==true かつ、ImagingProtocol.Wells[i].IsIgnore== false。のものはすべて撮影対象。
        ///・ImagingProtocol.Wells[i]のみ対象。つまり、撮影対象フィールド数はImagingProtocol.Wells[i].Areas[n].Fields.Countの総和。
        /// </summary>
        /// <param name="protocol">撮影プロトコル</param>
        /// <returns>総Field数</returns>
        public static int GetTotalField(ImagingProtocol protocol)
        {
            //撮影対象Well
            var tgtWells = protocol.Wells.Where((well) => (well.IsEnabled == true) && (well.IsIgnore == false));

            // The target-well query is lazy and re-evaluated by Count or Sum. In shared mode the
            // result is target wells × CurrentWell's total fields: 3 target wells and a
            // CurrentWell with areas of 2 and 4 fields give 3 × 6 = 18; a null CurrentWell gives
            // 0.
            if (protocol.Wells.UsesSameSettingParWell)
            {
                //撮影対象フィールド数
                int tgtField = 0;
                if (protocol.CurrentWell == null)
                {
                    return 0;
                }
                else
                {
                    tgtField = protocol.CurrentWell.Areas.Sum((area) => area.Fields.Count);
                }

                return tgtWells.Count() * tgtField;
            }
            else
            {
                // Per-well mode sums each target well's own fields: wells with 6 and 2 fields give
                // 8, and no target wells give 0.
                return tgtWells.Sum((well) => well.Areas.Sum((area) => area.Fields.Count));
            }
        }

        /// <summary>
        /// Wellの順番をスネークで並べる
        /// </summary>
        /// <param name="wells">撮影対象</param>
        /// <returns></returns>
        public static List<Well> GetZigzagWells(Wells wells)
        {
            // Only IsEnabled is checked here, so ignored wells still appear in the zigzag order.
            var resultWells = wells.Where((w) => w.IsEnabled == true);
            // Materialized once for the row filters; the lazy query above is enumerated again for
            // First and Last.
            var enumWells = resultWells.ToList();

            var zigzagWells = new List<Well>();
            if (enumWells.Count == 0)
            {
                return zigzagWells;
            }
            // Start and end rows come from the first and last enabled wells in the collection's
            // order, and only rows in that span are emitted. Rows at an even offset from start are
            // ascending by Number and odd offsets descending: with rows 1..3, row 1 goes left to
            // right, row 2 right to left, row 3 left to right.
            int start = resultWells.First().Row;
            int end = resultWells.Last().Row;
            for (int i = start; i <= end; i++)
            {
                if ((i - start) % 2 == 0)
                {
                    zigzagWells.AddRange(enumWells.Where(x => x.Row == i).OrderBy(x => x.Number).ToList());
                }
                else
                {
                    zigzagWells.AddRange(enumWells.Where(x => x.Row == i).OrderByDescending(x => x.Number).ToList());
                }
            }

            return zigzagWells;
        }



        /// <summary>
        /// Wellのインデックスを返す
        /// 有効なWellだけに対するIndexとする
        /// </summary>
        /// <param name="wellNumber"></param>
        /// <returns></returns>
        public int? GetWellIndex(int wellNumber)
        {
            // Returns the 1-based position among enabled wells: with enabled well numbers 4, 7, 9,
            // wellNumber 7 gives 2; a number not found, or a disabled well, gives null.
            // EnabledWells is rebuilt on each access inside the loop.
            for (int ix = 0; ix < this.EnabledWells.Count; ix++)
            {
                if (this.EnabledWells[ix].Number == wellNumber)
                {
                    return ix + 1;
                }
            }
            return null;
        }


        /// <summary>
        /// 座標を持つWellのインデックスを返す
        /// 有効なWellだけに対するIndexとする
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public int? GetWellIndex(int col, int row)
        {
            // SingleOrDefault throws InvalidOperationException if two enabled wells share the same
            // column and row. The following scan looks the match up again by Number, so if two
            // enabled wells share a number the first one's position is returned.
            var ws = from item in this.EnabledWells where item.Column == col && item.Row == row select item;
            var well = ws.SingleOrDefault();
            if (null != well)
            {
                int wellNumber = well.Number;
                for (int ix = 0; ix < this.EnabledWells.Count; ix++)
                {
                    if (this.EnabledWells[ix].Number == wellNumber)
                    {
                        return ix + 1;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Well情報を返す。
        /// 有効なWellだけに対するIndexとする
        /// </summary>
        /// <param name="wellIx">1はじまり</param>
        /// <returns></returns>
        public Well GetWellFromWellIndex(int wellIx)
        {
            Well well;

            // With exactly one well in the collection, the index is ignored and CurrentWell is
            // returned.
            if (this.wells.Count == 1)
            {
                well = this.CurrentWell;
            }
            else
            {
                // The index is 1-based among enabled wells: with 3 enabled wells, 2 gives the
                // second and 5 falls back to CurrentWell; 0 or a negative index reaches wells[-1]
                // and throws ArgumentOutOfRangeException.
                var wells = this.wells.Where(w => w.IsEnabled).ToList();
                if (wellIx <= wells.Count)
                {
                    well = wells[wellIx - 1];
                }
                else
                {
                    well = this.CurrentWell;
                }
            }

            return well;
        }


        /// <summary>
        /// チャンネルインデックスからチャンネルを取得する
        /// 有効なChannelのリストに対するインデックスで返す。
        /// </summary>
        /// <param name="chIdx">有効なChannelのインデックス(1はじまり)</param>
        /// <returns></returns>
        public Channel GetChannelFromChIndex(int chIdx)
        {
            // chIdx is 1-based over enabled channels; 0 or a value above EnabledChannelsCount
            // throws ArgumentOutOfRangeException.
            return this.EnabledChannels[chIdx - 1];
        }


        /// <summary>
        /// 指定したWellFieldに対し、ZChannelRepeatの場合、1fieldあたりの各ChannelのZスタックを重ねた総数を取得する。
        /// </summary>
        /// <param name="wellIx"></param>
        /// <param name="fieldIx"></param>
        /// <returns></returns>
        public int GetZStackSlicesWellFieldIndex(int wellIx, int fieldIx)
        {
            // Resolves the sub-item for this well and field, then takes the largest per-channel
            // slice count; with no sub-item the protocol-wide channels and ZSetting are used.
            var target = this.GetSubItemWellFieldIndex(wellIx, fieldIx);
            return GetZStackSlicesFromSubItem(target);
        }

        public int GetZStackSlicesWellAreaIndex(int wellIx, int areaIx)
        {
            // Same as the field variant but keyed by area index; lookup failures there are caught
            // and turn into the protocol-wide fallback.
            var target = this.GetSubItemWellAreaIndex(wellIx, areaIx);
            return GetZStackSlicesFromSubItem(target);
        }
        /// <summary>
        /// Unifiedタブから全Subを取得して最大値を求める
        /// </summary>
        /// <returns></returns>
        public int GetZStackSlicesFromAllSubItem()
        {
            // The empty check is on the list, while the values below come from the dictionaries.
            // With no sub-items the answer is 1 when every enabled channel is Center1, which also
            // holds when no channel is enabled; otherwise it is ZSetting.Slices.
            if (this.MeasurementSettingSubItems.Count == 0)
            {
                // 個別ウェル設定やAreaがnullの場合
                var allCenter = this.EnabledChannels.All(item => item.ZParameter.ZStackMode == EChannelZStackMode.Center1);
                return allCenter ? 1 : this.ZSetting.Slices;
            }
            // Area mode takes every area sub-item and Well mode only those of enabled wells; the
            // largest ZSetting.Slices wins, so sub-items with 3 and 7 give 7, and an empty
            // selection falls back to the protocol's Slices. Per-channel modes are not applied
            // here.
            var listSub = this.SubItemKeyMode == ESubItemKeyMode.Area
                ? this.AreaSubItemDic.Values.ToList()
                : this.WellSubItemDic.Where(item => item.Key.IsEnabled).Select(item => item.Value).ToList();
            return listSub.Count == 0 ? this.ZSetting.Slices : listSub.Max(item => item.ZSetting.Slices);
        }

        /// <summary>
        /// 現在のウェルアサイン情報からZスタック枚数を取得します
        /// </summary>
        /// <returns></returns>
        public int GetCurrentZstackSlices()
        {
            var insZSetting = GetCurrentSubItem();
            // Uses the sub-item chosen by CurrentArea or CurrentWell per SubItemKeyMode, or the
            // protocol ZSetting when none matches.
            return insZSetting == null ? this.ZSetting.Slices : insZSetting.ZSetting.Slices;
        }

        private int GetZStackSlicesFromSubItem(MeasurementSettingSubItem subItem)
        {
            // With ZSetting.Slices = 9 and enabled channels in All and Center1 mode the result is
            // max(9, 1) = 9. Enumerable.Max throws InvalidOperationException when no channel is
            // enabled, in either branch.
            if (subItem != null && subItem.ZSetting != null)
            {
                return subItem.Channels.Where(ch => ch.IsEnabled).Max(c => ImagingProtocol.GetChannelZSliceNum(c, subItem.ZSetting));
            }
            else
            {
                return this.ChannelList.Where(ch => ch.IsEnabled).Max(c => ImagingProtocol.GetChannelZSliceNum(c, this.ZSetting));
            }
        }

        /// <summary>
        /// 選択されているチャンネルが最後に撮影するChannelか
        /// </summary>
        /// <param name="wellIx"></param>
        /// <param name="fieldIx"></param>
        /// <param name="ch"></param>
        /// <returns></returns>
        public bool IsLastChannel(int wellIx, int fieldIx, Channel ch)
        {
            // The last enabled channel of the matching sub-item, or of the protocol when none
            // matches, is compared with ch using ==; Last() throws if that list has no enabled
            // channel.
            var targetSetting = this.GetSubItemWellFieldIndex(wellIx, fieldIx);
            if (targetSetting != null)
            {
                var targetLastCh = targetSetting.Channels.Where(item => item.IsEnabled).ToList().Last();
                return targetLastCh == ch;
            }
            else
            {
                return this.EnabledChannels.Last() == ch;
            }
        }
        /// <summary>
        /// 指定Wellセット,Area
        /// から該当する保存サブ情報を取得する
        /// 
        /// </summary>
        /// <param name="wellIx">Wellインデックス</param>
        /// <param name="areaIx">Areaのインデックス</param>
        /// <returns></returns>
        private MeasurementSettingSubItem GetSubItemWellAreaIndex(int wellIx, int areaIx)
        {
            // Any exception in the lookup, such as an areaIx outside the well's Areas, is caught,
            // traced, and turned into a null result so callers fall back to protocol-wide
            // settings.
            MeasurementSettingSubItem subItem = null;
            try
            {
                if (this.SubItemKeyMode == ESubItemKeyMode.Area)
                {
                    //ウェル識別ライブラリ用
                    var selectedWellInfo = this.GetWellFromWellIndex(wellIx);

                    //Areaがなかった場合はnull
                    if (selectedWellInfo == null || selectedWellInfo.Areas.Count == 0)
                    {
                        return null;
                    }

                    // areaIx is 1-based within the resolved well's Areas.
                    var selectArea = selectedWellInfo.Areas[areaIx - 1];
                    subItem = this.GetSubItemByArea(selectArea);
                }
                else if (this.SubItemKeyMode == ESubItemKeyMode.Well)
                {
                    //ウェル識別ライブラリ用
                    var selectedWellInfo = this.GetWellFromWellIndex(wellIx);
                    // In Well mode the area index is not used; the resolved well itself is the
                    // key, and a null well yields null.
                    subItem = this.GetSubItemByWell(selectedWellInfo);
                }
                else
                {
                    subItem = null;
                }
            }
            catch (Exception ex)
            {
                subItem = null;
                System.Diagnostics.Trace.WriteLine("GetZStackSlicesWellAreaIndex():" + ex.Message);// Area有りSubを想定してのエラー表示
            }

            return subItem;
        }

        /// <summary>
        /// 指定Wellセット,フィールド
        /// から該当する保存情報を取得する
        /// 
        /// </summary>
        /// <param name="wellIx">Wellインデックス</param>
        /// <param name="fieldIx">Fieldインデックス</param>
        /// <returns></returns>
        public MeasurementSettingSubItem GetSubItemWellFieldIndex(int wellIx, int fieldIx)
        {
            // Unlike the area variant this has no exception handling; in Area mode a null well
            // from GetWellFromWellIndex makes the next call throw.
            var selectedWellInfo = this.GetWellFromWellIndex(wellIx);

            MeasurementSettingSubItem subItem = null;
            if (this.SubItemKeyMode == ESubItemKeyMode.Area)
            {
                // The well maps the field index to the Area that owns it, and that Area is the
                // dictionary key.
                var selectArea = selectedWellInfo.GetAreaFromFieldIndexOnWell(fieldIx);
                subItem = this.GetSubItemByArea(selectArea);
            }
            else if (this.SubItemKeyMode == ESubItemKeyMode.Well)
            {
                subItem = this.GetSubItemByWell(selectedWellInfo);
            }
            else
            {
                subItem = null;
            }
            return subItem;
        }







        #region Add for ImageConnect
        #region DataSave

        /// <summary>
        /// Element生成
        /// </summary>
        /// <returns></returns>
        public XElement GetElementEx()
        {
            // Written separately from GetElement under its own root, holding the well-keyed
            // container followed by the area-keyed one.
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + SpecialSubItems_Element_Name);

            element.Add(this.GetElementWellSubItems());
            element.Add(this.GetElementAreaSubItems());

            return element;
        }

        /// <summary>
        /// Both dictionaries are replaced, and their values are appended to
        /// MeasurementSettingSubItems without clearing it first, well entries before area entries;
        /// both child containers must be present, or Elements() is called on null.
        /// </summary>
        private void SetValuesFromXElementEx(XElement element, XNamespace ns)
        {
            this.WellSubItemDic = GetInstanceWellSubItems(element.Element(ns + WellSubItems_Element_Name));
            this.AreaSubItemDic = GetInstanceAreaSubItems(element.Element(ns + AreaSubItems_Element_Name));

            foreach (var item in WellSubItemDic)
            {
                this.MeasurementSettingSubItems.Add(item.Value);
            }
            foreach (var item in AreaSubItemDic)
            {
                this.MeasurementSettingSubItems.Add(item.Value);
            }

        }

        private XElement GetElementWellSubItems()
        {
            var element = new XElement(ICMSchemaUtil.NS + WellSubItems_Element_Name);

            foreach (var subItem in this.WellSubItemDic)
            {
                // Each entry is the sub-item's element with its key's element appended as a child;
                // MeasurementSettingSubItem.GetInstanceKey and GetInstanceValue read the pair back
                // from that one element.
                var subElement = subItem.Value.GetElement();
                subElement.Add(subItem.Key.GetElement());
                element.Add(subElement);
            }

            return element;
        }

        private static Dictionary<Well, MeasurementSettingSubItem> GetInstanceWellSubItems(XElement element)
        {
            var dicSubItem = new Dictionary<Well, MeasurementSettingSubItem>();
            var elements = element.Elements();
            foreach (var item in elements)
            {
                // Dictionary.Add throws ArgumentException when two entries produce equal keys, and
                // ArgumentNullException when the parsed key is not a Well, since the as-cast then
                // gives null.
                dicSubItem.Add(MeasurementSettingSubItem.GetInstanceKey(item) as Well, MeasurementSettingSubItem.GetInstanceValue(item));
            }
            return dicSubItem;
        }

        private XElement GetElementAreaSubItems()
        {
            var element = new XElement(ICMSchemaUtil.NS + AreaSubItems_Element_Name);

            foreach (var subItem in this.AreaSubItemDic)
            {
                var subElement = subItem.Value.GetElement();
                subElement.Add(subItem.Key.GetElement());
                element.Add(subElement);
            }

            return element;
        }
        private static Dictionary<Area, MeasurementSettingSubItem> GetInstanceAreaSubItems(XElement element)
        {
            var dicSubItem = new Dictionary<Area, MeasurementSettingSubItem>();
            var elements = element.Elements();
            foreach (var item in elements)
            {
                // The same rules hold for area keys: a duplicate key throws, and a key that is not
                // an Area becomes null and throws.
                dicSubItem.Add(MeasurementSettingSubItem.GetInstanceKey(item) as Area, MeasurementSettingSubItem.GetInstanceValue(item));
            }
            return dicSubItem;
        }

        #endregion

        /// <summary>
        /// Wellサブ情報
        /// UIからはMeasurementSettingSubItemのList経由のみアクセスする
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MeasurementSettingSubItem> MeasurementSettingSubItems
        {
            get
            {
                // Shared by reference with callers; CreateSubItem, AddSubItemToList and
                // DeleteSubItemFromList change only this list, never the dictionaries.
                return this.measurementSettingSubItems;
            }

            set
            {
                this.measurementSettingSubItems = value;
            }
        }
        /// <summary>
        /// ウェル単位のZSettingChannelSettings保存するリスト
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<Well, MeasurementSettingSubItem> WellSubItemDic
        {
            get
            {
                return this.wellSubItemDic;
            }

            set
            {
                this.wellSubItemDic = value;
            }
        }

        /// <summary>
        /// Area単位のZSettingChannelSettings保存するリスト
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<Area, MeasurementSettingSubItem> AreaSubItemDic
        {
            get
            {
                return this.areaSubItemDic;
            }
            set
            {
                this.areaSubItemDic = value;
            }
        }

        /// <summary>
        /// Wellを指定し、ウェル単位サブ情報から該当保存情報を取得する
        /// </summary>
        /// <param name="keyWell"></param>
        /// <returns>対象サブ情報</returns>
        public MeasurementSettingSubItem GetSubItemByWell(Well keyWell)
        {
            // Returns null both for a null well and for a well with no entry, so callers treat
            // both as use the protocol defaults.
            if (keyWell == null)
            {
                return null;
            }

            if (!this.WellSubItemDic.ContainsKey(keyWell))
            { return null; }

            return this.WellSubItemDic[keyWell];
        }

        /// <summary>
        /// Areaを指定し、Areaサブ情報から該当保存情報を取得する
        /// </summary>
        /// <param name="keyArea"></param>
        /// <returns></returns>
        public MeasurementSettingSubItem GetSubItemByArea(Area keyArea)
        {
            // As with wells, a null area and an area with no entry both give null.
            if (keyArea == null)
            {
                return null;
            }

            if (!this.AreaSubItemDic.ContainsKey(keyArea))
            {
                return null;
            }
            var data = this.AreaSubItemDic[keyArea];
            return data;
        }

        /// <summary>
        /// 現在のArea,現在のZSectionSetting,DictionaryからWell情報、Area情報を取得する
        /// </summary>
        public MeasurementSettingSubItem GetCurrentSubItem()
        {
            // In Well mode CurrentWell is used, which is the shared SameSetting when all wells
            // share one setting.
            if (this.SubItemKeyMode == ESubItemKeyMode.Area)
            {
                return this.GetSubItemByArea(this.CurrentArea);
            }
            else if (this.SubItemKeyMode == ESubItemKeyMode.Well)
            {
                return this.GetSubItemByWell(this.CurrentWell);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Area設定をファイル保存する時のキーモード
        /// </summary>
        public ESubItemKeyMode SubItemKeyMode
        {
            // DontSplit is never stored; it is replaced by Area. The getter therefore only yields Area
            // or Well.
            get { return this.subItemKeyMode; }
            set
            {
                // DontSplit is folded into Area at assignment, so code reading this property only
                // ever sees Area or Well.
                if (value == ESubItemKeyMode.DontSplit)
                {
                    this.subItemKeyMode = ESubItemKeyMode.Area;
                }
                else
                {
                    this.subItemKeyMode = value;
                }
            }
        }

        //---------------------------
        //作成,追加,削除メソッド
        //---------------------------

        /// <summary>
        /// サブ情報作成
        /// </summary>
        /// <returns>サブ情報</returns>
        public MeasurementSettingSubItem CreateSubItem()
        {
            // The new sub-item is seeded from the protocol's current ZSetting and ChannelList and
            // is not stored anywhere; the caller adds it to the list and to a dictionary
            // separately.
            return MeasurementSettingSubItem.Create(this.ZSetting, this.ChannelList);
        }
        /// <summary>
        /// サブ情報リストへ追加する
        /// </summary>
        /// <param name="subItem"></param>
        public void AddSubItemToList(MeasurementSettingSubItem subItem)
        {
            // Only the observable list changes, so listeners are notified, but no dictionary
            // lookup will find the item until it is also added with AddWellSubItem or
            // AddAreaSubItem.
            this.MeasurementSettingSubItems.Add(subItem);
        }

        /// <summary>
        /// サブ情報リストから削除する
        /// </summary>
        /// <param name="subItem"></param>
        public void DeleteSubItemFromList(MeasurementSettingSubItem subItem)
        {
            // ObservableCollection.Remove does nothing when the item is absent; the dictionaries
            // keep any entry pointing to it.
            this.MeasurementSettingSubItems.Remove(subItem);
        }

        /// <summary>
        /// 全てのワークデータを消す
        /// </summary>
        public void ClearSubItem()
        {
            // The list may be null and is checked, but both dictionaries are assumed non-null
            // here.
            if (this.MeasurementSettingSubItems != null)
            {
                this.MeasurementSettingSubItems.Clear();
            }

            this.AreaSubItemDic.Clear();
            this.WellSubItemDic.Clear();
        }

        /// <summary>
        /// Wellをキーにサブ情報を格納する
        /// </summary>
        /// <param name="well"></param>
        /// <param name="subItem"></param>
        public void AddWellSubItem(Well well, MeasurementSettingSubItem subItem)
        {
            // The indexer overwrites any existing entry for an equal key instead of throwing as
            // Add would.
            this.WellSubItemDic[well] = subItem;
        }

        /// <summary>
        /// Wellをキーに指定サブ情報をdictionaryから削除する
        /// </summary>
        /// <param name="well"></param>
        public void RemoveWellSubItem(Well well)
        {
            // Removing a well that has no entry leaves the dictionary unchanged.
            if (this.WellSubItemDic.ContainsKey(well))
            {
                this.WellSubItemDic.Remove(well);
            }
        }

        /// <summary>
        /// Areaをキーにサブ情報を格納する
        /// </summary>
        /// <param name="area"></param>
        /// <param name="subItem"></param>
        public void AddAreaSubItem(Area area, MeasurementSettingSubItem subItem)
        {
            // An existing entry for an equal area is overwritten.
            this.AreaSubItemDic[area] = subItem;
        }

        /// <summary>
        /// Areaをキーに指定サブ情報をdictionaryから削除する
        /// </summary>
        /// <param name="area"></param>
        public void RemoveAreaSubItem(Area area)
        {
            // Removing an area that has no entry leaves the dictionary unchanged.
            if (this.AreaSubItemDic.ContainsKey(area))
            {
                this.AreaSubItemDic.Remove(area);
            }
        }
        /// <summary>
        /// サブ情報キーが該当サブ情報を指しているかを調べる
        /// wellがSubInfoの固有値を持っているならWellと返す
        /// </summary>
        public Well GetSubItemSpecializedWell()
        {
            Well currentWell = null;

            // Returns CurrentWell only when it has its own entry in WellSubItemDic; a null
            // CurrentWell or one without an entry gives null.
            if (this.CurrentWell != null)
            {
                currentWell = this.WellSubItemDic.ContainsKey(this.CurrentWell) ? this.CurrentWell : null;
            }

            return currentWell;
        }
        /// <summary>
        /// サブ情報キーが該当サブ情報を指しているかを調べる
        /// areaがSubInfoの固有値を持っているならAreaを返す
        /// </summary>
        public Area GetSubItemSpecializedArea()
        {
            Area currentArea = null;

            // Returns CurrentArea only when AreaSubItemDic holds an entry for it; otherwise null.
            if (this.CurrentArea != null)
            {
                currentArea = this.AreaSubItemDic.ContainsKey(this.CurrentArea) ? this.CurrentArea : null;
            }

            return currentArea;
        }
        #endregion

    }
}
