/*
 * Holds detection settings for a tip rack and two buffer areas (corner coordinates, cover
 * position, thresholds, row and column spacing) and persists them as one XML file in the folder
 * from FolderUtil.GetSS2000SettingFolder. The loading constructor writes a default file from
 * GenDefaultInstance when none exists, then always takes its values from the file. LoadOrDefault
 * reads an existing file but otherwise returns an unsaved default. SaveParamsToXml and
 * LoadParamsFromXml mirror one layout under ICMSchemaUtil.NS: a FileInformation element, a
 * tip-rack element and a buffer element, whose attribute names differ from some property names.
 * PerspectivePosition and RectPosition are plain coordinate holders used by those elements.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class DetectionParameters
    {
        public const string filename = "DetectionParameters.xml";
        private const string nsBase = "SS2kDetectionParameter";
        private const string nsFileInfo = "FileInformation";
        private const string nsTipRack = "TipRackDetectionParameter";
        private const string nsBuffer = "BufferDetectionParameter";

        public static string FilePath
        {
            get
            {
                // Recomputed on every access from the settings folder and the fixed file name.
                return Path.Combine(FolderUtil.GetSS2000SettingFolder(), filename);
            }
        }

        /// <summary>
        /// With isLoadSetting false, every property keeps its type default, which leaves FileInfo
        /// and the three position objects null. SaveParamsToXml dereferences all of these, so such
        /// an object must be filled first, as GenDefaultInstance and LoadOrDefault do, before it is
        /// saved.
        /// </summary>
        public DetectionParameters(bool isLoadSetting = true)
        {
            if (isLoadSetting == false)
                return;

            if (File.Exists(FilePath) == false)
            {
                // The default is written, stamped with the current time and user, and then read
                // back below, so this instance always gets its values from the file.
                GenDefaultInstance().SaveParamsToXml();
            }

            LoadParamsFromXml();
        }
        /// <summary>
        /// Settable only inside the class: filled by LoadParamsFromXml or by GenDefaultInstance's
        /// initializer.
        /// </summary>
        public FileInformation FileInfo { get; private set; }

        public PerspectivePosition TipRackPosition { get; set; }
        public int TipRackCoverX { get; set; }
        public int TipRackCoverY { get; set; }
        public int ThresholdTRCover { get; set; }
        public int ThresholdTR { get; set; }
        public int RowOffset { get; set; }
        public int RowStep { get; set; }
        public int ColumnOffset { get; set; }
        public int ColumnStep { get; set; }

        public RectPosition BufferAPosition { get; set; }
        public RectPosition BufferBPosition { get; set; }
        public int ThresholdBuffer { get; set; }
        public double ThresholdBufferCover { get; set; }

        public void SaveParamsToXml()
        {
            XNamespace xns = ICMSchemaUtil.NS;
            XElement root = new XElement(xns + nsBase);
            // The stamp changes FileInfo in memory before the write, so it stays changed even if
            // ICMSchemaUtil.Save throws.
            FileInfo.LastUpdateTime = DateTimeOffset.Now;
            FileInfo.LastUpdateUser = Environment.UserName;
            root.Add(FileInfo.GetElement(nsFileInfo));
            XElement tipRackElement = new XElement(xns + nsTipRack);

            tipRackElement.SetAttributeValue(xns + "TopLeftX", TipRackPosition.TopLeftX);
            tipRackElement.SetAttributeValue(xns + "TopLeftY", TipRackPosition.TopLeftY);
            tipRackElement.SetAttributeValue(xns + "BottomLeftX", TipRackPosition.BottomLeftX);
            tipRackElement.SetAttributeValue(xns + "BottomLeftY", TipRackPosition.BottomLeftY);
            tipRackElement.SetAttributeValue(xns + "BottomRightX", TipRackPosition.BottomRightX);
            tipRackElement.SetAttributeValue(xns + "BottomRightY", TipRackPosition.BottomRightY);
            tipRackElement.SetAttributeValue(xns + "TopRightX", TipRackPosition.TopRightX);
            tipRackElement.SetAttributeValue(xns + "TopRightY", TipRackPosition.TopRightY);

            tipRackElement.SetAttributeValue(xns + "CoverX", this.TipRackCoverX);
            tipRackElement.SetAttributeValue(xns + "CoverY", this.TipRackCoverY);
            // ThresholdTRCover and ThresholdTR are stored under the attribute names ThresholdCover
            // and Threshold, and LoadParamsFromXml must use the same names.
            tipRackElement.SetAttributeValue(xns + "ThresholdCover", this.ThresholdTRCover);
            tipRackElement.SetAttributeValue(xns + "Threshold", this.ThresholdTR);
            tipRackElement.SetAttributeValue(xns + "RowOffset", this.RowOffset);
            tipRackElement.SetAttributeValue(xns + "RowStep", this.RowStep);
            tipRackElement.SetAttributeValue(xns + "ColumnOffset", this.ColumnOffset);
            tipRackElement.SetAttributeValue(xns + "ColumnStep", this.ColumnStep);
            root.Add(tipRackElement);

            XElement bufferElement = new XElement(xns + nsBuffer);
            // Only X, Y, Width and Height are stored, as LeftA, TopA, WidthA and HeightA; Right
            // and Bottom are derived again after loading.
            bufferElement.SetAttributeValue(xns + "LeftA", this.BufferAPosition.X);
            bufferElement.SetAttributeValue(xns + "TopA", this.BufferAPosition.Y);
            bufferElement.SetAttributeValue(xns + "WidthA", this.BufferAPosition.Width);
            bufferElement.SetAttributeValue(xns + "HeightA", this.BufferAPosition.Height);
            bufferElement.SetAttributeValue(xns + "LeftB", this.BufferBPosition.X);
            bufferElement.SetAttributeValue(xns + "TopB", this.BufferBPosition.Y);
            bufferElement.SetAttributeValue(xns + "WidthB", this.BufferBPosition.Width);
            bufferElement.SetAttributeValue(xns + "HeightB", this.BufferBPosition.Height);
            bufferElement.SetAttributeValue(xns + "Threshold", this.ThresholdBuffer);
            // The double is written in invariant XML number form, for example 0.7, so the file
            // does not depend on the machine's culture.
            bufferElement.SetAttributeValue(xns + "ThresholdCover", this.ThresholdBufferCover);
            root.Add(bufferElement);
            ICMSchemaUtil.Save(FilePath, root);
        }

        /// <summary>
        /// Every attribute is required: an explicit int or double conversion throws when its
        /// attribute is missing or not a number, and a missing element makes the Attribute call on
        /// it throw.
        /// </summary>
        private void LoadParamsFromXml()
        {
            XNamespace xns = ICMSchemaUtil.NS;
            XElement root = ICMSchemaUtil.Load(FilePath);
            this.FileInfo = FileInformation.GetInstance(root.Element(xns + nsFileInfo));
            XElement tipRackElement = root.Element(xns + nsTipRack);
            this.TipRackPosition = new PerspectivePosition()
            {
                TopLeftX = (int)tipRackElement.Attribute(xns + "TopLeftX"),
                TopLeftY = (int)tipRackElement.Attribute(xns + "TopLeftY"),
                BottomLeftX = (int)tipRackElement.Attribute(xns + "BottomLeftX"),
                BottomLeftY = (int)tipRackElement.Attribute(xns + "BottomLeftY"),
                BottomRightX = (int)tipRackElement.Attribute(xns + "BottomRightX"),
                BottomRightY = (int)tipRackElement.Attribute(xns + "BottomRightY"),
                TopRightX = (int)tipRackElement.Attribute(xns + "TopRightX"),
                TopRightY = (int)tipRackElement.Attribute(xns + "TopRightY"),
            };

            this.TipRackCoverX = (int)tipRackElement.Attribute(xns + "CoverX");
            this.TipRackCoverY = (int)tipRackElement.Attribute(xns + "CoverY");
            this.ThresholdTRCover = (int)tipRackElement.Attribute(xns + "ThresholdCover");
            this.ThresholdTR = (int)tipRackElement.Attribute(xns + "Threshold");
            this.RowOffset = (int)tipRackElement.Attribute(xns + "RowOffset");
            this.RowStep = (int)tipRackElement.Attribute(xns + "RowStep");
            this.ColumnOffset = (int)tipRackElement.Attribute(xns + "ColumnOffset");
            this.ColumnStep = (int)tipRackElement.Attribute(xns + "ColumnStep");

            XElement bufferElement = root.Element(xns + nsBuffer);
            this.BufferAPosition = new RectPosition()
            {
                X = (int)bufferElement.Attribute(xns + "LeftA"),
                Y = (int)bufferElement.Attribute(xns + "TopA"),
                Width = (int)bufferElement.Attribute(xns + "WidthA"),
                Height = (int)bufferElement.Attribute(xns + "HeightA"),
            };
            this.BufferBPosition = new RectPosition()
            {
                X = (int)bufferElement.Attribute(xns + "LeftB"),
                Y = (int)bufferElement.Attribute(xns + "TopB"),
                Width = (int)bufferElement.Attribute(xns + "WidthB"),
                Height = (int)bufferElement.Attribute(xns + "HeightB"),
            };

            this.ThresholdBuffer = (int)bufferElement.Attribute(xns + "Threshold");
            // ThresholdBufferCover is the only fractional value and is read as double; every other
            // value in this file is an integer.
            this.ThresholdBufferCover = (double)bufferElement.Attribute(xns + "ThresholdCover");

        }

        /// <summary>
        /// Unlike the loading constructor, this never writes a file: when the file is missing, it
        /// returns the default from GenDefaultInstance, held only in memory.
        /// </summary>
        public static DetectionParameters LoadOrDefault()
        {
            DetectionParameters param;
            if (File.Exists(FilePath))
            {
                // Passing false skips the constructor's own create-and-load path, so the file is
                // read only once, here.
                param = new DetectionParameters(false);
                param.LoadParamsFromXml();
            }
            else
            {
                param = GenDefaultInstance();
            }
            return param;
        }
        /// <summary>
        /// Used both to seed a missing file from the constructor and as LoadOrDefault's fallback.
        /// Its FileInformation carries only creation data until a save stamps the last-update
        /// fields. The coordinates and thresholds are fixed starting values.
        /// </summary>
        private static DetectionParameters GenDefaultInstance()
        {
            return new DetectionParameters(false)
            {
                FileInfo = new FileInformation()
                {
                    Name = nsBase,
                    Version = "1.0",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                TipRackPosition = new PerspectivePosition()
                {
                    TopLeftX = 125,
                    TopLeftY = 60,
                    BottomLeftX = 10,
                    BottomLeftY = 755,
                    BottomRightX = 1270,
                    BottomRightY = 755,
                    TopRightX = 1170,
                    TopRightY = 60
                },
                TipRackCoverX = 640,
                TipRackCoverY = 860,
                ThresholdTRCover = 65,
                ThresholdTR = 60,
                RowOffset = 50,
                RowStep = 110,
                ColumnOffset = 60,
                ColumnStep = 105,
                BufferAPosition = new RectPosition()
                {
                    X = 540,
                    Y = 540,
                    Width = 200,
                    Height = 300
                },
                BufferBPosition = new RectPosition()
                {
                    X = 540,
                    Y = 150,
                    Width = 200,
                    Height = 300
                },
                ThresholdBuffer = 40,
                ThresholdBufferCover = 0.7,
            };
        }
    }
    /// <summary>
    /// Four corner points kept as separate X and Y values. The XML code writes and reads them in
    /// the order top-left, bottom-left, bottom-right, top-right, and nothing here requires them to
    /// form a rectangle.
    /// </summary>
    [Serializable]
    public class PerspectivePosition
    {
        public int TopLeftX { get; set; }
        public int TopLeftY { get; set; }
        public int BottomLeftX { get; set; }
        public int BottomLeftY { get; set; }
        public int BottomRightX { get; set; }
        public int BottomRightY { get; set; }
        public int TopRightX { get; set; }
        public int TopRightY { get; set; }
    }
    [Serializable]
    public class RectPosition
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get { return this.X; } }
        /// <summary>
        /// Right and Bottom are derived, not stored: for X 540 and Width 200, Right is 740; for Y
        /// 150 and Height 300, Bottom is 450.
        /// </summary>
        public int Right { get { return this.X + this.Width; } }
        public int Top { get { return this.Y; } }
        public int Bottom { get { return this.Y + this.Height; } }
    }
}
