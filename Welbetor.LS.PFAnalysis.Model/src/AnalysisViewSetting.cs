/*
 * Reads and writes the settings of an analysis result view as XML: per-channel view settings for
 * 2D and 3D, common region and track-line display options, region target lists, and training image
 * sources and training object boxes. Each class has a static GetInstance(XElement) that builds a
 * default instance and fills it through SetValuesFromXElement, and a GetElement that writes the
 * same element and attribute names back, all under PFSchemaUtil.NS. AnalysisViewSetting is the
 * root: Load parses a file through PFSchemaUtil and hands the element down the tree, and Save
 * stamps FileInformation before writing. Clone methods copy nested lists item by item so the copy
 * can be edited apart from the original.
 */
using Welbetor.LS.PF.ModelCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析結果view -> 设定
    /// </summary>
    [Serializable]
    public class AnalysisViewSetting : ICloneable
    {
        /// <summary>
        /// Struct_Version is set as StructVersion by the constructor and GenDefault, while
        /// Current_Version only reaches FileInformation.Version through GenDefault.
        /// </summary>
        private const string Struct_Version = "1.0";
        private const string Current_Version = "1.0";

        /// <summary>
        /// These names are used both when writing and when reading, so renaming one makes existing
        /// files load without that part or fail.
        /// </summary>
        public const string Element_Name = "AnalysisViewSetting";
        public const string ChannelViewSettingList_Element_Name = "ChannelViewSettingList";
        public const string RegionViewTargetList_Element_Name = "RegionViewTargetList";
        public const string RegionViewSettingList_Element_Name = "RegionViewSettingList";

        public const string Channel3DViewSettingList_Element_Name = "Channel3DViewSettingList";
        public const string Region3DViewTargetList_Element_Name = "Region3DViewTargetList";
        public const string Region3DViewSettingList_Element_Name = "Region3DViewSettingList";

        public const string File_Name_Prefix = "AnalysisViewSetting";
        public const string File_Extension = ".xml";

        private string structVersion;
        /// <summary>
        /// Starts null, and the constructor does not set it; Save and GetElement(true) call members
        /// on it, so it must first come from GenDefault, an assignment, or a loaded FileInformation
        /// element.
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// The collections start non-null, so a new instance serializes to empty list elements
        /// rather than failing.
        /// </summary>
        private List<ChannelViewSetting> channelViewSettingList = new List<ChannelViewSetting>();
        private RegionViewCommonSetting commonSetting = new RegionViewCommonSetting();
        private RegionViewTargetList regionViewTargetList = new RegionViewTargetList();

        private List<ChannelViewSetting> channel3DViewSettingList = new List<ChannelViewSetting>();
        private RegionViewTargetList region3DViewTargetList = new RegionViewTargetList();

        /// <summary>
        /// The StructVersion set here is overwritten by SetValuesFromXElement, which stores null
        /// when the file has no StructVersion attribute.
        /// </summary>
        public AnalysisViewSetting()
        {
            this.StructVersion = Struct_Version;
        }

        public string StructVersion
        {
            get { return this.structVersion; }
            set { structVersion = value; }
        }

        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        public List<ChannelViewSetting> ChannelViewSettingList
        {
            get { return this.channelViewSettingList; }
            set { this.channelViewSettingList = value; }
        }

        public RegionViewCommonSetting CommonSetting
        {
            get { return this.commonSetting; }
            set { this.commonSetting = value; }
        }

        public RegionViewTargetList RegionViewTargetList
        {
            get { return this.regionViewTargetList; }
            set { this.regionViewTargetList = value; }
        }
        public List<ChannelViewSetting> Channel3DViewSettingList
        {
            get { return this.channel3DViewSettingList; }
            set { this.channel3DViewSettingList = value; }
        }
        public RegionViewTargetList Region3DViewTargetList
        {
            get { return this.region3DViewTargetList; }
            set { this.region3DViewTargetList = value; }
        }

        /// <summary>
        /// PFSchemaUtil.Load yields the root XElement, which GetInstance turns into a new object.
        /// </summary>
        public static AnalysisViewSetting Load(string path)
        {
            return GetInstance(PFSchemaUtil.Load(path, true));
        }

        /// <summary>
        /// Creation fields are stamped only when no file exists at path yet, so overwriting a file
        /// keeps the CreateTime and CreateUser already held here. The update fields are stamped on
        /// every save. Because Clone shares FileInformation, saving a clone also changes these
        /// values on the original.
        /// </summary>
        public void Save(string path, string user)
        {
            if (!System.IO.File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = user;
            }

            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = user;
            PFSchemaUtil.Save(path, this.GetElement(), null);
        }

        /// <summary>
        /// Starts from the constructor's defaults, so any optional part missing from the element
        /// keeps its default value.
        /// </summary>
        public static AnalysisViewSetting GetInstance(XElement element)
        {
            var result = new AnalysisViewSetting();

            result.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return result;
        }

        /// <summary>
        /// Child order is FileInformation, 2D channel list, common setting, 2D target list, 3D
        /// channel list, 3D target list. With writeFileInfo false there is no FileInformation
        /// child, and reading that element back leaves FileInformation null.
        /// </summary>
        public XElement GetElement(bool writeFileInfo = true)
        {

            XNamespace ns = PFSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            if (writeFileInfo)
                element.Add(this.FileInformation.GetElement("FileInformation"));

            element.Add(GetElementChannelViewSettingList(ChannelViewSettingList_Element_Name, this.ChannelViewSettingList));
            element.Add(this.CommonSetting.GetElement());
            element.Add(this.RegionViewTargetList.GetElement(RegionViewTargetList_Element_Name));

            element.Add(GetElementChannelViewSettingList(Channel3DViewSettingList_Element_Name, this.Channel3DViewSettingList));
            element.Add(this.Region3DViewTargetList.GetElement(Region3DViewTargetList_Element_Name));

            return element;
        }

        /// <summary>
        /// Children are found by name, not by position. The 2D channel list element is required,
        /// because GetInstanceChannelViewSettingList calls Elements() on it and a null element
        /// throws. The common setting and both 3D parts are optional and keep their defaults when
        /// absent.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Casting a missing attribute to string gives null rather than throwing.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            var fileInfoElement = element.Element(ns + "FileInformation");
            if (fileInfoElement != null)
                this.FileInformation = FileInformation.GetInstance(fileInfoElement);

            // The RegionViewCommonSetting child is looked up under its literal name, which matches
            // RegionViewCommonSetting.Element_Name used when writing.
            this.ChannelViewSettingList = GetInstanceChannelViewSettingList(element.Element(ns + ChannelViewSettingList_Element_Name));
            var viewSettingElement = element.Element(ns + "RegionViewCommonSetting");
            if (viewSettingElement != null)
                this.CommonSetting = RegionViewCommonSetting.GetInstance(viewSettingElement);
            this.RegionViewTargetList = Model.RegionViewTargetList.GetInstance(element.Element(ns + RegionViewTargetList_Element_Name));

            var channel3DViewsLst = element.Element(ns + Channel3DViewSettingList_Element_Name);
            if (channel3DViewsLst != null)
                this.Channel3DViewSettingList = GetInstanceChannelViewSettingList(channel3DViewsLst);
            var region3DTargetList = element.Element(ns + Region3DViewTargetList_Element_Name);
            if (region3DTargetList != null)
                this.Region3DViewTargetList = Model.RegionViewTargetList.GetInstance(region3DTargetList);
        }

        /// <summary>
        /// One child is written per list entry, in list order, and an empty list gives an empty
        /// wrapper element.
        /// </summary>
        private XElement GetElementChannelViewSettingList(string element_name, List<ChannelViewSetting> listChannelView)
        {
            XNamespace ns = PFSchemaUtil.NS;
            var result = new XElement(ns + element_name);
            for (int i = 0; i < listChannelView.Count; i++)
            {
                result.Add(listChannelView[i].GetElement());
            }
            return result;
        }

        /// <summary>
        /// Every child element is parsed as a ChannelViewSetting whatever its name, unlike the
        /// training lists, which filter children by name.
        /// </summary>
        private static List<ChannelViewSetting> GetInstanceChannelViewSettingList(XElement element)
        {
            var result = new List<ChannelViewSetting>();
            foreach (var item in element.Elements())
            {
                result.Add(ChannelViewSetting.GetInstance(item));
            }

            return result;
        }

        /// <summary>
        /// GenDefault gives a FileInformation with the creation time set and an empty user. A first
        /// Save to a path with no existing file replaces both the time and the user.
        /// </summary>
        public static AnalysisViewSetting GenDefault()
        {
            return new AnalysisViewSetting()
            {
                StructVersion = AnalysisViewSetting.Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = AnalysisViewSetting.Element_Name,
                    Version = AnalysisViewSetting.Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = string.Empty
                }
            };
        }

        /// <summary>
        /// MemberwiseClone leaves the clone sharing FileInformation and StructVersion with the
        /// original. Every list and nested setting is then replaced with new copies, so editing the
        /// clone's channels or targets does not touch the original.
        /// </summary>
        public object Clone()
        {
            var ret = this.MemberwiseClone() as AnalysisViewSetting;
            ret.RegionViewTargetList = this.RegionViewTargetList.Clone() as RegionViewTargetList;
            ret.Region3DViewTargetList = this.Region3DViewTargetList.Clone() as RegionViewTargetList;
            ret.CommonSetting = this.CommonSetting.Clone() as RegionViewCommonSetting;
            ret.ChannelViewSettingList = new List<ChannelViewSetting>();
            // Iterates the backing fields of the original, not ret, whose properties already point
            // at the new lists.
            foreach (var item in this.channelViewSettingList)
            {
                ret.ChannelViewSettingList.Add(item.Clone() as ChannelViewSetting);
            }
            ret.Channel3DViewSettingList = new List<ChannelViewSetting>();
            foreach (var item in this.channel3DViewSettingList)
            {
                ret.Channel3DViewSettingList.Add(item.Clone() as ChannelViewSetting);
            }

            return ret;
        }

        /// <summary>
        /// These palettes are public static mutable lists shared by all users, so any change to
        /// them is seen everywhere. This one holds eight colors.
        /// </summary>
        public static System.Collections.Generic.List<System.Windows.Media.Color> RegionColorTemplate = 
            new List<System.Windows.Media.Color>()
            {
                System.Windows.Media.Colors.DeepSkyBlue,
                System.Windows.Media.Colors.GreenYellow,
                System.Windows.Media.Colors.Orange,
                System.Windows.Media.Colors.Plum,
                System.Windows.Media.Colors.Aquamarine,
                System.Windows.Media.Colors.Lime,
                System.Windows.Media.Colors.LightPink,
                System.Windows.Media.Colors.DarkOrchid,
            };

        /// <summary>
        /// Ten colors. The two built from bytes have A = 0xFF, so they are fully opaque like the
        /// named ones.
        /// </summary>
        public static System.Collections.Generic.List<System.Windows.Media.Color> RegionPaletteColorTemplate =
            new List<System.Windows.Media.Color>()
            {
                System.Windows.Media.Colors.Lavender,
                new System.Windows.Media.Color() {A = 0xFF, R = 0xD0, G = 0xC6, B = 0xDD, },
                System.Windows.Media.Colors.LightBlue,
                System.Windows.Media.Colors.PaleGreen,
                System.Windows.Media.Colors.GreenYellow,
                System.Windows.Media.Colors.LightYellow,
                System.Windows.Media.Colors.Moccasin,
                System.Windows.Media.Colors.MistyRose,
                System.Windows.Media.Colors.LavenderBlush,
                new System.Windows.Media.Color() {A = 0xFF, R = 0xEF, G = 0xCA, B = 0xFD, },
            };

        /// <summary>
        /// Eight brushes taken from the WPF Brushes class.
        /// </summary>
        public static List<System.Windows.Media.Brush> RegionMultiColorTemplate =
            new List<System.Windows.Media.Brush>()
            {
                System.Windows.Media.Brushes.RosyBrown,
                System.Windows.Media.Brushes.Blue,
                System.Windows.Media.Brushes.Green,
                System.Windows.Media.Brushes.Gold,
                System.Windows.Media.Brushes.Red,
                System.Windows.Media.Brushes.Purple,
                System.Windows.Media.Brushes.Brown,
                System.Windows.Media.Brushes.Aquamarine,
            };
    }

    /// <summary>
    /// Display options shared by all regions, covering text labels and tracking lines. Both reading
    /// and writing use attributes of a single element.
    /// </summary>
    [Serializable]
    public class RegionViewCommonSetting : ICloneable
    {
        public const string Element_Name = "RegionViewCommonSetting";

        /// <summary>
        /// These limits describe the allowed stroke and point-radius ranges; the setters below
        /// store any value without clamping.
        /// </summary>
        public const int TrackLine_Min_Stroke_Thickness = 1;
        public const int TrackLine_Max_Stroke_Thickness = 3;
        public const int TrackLine_Max_Dilate_Thickness = 2;
        public const int Track_Line_Point_Default_Radius = 1;
        public const int Track_Line_Point_Min_Radius = 1;
        public const int Track_Line_Point_Max_Radius = 5;

        /// <summary>
        /// Field initializers give the defaults a new instance has before any XML is read.
        /// </summary>
        private bool showText = false;
        public bool ShowText
        {
            get { return this.showText; }
            set { this.showText = value; }
        }

        private int maxShowTextCount = 300;
        public int MaxShowTextCount
        {
            get { return this.maxShowTextCount; }
            set { this.maxShowTextCount = value; }
        }

        /// <summary>
        /// Default 10000, written and read as the NumberOfTimepointShowTrackLine attribute.
        /// </summary>
        private int numberOfTimepointShowTrackLine = 10000;
        public int NumberOfTimepointShowTrackLine
        {
            get { return this.numberOfTimepointShowTrackLine; }
            set { this.numberOfTimepointShowTrackLine = value; }
        }

        private bool changeTheColorOfTrackLineByZ = true;
        public bool ChangeTheColorOfTrackLineByZ
        {
            get { return this.changeTheColorOfTrackLineByZ; }
            set { this.changeTheColorOfTrackLineByZ = value; }
        }
        private int trackingPointRadius = 2;
        public int TrackingPointRadius
        {
            get { return this.trackingPointRadius; }
            set { this.trackingPointRadius = value; }
        }

        /// <summary>
        /// The element passed in must carry the four required attributes, or the casts in
        /// SetValuesFromXElement throw.
        /// </summary>
        public static RegionViewCommonSetting GetInstance(XElement element)
        {
            var result = new RegionViewCommonSetting();

            result.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "ShowText", this.ShowText);
            element.SetAttributeValue(ns + "MaxShowTextCount", this.MaxShowTextCount);
            element.SetAttributeValue(ns + "NumberOfTimepointShowTrackLine", this.NumberOfTimepointShowTrackLine);
            element.SetAttributeValue(ns + "ChangeTheColorOfTrackLineByZ", this.ChangeTheColorOfTrackLineByZ);
            element.SetAttributeValue(ns + "TrackingPointRadius", this.TrackingPointRadius);

            return element;
        }
        /// <summary>
        /// The explicit XAttribute casts to bool and int throw ArgumentNullException when the
        /// attribute is missing, so these four are required. TrackingPointRadius is optional and
        /// keeps its default of 2 when absent.
        /// </summary>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.ShowText = (bool)element.Attribute(ns + "ShowText");
            this.MaxShowTextCount = (int)element.Attribute(ns + "MaxShowTextCount");
            this.NumberOfTimepointShowTrackLine = (int)element.Attribute(ns + "NumberOfTimepointShowTrackLine");
            this.ChangeTheColorOfTrackLineByZ = (bool)element.Attribute(ns + "ChangeTheColorOfTrackLineByZ");
            var temp = element.Attribute(ns + "TrackingPointRadius");
            if (temp != null)
                this.TrackingPointRadius = (int)temp;
        }

        /// <summary>
        /// All fields are value types, so a memberwise copy is fully independent.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Drawing style of one region (visibility, fill, stroke, opacity, color), with a lazily built
    /// brush that is cached until the color changes.
    /// </summary>
    [Serializable]
    public class RegionViewSetting : IViewSetting, ICloneable
    {
        public const string Element_Name = "RegionViewSetting";

        public const string TrackLine_Name = "TrackLine";
        public const string TrackLine_Caption = "Track Line";
        /// <summary>
        /// Orange color kept with the TrackLine name and caption constants, readonly so the shared
        /// value cannot be reassigned.
        /// </summary>
        public readonly static System.Windows.Media.Color TrackLine_Color = System.Windows.Media.Colors.Orange;

        private string name;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        private string caption;
        public virtual string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        private bool isVisible = true;
        public bool IsVisible
        {
            get { return this.isVisible; }
            set { this.isVisible = value; }
        }
        private bool isFill = false;
        public bool IsFill
        {
            get { return this.isFill; }
            set { this.isFill = value; }
        }
        private int strokeThickness = 1;
        public int StrokeThickness
        {
            get { return this.strokeThickness; }
            set { this.strokeThickness = value; }
        }
        private double opacity = 1.0;
        public double Opacity
        {
            get { return this.opacity; }
            set { this.opacity = value; }
        }
        /// <summary>
        /// The setter clears the cached brush, so the next Brush read rebuilds it from the new
        /// color.
        /// </summary>
        private System.Windows.Media.Color color = System.Windows.Media.Colors.Blue;
        public System.Windows.Media.Color Color
        {
            get { return this.color; }
            set { this.color = value; this.brush = null; }
        }
        /// <summary>
        /// ParentName is neither written by GetElement nor read back, so it is null after loading.
        /// </summary>
        private string parentName;
        public string ParentName
        {
            get { return this.parentName; }
            set { this.parentName = value; }
        }
        /// <summary>
        /// Built on first read and frozen, which makes the brush unmodifiable and usable from
        /// threads other than the one that created it. There is no setter; only changing Color
        /// replaces it.
        /// </summary>
        private Brush brush = null;
        public System.Windows.Media.Brush Brush
        {
            get
            {
                if (this.brush == null)
                {
                    this.brush = new SolidColorBrush(this.color);
                    this.brush.Freeze();
                }
                return this.brush;
            }
        }

        /// <summary>
        /// Copies only style values, leaving Name, Caption and ParentName as they were. Going
        /// through the Color setter also drops the cached brush.
        /// </summary>
        public void SyncParameter(RegionViewSetting paramSource)
        {
            this.IsVisible = paramSource.IsVisible;
            this.IsFill = paramSource.IsFill;
            this.StrokeThickness = paramSource.StrokeThickness;
            this.Opacity = paramSource.Opacity;
            this.Color = paramSource.Color;
        }

        public static RegionViewSetting GetInstance(XElement element)
        {
            var result = new RegionViewSetting();

            result.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return result;
        }

        /// <summary>
        /// The color is stored as the string form from ColorConverter, which ConvertFromString
        /// parses back into the same Color on read.
        /// </summary>
        public XElement GetElement()
        {
            var colorConverter = new System.Windows.Media.ColorConverter();

            XNamespace ns = PFSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "IsVisible", this.IsVisible);
            element.SetAttributeValue(ns + "IsFill", this.IsFill);
            element.SetAttributeValue(ns + "StrokeThickness", this.StrokeThickness);
            element.SetAttributeValue(ns + "Opacity", this.Opacity);
            element.SetAttributeValue(ns + "Color", colorConverter.ConvertToString(this.Color));

            return element;
        }
        /// <summary>
        /// Every attribute is required. Name and Caption use .Value, which throws
        /// NullReferenceException when the attribute is missing, and the casts throw
        /// ArgumentNullException.
        /// </summary>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = element.Attribute(ns + "Name").Value;
            this.Caption = element.Attribute(ns + "Caption").Value;
            this.IsVisible = (bool)element.Attribute(ns + "IsVisible");
            this.IsFill = (bool)element.Attribute(ns + "IsFill");
            this.StrokeThickness = (int)element.Attribute(ns + "StrokeThickness");
            this.Opacity = (double)(double)element.Attribute(ns + "Opacity");
            // Setting Color through the property also resets the brush cache.
            this.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString((string)element.Attribute(ns + "Color"));
        }

        /// <summary>
        /// The clone starts with the same cached brush reference, which still matches its copied
        /// color until Color is set on either object.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// One storage location for training images: its kind and its path, written as two attributes.
    /// </summary>
    [Serializable]
    public class TrainImageSource : ICloneable
    {
        public const string Element_Name = "TrainImageSource";

        private TrainImageSourceType type;

        /// <summary>
        /// 学習用の画像のストレージ1件ごとの設定
        /// </summary>
        public TrainImageSourceType Type
        {
            get => this.type;
            set => this.type = value;
        }

        private string path;

        /// <summary>
        /// 学習用の画像のストレージのパス
        /// </summary>
        public string Path
        {
            get => this.path;
            set => this.path = value;
        }

        public static TrainImageSource GetInstance(XElement element)
        {
            var result = new TrainImageSource();

            result.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);
            // SetAttributeValue writes the enum through ToString, which gives the member name, and
            // Enum.Parse on read turns that name back into the value.
            element.SetAttributeValue(ns + "Type", this.Type);
            element.SetAttributeValue(ns + "Path", this.Path);

            return element;
        }

        /// <summary>
        /// A missing Type attribute throws NullReferenceException on .Value, and a name that is not
        /// a TrainImageSourceType member throws from Enum.Parse. A missing Path gives null.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Type = (TrainImageSourceType)(Enum.Parse(typeof(TrainImageSourceType), element.Attribute(ns + "Type").Value));
            this.Path = (string)element.Attribute(ns + "Path");
        }

        public object Clone()
        {
            return this.MemberwiseClone() as TrainImageSource;
        }
    }

    /// <summary>
    /// List of image sources that serializes as one wrapper element holding a TrainImageSource
    /// child per entry.
    /// </summary>
    [Serializable]
    public class TrainImageSourceList : List<TrainImageSource>, ICloneable
    {
        public const string Element_Name = "TrainImageSourceList";

        public static TrainImageSourceList GetInstance(XElement element)
        {
            var result = new TrainImageSourceList();

            result.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return result;
        }

        public XElement GetElement()
        {
            var result = new XElement(PFSchemaUtil.NS + Element_Name);
            for (int i = 0; i < this.Count; i++)
            {
                result.Add(this[i].GetElement());
            }
            return result;
        }

        /// <summary>
        /// Only children named TrainImageSource in the schema namespace are read, and any other
        /// child is ignored. Items are appended, so calling this on a non-empty list would keep the
        /// old entries.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            foreach (var item in element.Elements(ns + TrainImageSource.Element_Name))
            {
                this.Add(TrainImageSource.GetInstance(item));
            }
        }

        /// <summary>
        /// Each item is cloned, so the new list shares no TrainImageSource objects with this one.
        /// </summary>
        public object Clone()
        {
            var ret = new TrainImageSourceList();
            foreach (var item in this)
            {
                ret.Add(item.Clone() as TrainImageSource);
            }
            return ret;
        }
    }

    [Serializable]
    public class TrainObjectInfoList : List<TrainObjectInfo>, ICloneable
    {
        public const string Element_Name = "TrainObjectInfoList";

        /// <summary>
        /// Gives 0 for an empty list. Otherwise Max over the nullable IDs skips nulls: IDs {3,
        /// null, 7} give 7. If every ID is null, Max yields null and .Value throws
        /// InvalidOperationException.
        /// </summary>
        public long GetMaxID()
        {
            if (this.Count == 0)
                return 0;
            else
                return this.Select(item => item.ID).ToList().Max().Value;
        }

        public static TrainObjectInfoList GetInstance(XElement element)
        {
            var result = new TrainObjectInfoList();

            result.SetValuesFromXElement(element, PFSchemaUtil.NS );

            return result;
        }

        public XElement GetElement()
        {
            var result = new XElement(PFSchemaUtil.NS + Element_Name);
            for (int i = 0; i < this.Count; i++)
            {
                result.Add(this[i].GetElement());
            }
            return result;
        }

        /// <summary>
        /// As with the image source list, only children named TrainObjectInfo are read, and they
        /// are appended in document order.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            foreach (var item in element.Elements(ns + TrainObjectInfo.Element_Name))
            {
                this.Add(TrainObjectInfo.GetInstance(item));
            }
        }

        public object Clone()
        {
            var ret = new TrainObjectInfoList();
            foreach (var item in this)
            {
                ret.Add(item.Clone() as TrainObjectInfo);
            }
            return ret;
        }
    }

    /// <summary>
    /// One labeled training object: an optional ID, an optional object ID, and a bounding box whose
    /// Min and Max edges are both included.
    /// </summary>
    [Serializable]
    public class TrainObjectInfo : ICloneable
    {
        public const string Element_Name = "TrainObjectInfo";
        public const string Element_Name_Location = "TrainLocation";

        private int label;

        public int Label
        {
            get => this.label;
            set => this.label = value;
        }

        private long? id;

        public long? ID
        {
            get => this.id;
            set => this.id = value;
        }

        private int? objectID;
        public int? ObjectID
        {
            get => this.objectID;
            set => this.objectID = value;
        }

        private int minX;

        public int MinX
        {
            get => this.minX;
            set => this.minX = value;
        }

        private int minY;

        public int MinY
        {
            get => this.minY;
            set => this.minY = value;
        }
        private int maxX;

        public int MaxX
        {
            get => this.maxX;
            set => this.maxX = value;
        }
        private int maxY;

        public int MaxY
        {
            get => this.maxY;
            set => this.maxY = value;
        }

        /// <summary>
        /// Edges are inclusive, so MinX = 10 and MaxX = 19 give a Width of 10. Nothing checks that
        /// Max is not below Min, so a reversed box gives zero or a negative size.
        /// </summary>
        public int Width => this.MaxX - this.MinX + 1;
        public int Height => this.MaxY - this.MinY + 1;

        public static TrainObjectInfo GetInstance(XElement element)
        {
            var result = new TrainObjectInfo();

            result.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return result;
        }

        /// <summary>
        /// ID and ObjectID are written only when set, so a null value round-trips as a missing
        /// attribute. The box goes into a separate TrainLocation child rather than onto the object
        /// element.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Label", this.Label);
            if (this.ID.HasValue)
                element.SetAttributeValue(ns + "ID", this.ID);
            if (this.objectID.HasValue)
                element.SetAttributeValue(ns + "ObjectID", this.objectID);
            var element_location = new XElement(ns + Element_Name_Location);
            element_location.SetAttributeValue(ns + "MinX", this.MinX);
            element_location.SetAttributeValue(ns + "MinY", this.MinY);
            element_location.SetAttributeValue(ns + "MaxX", this.MaxX);
            element_location.SetAttributeValue(ns + "MaxY", this.MaxY);
            element.Add(element_location);

            return element;
        }

        /// <summary>
        /// Label, the TrainLocation child and its four coordinates are required: a missing child
        /// throws NullReferenceException and a missing attribute makes the cast throw. ID and
        /// ObjectID stay null when absent.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Label = (int)element.Attribute(ns + "Label");
            var id = element.Attribute(ns + "ID");
            if (id != null)
                this.ID = (long)id;
            var obj_id = element.Attribute(ns + "ObjectID");
            if (obj_id != null)
                this.objectID = (int)obj_id;
            var element_location = element.Element(ns + Element_Name_Location);
            this.MinX = (int)element_location.Attribute(ns + "MinX");
            this.MinY = (int)element_location.Attribute(ns + "MinY");
            this.MaxX = (int)element_location.Attribute(ns + "MaxX");
            this.MaxY = (int)element_location.Attribute(ns + "MaxY");
        }

        /// <summary>
        /// All fields are value types or nullable value types, so the memberwise copy shares
        /// nothing with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as TrainObjectInfo;
        }
    }
}
