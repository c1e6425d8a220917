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

        public static TrainLabel GetInstance(XElement element)
        {
            return new TrainLabel { Caption = (string)element.Attribute(PFSchemaUtil.NS + "Caption") };
        }

        public XElement GetElement()
        {
            return new XElement(PFSchemaUtil.NS + Element_Name, new XAttribute(PFSchemaUtil.NS + "Caption", Caption ?? ""));
        }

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

        public static TrainSetting GetInstance(XElement element)
        {
            var setting = new TrainSetting();
            var labels = element.Element(PFSchemaUtil.NS + TrainLabelList.Element_Name);
            if (labels != null)
            {
                setting.TrainLabelList = TrainLabelList.GetInstance(labels);
            }
            return setting;
        }

        public XElement GetElement()
        {
            var element = new XElement(PFSchemaUtil.NS + Element_Name);
            if (TrainLabelList != null)
            {
                element.Add(TrainLabelList.GetElement());
            }
            return element;
        }

        public object Clone()
        {
            return new TrainSetting { TrainLabelList = TrainLabelList?.Clone() as TrainLabelList };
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
            var outputs = TrainLabelList != null ? TrainLabelList.Select(item => item.Caption ?? "").ToList() : new List<string>();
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
                bw.Write(list.Count);
                foreach (var item in list)
                {
                    var bytes = enc.GetBytes(item);
                    bw.Write(bytes.Length);
                    bw.Write(bytes);
                }
                bw.Flush();
                return ms.ToArray();
            }
        }

        private static byte[] GetStringBinary(Encoding enc, string str)
        {
            var bytes = enc.GetBytes(str);
            var result = new byte[bytes.Length + 4];
            BitConverter.GetBytes(bytes.Length).CopyTo(result, 0);
            bytes.CopyTo(result, 4);
            return result;
        }
    }
}
