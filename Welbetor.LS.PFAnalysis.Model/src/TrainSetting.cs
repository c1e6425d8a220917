using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// One class a deep-learning model is trained to tell apart.
    /// </summary>
    [Serializable]
    public class TrainLabel : ICloneable
    {
        public const string Element_Name = "TrainLabel";

        public string Caption { get; set; }

        /// <summary>
        /// Weight of a segmentation class; unset when the setting has a weight map.
        /// </summary>
        public decimal? LabelWeight { get; set; }

        /// <summary>
        /// Colour of a gate image class; unset for other classes.
        /// </summary>
        public System.Windows.Media.Color? Color { get; set; }

        /// <summary>
        /// A missing Caption reads as null. LabelWeight is parsed with the invariant culture, so
        /// "0.5" reads the same on every locale. A malformed weight or an unknown colour string
        /// throws.
        /// </summary>
        public static TrainLabel GetInstance(XElement element)
        {
            var weight = element.Attribute(PFSchemaUtil.NS + "LabelWeight");
            var color = element.Attribute(PFSchemaUtil.NS + "Color");
            // Color.ToString writes "#AARRGGBB", which ColorConverter reads back to the same
            // colour.
            return new TrainLabel
            {
                Caption = (string)element.Attribute(PFSchemaUtil.NS + "Caption"),
                LabelWeight = weight == null ? (decimal?)null : decimal.Parse(weight.Value, System.Globalization.CultureInfo.InvariantCulture),
                Color = color == null ? (System.Windows.Media.Color?)null : (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color.Value),
            };
        }

        public XElement GetElement()
        {
            // A null caption is written as an empty string, so it reads back as "" rather than
            // null.
            var element = new XElement(PFSchemaUtil.NS + Element_Name, new XAttribute(PFSchemaUtil.NS + "Caption", Caption ?? ""));
            // SetAttributeValue with null writes nothing, so unset values read back as unset.
            element.SetAttributeValue(PFSchemaUtil.NS + "LabelWeight", LabelWeight?.ToString(System.Globalization.CultureInfo.InvariantCulture));
            element.SetAttributeValue(PFSchemaUtil.NS + "Color", Color?.ToString());
            return element;
        }

        /// <summary>
        /// A shallow copy is enough because the members are a string and nullable value types.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// The labels in class-number order: the first label is class 1.
    /// </summary>
    [Serializable]
    public class TrainLabelList : List<TrainLabel>, ICloneable
    {
        public const string Element_Name = "TrainLabelList";

        /// <summary>
        /// Only TrainLabel children in the PF namespace are read. They are read in document order,
        /// which fixes the class numbers. Other children are ignored, and an empty element gives an
        /// empty list.
        /// </summary>
        public static TrainLabelList GetInstance(XElement element)
        {
            var result = new TrainLabelList();
            foreach (var item in element.Elements(PFSchemaUtil.NS + TrainLabel.Element_Name))
            {
                result.Add(TrainLabel.GetInstance(item));
            }
            return result;
        }

        public XElement GetElement()
        {
            var result = new XElement(PFSchemaUtil.NS + Element_Name);
            foreach (var item in this)
            {
                result.Add(item.GetElement());
            }
            return result;
        }

        public object Clone()
        {
            var ret = new TrainLabelList();
            // Each label is cloned, so changing a label in the copy leaves the labels of this list
            // untouched.
            ret.AddRange(this.Select(item => item.Clone() as TrainLabel));
            return ret;
        }
    }

    /// <summary>
    /// The setting a model was trained with; it travels in the header of the model file
    /// (DeepParameterBinary reads it back from there).
    /// </summary>
    [Serializable]
    public class TrainSetting : ICloneable
    {
        public const string Element_Name = "TrainSetting";

        public TrainLabelList TrainLabelList { get; set; } = new TrainLabelList();

        public TrainChannelList TrainChannelList { get; set; } = new TrainChannelList();

        public AnnotationFileList AnnotationFileList { get; set; } = new AnnotationFileList();

        public TrainClipSetting TrainClipSetting { get; set; } = new TrainClipSetting();

        /// <summary>解析フォルダ (PF解析フォルダからの相対パス)</summary>
        public string AnalysisFolder { get; set; }

        public DeepLearningTrainModeType DeepLearningTrainMode { get; set; }

        public int BlockID { get; set; }

        public double? PixelSizePerMicro { get; set; }

        public bool HasWeightmap { get; set; }

        public bool IsExported { get; set; }

        public static TrainSetting GenDefault()
        {
            return new TrainSetting();
        }

        /// <summary>
        /// 指定したファイルから読み込む。Any exception of PFSchemaUtil.Load or of parsing reaches the caller.
        /// </summary>
        public static TrainSetting Load(string path)
        {
            return GetInstance(PFSchemaUtil.Load(path, true));
        }

        /// <summary>
        /// 指定したファイルへ保存
        /// </summary>
        public void Save(string path, string user)
        {
            PFSchemaUtil.Save(path, this.GetElement(), null);
        }

        /// <summary>
        /// The training mode a network structure is trained in.
        /// </summary>
        public static DeepLearningTrainModeType ConvertDeepLearningStructureTypeToDeepLearningTrainModeType(DeepLearningStructureType structureType)
        {
            switch (structureType)
            {
                case DeepLearningStructureType.FCN:
                case DeepLearningStructureType.Segmentation:
                    return DeepLearningTrainModeType.Segmentation;
                case DeepLearningStructureType.Detection:
                case DeepLearningStructureType.BoundingBoxSingleImage:
                case DeepLearningStructureType.BoundingBoxSequenceImage:
                case DeepLearningStructureType.DenseBox:
                    return DeepLearningTrainModeType.Detection;
                case DeepLearningStructureType.CNN:
                case DeepLearningStructureType.CNN_MultiOut:
                case DeepLearningStructureType.CNN_MultiOut_Regression:
                    return DeepLearningTrainModeType.QualityManagement;
                case DeepLearningStructureType.CGAN:
                    return DeepLearningTrainModeType.Semantic;
                case DeepLearningStructureType.PSGAN_ZStack:
                    return DeepLearningTrainModeType.ZStacking;
                // Any structure type not listed above is treated as Gate, including one added to
                // the enum later.
                default:
                    // The gate (image classification) structures.
                    return DeepLearningTrainModeType.Gate;
            }
        }

        /// <summary>
        /// A missing child element keeps the empty default, so a loaded setting never has a null
        /// list or clip setting. Missing attributes give null, 0 or false.
        /// </summary>
        public static TrainSetting GetInstance(XElement element)
        {
            var setting = new TrainSetting();
            var labels = element.Element(PFSchemaUtil.NS + TrainLabelList.Element_Name);
            if (labels != null)
            {
                setting.TrainLabelList = TrainLabelList.GetInstance(labels);
            }
            var channels = element.Element(PFSchemaUtil.NS + TrainChannelList.Element_Name);
            if (channels != null)
            {
                setting.TrainChannelList = TrainChannelList.GetInstance(channels);
            }
            var files = element.Element(PFSchemaUtil.NS + AnnotationFileList.Element_Name);
            if (files != null)
            {
                setting.AnnotationFileList = AnnotationFileList.GetInstance(files);
            }
            var clip = element.Element(PFSchemaUtil.NS + TrainClipSetting.Element_Name);
            if (clip != null)
            {
                setting.TrainClipSetting = TrainClipSetting.GetInstance(clip);
            }
            XNamespace ns = PFSchemaUtil.NS;
            setting.AnalysisFolder = (string)element.Attribute(ns + "AnalysisFolder");
            var mode = element.Attribute(ns + "DeepLearningTrainMode");
            if (mode != null)
            {
                // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not
                // in the enum. A missing attribute leaves the enum at its zero value.
                setting.DeepLearningTrainMode = (DeepLearningTrainModeType)Enum.Parse(typeof(DeepLearningTrainModeType), mode.Value);
            }
            setting.BlockID = (int?)element.Attribute(ns + "BlockID") ?? 0;
            // The XAttribute casts read through XmlConvert, so the values do not depend on the
            // current culture. A malformed value throws FormatException.
            setting.PixelSizePerMicro = (double?)element.Attribute(ns + "PixelSizePerMicro");
            setting.HasWeightmap = (bool?)element.Attribute(ns + "HasWeightmap") ?? false;
            setting.IsExported = (bool?)element.Attribute(ns + "IsExported") ?? false;
            return setting;
        }

        public XElement GetElement()
        {
            var element = new XElement(PFSchemaUtil.NS + Element_Name);
            XNamespace ns = PFSchemaUtil.NS;
            element.SetAttributeValue(ns + "AnalysisFolder", AnalysisFolder);
            // The enum is written by name, which Enum.Parse above reads back. The bools and the
            // double go through XmlConvert, for example "true" and "0.5". A null AnalysisFolder or
            // PixelSizePerMicro writes no attribute, so it reads back as null.
            element.SetAttributeValue(ns + "DeepLearningTrainMode", DeepLearningTrainMode);
            element.SetAttributeValue(ns + "BlockID", BlockID);
            element.SetAttributeValue(ns + "PixelSizePerMicro", PixelSizePerMicro);
            element.SetAttributeValue(ns + "HasWeightmap", HasWeightmap);
            element.SetAttributeValue(ns + "IsExported", IsExported);
            // A null list is left out of the element and GetInstance then fills in an empty one,
            // so a null does not survive a save and load.
            if (TrainLabelList != null)
            {
                element.Add(TrainLabelList.GetElement());
            }
            if (TrainChannelList != null)
            {
                element.Add(TrainChannelList.GetElement());
            }
            if (AnnotationFileList != null)
            {
                element.Add(AnnotationFileList.GetElement());
            }
            if (TrainClipSetting != null)
            {
                element.Add(TrainClipSetting.GetElement());
            }
            return element;
        }

        public object Clone()
        {
            // The lists are copied through their own Clone, so edits to the lists of the copy do
            // not reach this setting. A null list stays null.
            return new TrainSetting
            {
                TrainLabelList = TrainLabelList?.Clone() as TrainLabelList,
                TrainChannelList = TrainChannelList?.Clone() as TrainChannelList,
                AnnotationFileList = AnnotationFileList?.Clone() as AnnotationFileList,
                TrainClipSetting = TrainClipSetting?.Clone() as TrainClipSetting,
                AnalysisFolder = AnalysisFolder,
                DeepLearningTrainMode = DeepLearningTrainMode,
                BlockID = BlockID,
                PixelSizePerMicro = PixelSizePerMicro,
                HasWeightmap = HasWeightmap,
                IsExported = IsExported,
            };
        }

        /// <summary>
        /// The three header blocks of the model file, in the layout DeepParameterBinary reads:
        /// [0] input channel descriptions and [1] output channel descriptions, each a count
        /// followed by length-prefixed UTF-8 strings; [2] this setting as length-prefixed UTF-8
        /// XML. No input channel is known here, so block 0 holds a count of 0; the outputs are
        /// the label captions.
        /// </summary>
        public List<byte[]> GetTrainSettingBinaryForDeepLearning()
        {
            var enc = Encoding.UTF8;
            // A null caption is sent as an empty string of length 0. A null label list gives a
            // count of 0, so block 1 always holds at least its 4-byte count.
            var outputs = TrainLabelList != null ? TrainLabelList.Select(item => item.Caption ?? "").ToList() : new List<string>();
            // For example, labels "A" and "BC" give block 0 as four zero bytes. Block 1 is then 2,
            // 1, "A", 2, "BC", with each number as a 4-byte int, 15 bytes in all.
            return new List<byte[]>
            {
                GetStringListBinary(enc, new List<string>()),
                GetStringListBinary(enc, outputs),
                GetStringBinary(enc, GetElement().ToString(SaveOptions.DisableFormatting)),
            };
        }

        private static byte[] GetStringListBinary(Encoding enc, List<string> list)
        {
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                // Counts and lengths are 4-byte ints. The lengths count UTF-8 bytes, not
                // characters, so a caption of three Japanese characters has length 9.
                bw.Write(list.Count);
                foreach (var item in list)
                {
                    // Encoding.UTF8.GetBytes emits no byte-order mark, so the length covers only
                    // the bytes of the string.
                    var bytes = enc.GetBytes(item);
                    bw.Write(bytes.Length);
                    // Write(byte[]) writes the raw bytes with no prefix of its own, which is why
                    // the length is written before it.
                    bw.Write(bytes);
                }
                bw.Flush();
                return ms.ToArray();
            }
        }

        private static byte[] GetStringBinary(Encoding enc, string str)
        {
            var bytes = enc.GetBytes(str);
            // For example, "ab" gives 6 bytes: a 4-byte length of 2, then 0x61 0x62.
            var result = new byte[bytes.Length + 4];
            BitConverter.GetBytes(bytes.Length).CopyTo(result, 0);
            bytes.CopyTo(result, 4);
            return result;
        }
    }
}
