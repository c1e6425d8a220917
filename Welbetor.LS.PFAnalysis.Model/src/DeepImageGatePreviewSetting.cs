/*
 * Stores one gate-preview position (column, row, field, time point and optional Z) with the gate
 * parents, link trees, per-key YRegions and a DeepImageParameter. The three region objects are
 * kept twice: as objects and as Base64 strings of a small binary format, and each object setter
 * re-encodes its string at once. GetElement writes only the strings as child elements, and
 * SetValuesFromXElement decodes them back through the same setters, so the strings are what XML
 * output and Clone rely on. The private static helpers write and read the binary format, and
 * CheckLength rejects lengths that exceed the remaining bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;
using System.IO;

namespace Welbetor.LS.PFAnalysis.Model
{
    #region DeepImageGatePreviewSetting
    /// <summary>
    /// ゲートプレビュー情報
    /// </summary>
    [Serializable]
    public  class DeepImageGatePreviewSetting : ICloneable
    {
        //要素名
        public const string Element_Name = "DeepImageGatePreviewSetting";

        // プロパティ変数
        private int column;
        private int row;
        private int @field;
        private int timePoint;
        private int? analysisZ;
        /// <summary>
        /// These strings are refreshed only when the matching object property is assigned. Changing
        /// a LinkTrees or dictionary in place leaves the string, and therefore GetElement and
        /// Clone, at the old content.
        /// </summary>
        private string parentIDsBinaryString;
        private string linkTreesBinaryString;
        private string yRegionsDictionaryBinaryString;
        private DeepImageParameter deepImageParameter;
        long[] parentIDs;
        Welbetor.LS.PFAnalysis.Region.LinkTrees linkTrees;
        Dictionary<string, Welbetor.LS.PFAnalysis.Region.YRegions> yRegionsDictionary;

        /// <summary>列</summary> 
        public int Column
        {
            get { return column; }
            set { column = value; }
        }

        /// <summary>行</summary> 
        public int Row
        {
            get { return row; }
            set { row = value; }
        }

        /// <summary>フィールド</summary> 
        public int Field
        {
            get { return @field; }
            set { @field = value; }
        }

        /// <summary>時系列</summary> 
        public int TimePoint
        {
            get { return timePoint; }
            set { timePoint = value; }
        }

        public int? AnalysisZ
        {
            get { return analysisZ; }
            set { analysisZ = value; }
        }

        public string ParentIDsBinaryString
        {
            get { return parentIDsBinaryString; }
            set { parentIDsBinaryString = value; }
        }

        public string LinkTreesBinaryString
        {
            get { return linkTreesBinaryString; }
            set { linkTreesBinaryString = value; }
        }

        public string YRegionsDictionaryBinaryString
        {
            get { return yRegionsDictionaryBinaryString; }
            set { yRegionsDictionaryBinaryString = value; }
        }

        /// <summary>DeepImageParameter</summary> 
        public DeepImageParameter DeepImageParameter
        {
            get { return deepImageParameter; }
            set { deepImageParameter = value; }
        }

        /// <summary>ゲート重複情報</summary>
        public long[] ParentIDs
        {
            get { return parentIDs; }
            set
            {
                parentIDs = value;
                // Example: {5, 7} becomes 28 bytes before Base64 (a 4-byte flag of 1, an 8-byte
                // count of 2 and two 8-byte ids). Null becomes just the 4-byte flag of 0.
                this.ParentIDsBinaryString = Convert.ToBase64String(IDsToBinary(parentIDs));
            }
        }

        /// <summary>接続情報</summary>
        public Welbetor.LS.PFAnalysis.Region.LinkTrees LinkTrees
        {
            get { return linkTrees; }
            set 
            {
                linkTrees = value;
                // The assigned value must not be null, since ToBinary is called on it to refresh
                // the string.
                this.LinkTreesBinaryString = Convert.ToBase64String(linkTrees.ToBinary());
            }
        }

        /// <summary>ゲート内のゲート情報</summary>
        public Dictionary<string, Welbetor.LS.PFAnalysis.Region.YRegions> YRegionsDictionary
        {
            get { return yRegionsDictionary; }
            set 
            {
                yRegionsDictionary = value;
                // Null is allowed here: the encoder writes a zero flag, and decoding gives null
                // back.
                this.YRegionsDictionaryBinaryString = Convert.ToBase64String(YRegionsDictinaryToBinary(yRegionsDictionary));
            }
        }

        /// <summary>
        /// IDs → Binary
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        static byte[] IDsToBinary(long[] ids)
        {
            MemoryStream stream = new MemoryStream();
            // leaveOpen is true, so closing the writer flushes it without closing the stream,
            // which ToArray reads afterwards.
            BinaryWriter writer = new BinaryWriter(stream, encoding, true);
            ConvertIDsToBinaryBase(ids, writer);
            writer.Close();
            writer.Dispose();
            stream.Position = 0;

            byte[] buff = stream.ToArray();
            stream.Close();
            stream.Dispose();

            return buff;
        }

        static void ConvertIDsToBinaryBase(long[] ids, BinaryWriter writer)
        {
            // isNotNull is an int, so the flag takes four bytes and matches the ReadInt32 in
            // IDsFromBinary.
            var isNotNull = (ids == null) ? 0 : 1;

            writer.Write(isNotNull);

            if (ids == null)
                return;

            // The count is written as eight raw bytes from BitConverter and read back with
            // ReadInt64.
            writer.Write(BitConverter.GetBytes((Int64)ids.Length));
            foreach(long id in ids)
            {
                writer.Write(id);
            }
        }

        /// <summary>
        /// Binary → IDs
        /// </summary>
        /// <param name="binary"></param>
        /// <returns></returns>
        static long[] IDsFromBinary(byte[] binary)
        {
            MemoryStream stream = new MemoryStream(binary);
            BinaryReader reader = new BinaryReader(stream, encoding, true);

            // A zero flag means the array was null when written, so null is returned without
            // reading further.
            if (reader.ReadInt32() == 0)
                return null;

            long count = reader.ReadInt64();
            // Rejects a negative count, or one needing more than the remaining bytes, before the
            // array is allocated. For example, a count of 3 with 16 bytes left throws
            // InvalidDataException.
            CheckLength(count, stream, sizeof(long));

            long[] ids = new long[count];

            for (long i = 0; i < count; i++)
            {
                var id = reader.ReadInt64();
                ids[i] = id;
            }

            reader.Close();
            reader.Dispose();
            stream.Close();
            stream.Dispose();

            return ids;
        }

        /// <summary>
        /// YRegionsDictinary → Binary
        /// </summary>
        /// <param name="yRegionsDic"></param>
        /// <returns></returns>
        static byte[] YRegionsDictinaryToBinary(Dictionary<string, Welbetor.LS.PFAnalysis.Region.YRegions> yRegionsDic)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, encoding, true);
            ConvertYRegionsDictinaryToBinaryBase(yRegionsDic, writer);
            writer.Close();
            writer.Dispose();
            stream.Position = 0;

            byte[] buff = stream.ToArray();
            stream.Close();
            stream.Dispose();

            return buff;
        }

        static void ConvertYRegionsDictinaryToBinaryBase(Dictionary<string, Welbetor.LS.PFAnalysis.Region.YRegions> yRegionsDic, BinaryWriter writer)
        {
            var isNotNull = (yRegionsDic == null) ? 0 : 1;
            writer.Write(isNotNull);

            if (yRegionsDic == null)
                return;

            // Unlike the id list, the entry count here is a four-byte int, matching the ReadInt32
            // in YRegionsDictinaryFromBinary.
            writer.Write(BitConverter.GetBytes(yRegionsDic.Keys.Count));

            foreach(KeyValuePair<string, Welbetor.LS.PFAnalysis.Region.YRegions> pair in yRegionsDic)
            {
                // Each entry is written as key length, UTF-8 key bytes, value length and YRegions
                // bytes, so the reader can slice the stream without delimiters. For example, key
                // "A" takes 4 + 1 bytes before the value's length.
                var keyBytes = System.Text.Encoding.UTF8.GetBytes(pair.Key);
                var valueBytes = pair.Value.ToBinary();

                writer.Write(BitConverter.GetBytes(keyBytes.Length));
                writer.Write(keyBytes);

                writer.Write(BitConverter.GetBytes(valueBytes.Length));
                writer.Write(valueBytes);
            }
        }

        /// <summary>
        /// Binary → YRegionsDictinary
        /// </summary>
        /// <param name="binary"></param>
        /// <returns></returns>
        static Dictionary<string, Welbetor.LS.PFAnalysis.Region.YRegions> YRegionsDictinaryFromBinary(byte[] binary)
        {
            MemoryStream stream = new MemoryStream(binary);
            BinaryReader reader = new BinaryReader(stream, encoding, true);

            if (reader.ReadInt32() == 0)
                return null;

            // Each loop pass checks its own key and value lengths against the bytes left, so
            // truncated data throws InvalidDataException inside the loop.
            int count = reader.ReadInt32();

            var yRegionsDictionary = new Dictionary<string, Welbetor.LS.PFAnalysis.Region.YRegions>();

            for (int i = 0; i < count; i++)
            {
                var keyLength = reader.ReadInt32();
                // An element size of 1 makes the check compare the length directly with the bytes
                // remaining.
                CheckLength(keyLength, stream, 1);
                var keyBytes = reader.ReadBytes(keyLength);
                var key = System.Text.Encoding.UTF8.GetString(keyBytes);

                var valueLength = reader.ReadInt32();
                CheckLength(valueLength, stream, 1);
                var value = Welbetor.LS.PFAnalysis.Region.YRegions.FromBinary(reader.ReadBytes(valueLength));

                // Add throws if the data repeats a key; data written from a Dictionary has unique
                // keys.
                yRegionsDictionary.Add(key, value);
            }

            reader.Close();
            reader.Dispose();
            stream.Close();
            stream.Dispose();

            return yRegionsDictionary;
        }

        /// <summary>
        /// XMLからインスタンスを作る
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static DeepImageGatePreviewSetting GetInstance(XElement element, bool lightDataMode = false)
        {
            DeepImageGatePreviewSetting instance = new DeepImageGatePreviewSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);

            return instance;
        }

        /// <summary>
        /// 関数 : XML要素を返す
        /// </summary>
        /// <returns>XML要素</returns>
        public XElement GetElement(bool lightDataMode = false)
        {
            //名前空間
            XNamespace ns = PFSchemaUtil.NS;

            //要素
            XElement element = new XElement(ns + Element_Name);

            // Int attributes are written in XmlConvert form, which the int casts in
            // SetValuesFromXElement read back. A missing Column, Row, TimePoint or Field makes
            // those casts throw.
            element.SetAttributeValue(ns + "Column", this.Column);
            element.SetAttributeValue(ns + "Row", this.Row);
            element.SetAttributeValue(ns + "TimePoint", this.TimePoint);
            element.SetAttributeValue(ns + "Field", this.Field);
            // AnalysisZ is optional: it is written only when it has a value and read only when the
            // attribute exists, so null round-trips as an absent attribute.
            if (AnalysisZ != null)
                element.SetAttributeValue(ns + "AnalysisZ", this.AnalysisZ);

            // The stored strings are written as they are, without re-encoding. Setting
            // XElement.Value to null throws, so all three strings and DeepImageParameter must be
            // set before calling this.
            XElement parentIDsElement = new XElement(PFSchemaUtil.NS + "ParentIDsBinaryString");
            parentIDsElement.Value = this.ParentIDsBinaryString;
            element.Add(parentIDsElement);
            
            XElement linkTreesElement = new XElement(PFSchemaUtil.NS + "LinkTreesBinaryString");
            linkTreesElement.Value = this.LinkTreesBinaryString;
            element.Add(linkTreesElement);

            XElement yRegionsDictionaryElement = new XElement(PFSchemaUtil.NS + "YRegionsDictionaryBinaryString");
            yRegionsDictionaryElement.Value = this.YRegionsDictionaryBinaryString;
            element.Add(yRegionsDictionaryElement);

            // lightDataMode only reaches DeepImageParameter.GetElement; the values above are
            // written the same way either way.
            element.Add(DeepImageParameter.GetElement(lightDataMode));
           
            return element;
        }

        /// <summary>
        /// XML要素から手にインスタンスを返す
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            //XML要素から属性値を返す
            Column = (int)element.Attribute(ns + "Column");
            Row = (int)element.Attribute(ns + "Row");
            TimePoint = (int)element.Attribute(ns + "TimePoint");
            Field = (int)element.Attribute(ns + "Field");
            var analysisZ = element.Attribute(ns + "AnalysisZ");
            if(analysisZ != null)
                AnalysisZ = (int)analysisZ;

            ParentIDsBinaryString = element.Element(ns + "ParentIDsBinaryString").Value;
            // The string is read first and then passed through the setter, which re-encodes the
            // decoded ids and overwrites the string with that result.
            ParentIDs = IDsFromBinary(Convert.FromBase64String(ParentIDsBinaryString));

            LinkTreesBinaryString = element.Element(ns + "LinkTreesBinaryString").Value;
            // Convert.FromBase64String throws FormatException on text that is not valid Base64.
            LinkTrees = Welbetor.LS.PFAnalysis.Region.LinkTrees.FromBinary(Convert.FromBase64String(LinkTreesBinaryString));

            YRegionsDictionaryBinaryString = element.Element(ns + "YRegionsDictionaryBinaryString").Value;
            YRegionsDictionary = YRegionsDictinaryFromBinary(Convert.FromBase64String(YRegionsDictionaryBinaryString));

            // DeepImageParameter.GetInstance binds to the type's static method. The child element
            // is used without a null check, so it must be present.
            this.DeepImageParameter = DeepImageParameter.GetInstance(element.Element(ns + "DeepImageParameter"));
        }

        /// <summary>
        /// 自分のディープコピー
        /// </summary>
        /// <returns>コピー後のインスタンス</returns>
        public object Clone()
        {
            // The memberwise copy shares every reference with the original. The lines below give
            // the copy its own LinkTrees, dictionary and DeepImageParameter, and decoding the
            // stored strings builds new objects rather than copying the current ones.
            DeepImageGatePreviewSetting newInstance = MemberwiseClone() as DeepImageGatePreviewSetting;
            newInstance.LinkTrees = Welbetor.LS.PFAnalysis.Region.LinkTrees.FromBinary(Convert.FromBase64String(LinkTreesBinaryString));
            newInstance.YRegionsDictionary = YRegionsDictinaryFromBinary(Convert.FromBase64String(YRegionsDictionaryBinaryString));
            newInstance.DeepImageParameter = this.DeepImageParameter.Clone() as DeepImageParameter;
            return newInstance;
        }

        /// <summary>
        /// 読み込む要素数がストリームの残りに収まるか確認する
        /// </summary>
        private static void CheckLength(long length, MemoryStream stream, int elementSize)
        {
            // Integer division keeps the comparison in element counts: with 15 bytes left and a
            // size of 8 the limit is 1, so a count of 2 throws.
            if (length < 0 || length > (stream.Length - stream.Position) / elementSize)
                throw new InvalidDataException();
        }

        /// <summary>
        /// Static field initializers run before any static member of the class is used, so this is
        /// set before the helpers above pass it to BinaryWriter and BinaryReader.
        /// </summary>
        static System.Text.Encoding encoding = System.Text.Encoding.UTF8;
    }
    #endregion DeepImageGatePreviewSetting
}
