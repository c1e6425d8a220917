/*
 * Reads the metadata files of one measurement folder and keeps the parsed results as properties of
 * a single holder object. Open reads the measurement detail file first, because it names the
 * setting file and the sample plate's product and plate files; it then reads each secondary
 * plate's pair and an optional dispense file. Missing detail, data, setting and product files
 * raise FileNotFoundException, while missing plate and dispense files yield null. ExistsAllFile
 * afterwards confirms that the four required parts are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.BTS.Measurement.Data;
using System.IO;
using System.Xml.Serialization;
using Ls = Welbetor.LS.Data;
using Welbetor.LS.StageMap;
using Welbetor.LS.BTS.Measurement.Data.Xml;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
    class CV7_8kDataFiles
    {
        private string folder;

        public string Folder
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
            }
        }
        private MeasurementDetail measurementDetail;

        public MeasurementDetail MeasurementDetail
        {
            get
            {
                return measurementDetail;
            }
            set
            {
                measurementDetail = value;
            }
        }
        private MeasurementData measurementData;

        public MeasurementData MeasurementData
        {
            get
            {
                return measurementData;
            }
            set
            {
                measurementData = value;
            }
        }
        private MeasurementSetting measurementSetting;

        public MeasurementSetting MeasurementSetting
        {
            get
            {
                return measurementSetting;
            }
            set
            {
                measurementSetting = value;
            }
        }
        private WellPlateProduct wellPlateProduct;

        public WellPlateProduct WellPlateProduct
        {
            get
            {
                return wellPlateProduct;
            }
            set
            {
                wellPlateProduct = value;
            }
        }
        private WellPlate wellPlate;

        public WellPlate WellPlate
        {
            get
            {
                return wellPlate;
            }
            set
            {
                wellPlate = value;
            }
        }
        /// <summary>
        /// Keyed by each secondary plate entry from the measurement detail, with its product and
        /// plate files paired as the value; Open adds an entry only when both loaded.
        /// </summary>
        private Dictionary<MeasurementSecondPlate, Tuple<WellPlateProduct, WellPlate>> sourceWellPlateDic = new Dictionary<MeasurementSecondPlate, Tuple<WellPlateProduct, WellPlate>>();

        public Dictionary<MeasurementSecondPlate, Tuple<WellPlateProduct, WellPlate>> SourceWellPlateDic
        {
            get { return sourceWellPlateDic; }
            set { sourceWellPlateDic = value; }
        }
        private DispenseData dispenseData;

        public DispenseData DispenseData
        {
            get
            {
                return dispenseData;
            }
            set
            {
                dispenseData = value;
            }
        }

        /// <summary>
        /// Checks only the four required parts; WellPlate, the secondary plates and DispenseData
        /// are optional and may stay null without making this false.
        /// </summary>
        public bool ExistsAllFile()
        {
            return this.MeasurementDetail != null
                && this.MeasurementData != null
                && this.MeasurementSetting != null
                && this.WellPlateProduct != null;
        }

        /// <summary>
        /// The order of reads matters: the setting, product and plate file names all come from the
        /// loaded detail, so the detail must be read before them.
        /// </summary>
        public void Open(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("Convert  directory isn't found:" + path);
            }

            this.Folder = path;

            this.MeasurementDetail = ReadMeasurementDetail(path);

            this.MeasurementData = ReadMeasurementData(path);

            // Uses the setting file name stored in the detail rather than a fixed name.
            this.MeasurementSetting = ReadMeasurementSetting(path, MeasurementDetail.MeasurementSettingFileName);

            // Only the first sample plate is used; any further entries are ignored.
            var samplePlate = this.MeasurementDetail.MeasurementSamplePlate.FirstOrDefault();

            if (samplePlate == null)
            {
                // An empty sample plate list is reported as a missing directory, even though the
                // folder exists.
                throw new DirectoryNotFoundException("Measurement sample plate isn't found.");
            }

            //Product file
            this.WellPlateProduct = ReadWellPlateProduct(path, samplePlate.WellPlateProductFileName);

            // When the plate file name is null, WellPlate is not assigned and keeps whatever value
            // it already had.
            if (samplePlate.WellPlateFileName != null) 
            {
                //Plate file
                this.WellPlate = ReadWellPlate(path, samplePlate.WellPlateFileName);
            }

            if (this.MeasurementDetail.MeasurementSecondPlate != null)
            {
                // A missing product file throws from ReadWellPlateProduct and stops Open, but a
                // missing plate file returns null and only skips that plate.
                foreach (var plate in this.MeasurementDetail.MeasurementSecondPlate)
                {
                    var wellProduct = ReadWellPlateProduct(path, plate.WellPlateProductFileName);
                    var plateFile = ReadWellPlate(path, plate.WellPlateFileName);
                    
                    if (wellProduct != null && plateFile != null)
                    {
                        // Dictionary.Add throws ArgumentException if the same plate key is already
                        // present.
                        SourceWellPlateDic.Add(plate, new Tuple<WellPlateProduct, WellPlate>(wellProduct, plateFile));
                    }
                }
            }
            //Dispense file
            this.DispenseData = ReadDispenseData(path);
        }

        /// <summary>
        /// The detail has a fixed file name; a null result from MetaDataManager.GetFile means no
        /// match, which is turned into an exception.
        /// </summary>
        public MeasurementDetail ReadMeasurementDetail(string path)
        {
            var fi = MetaDataManager.GetFile(path, "MeasurementDetail.mrf");
            if (fi == null)
            {
                throw new FileNotFoundException("Measurement detail isn't found");
            }
            return MeasurementDetail.LoadFile(fi.FullName, false); 
        }

        public MeasurementData ReadMeasurementData(string path)
        {
            var fi =  MetaDataManager.GetFile(path, "MeasurementData.mlf");
            if (fi == null)
            {
                throw new FileNotFoundException("Measurement data  isn't found");
            }
            return MeasurementData.LoadFile(fi.FullName, false);
        }

        /// <summary>
        /// The setting file name is passed in by the caller because it is not fixed; Open takes it
        /// from the detail.
        /// </summary>
        public MeasurementSetting ReadMeasurementSetting(string path, string fileName)
        {
            var fi = MetaDataManager.GetFile(path, fileName);
            if (fi == null)
            {
                throw new FileNotFoundException("Measurement setting  isn't found");
            }
            return MeasurementSetting.LoadFile(fi.FullName, false); 
        }

        public WellPlateProduct ReadWellPlateProduct(string path, string fileName)
        {
            var fi =  MetaDataManager.GetFile(path, fileName);
            if (fi == null)
            {
                throw new FileNotFoundException("WellPlate product  isn't found");
            }
            return WellPlateProduct.LoadFile(fi.FullName, false);
        }

        /// <summary>
        /// Returns null instead of throwing, so callers treat plate files as optional.
        /// </summary>
        public WellPlate ReadWellPlate(string path, string fileName)
        {
            var fi = MetaDataManager.GetFile(path, fileName);
            if (fi == null)
            {
                return null;
            }
            return WellPlate.LoadFile(fi.FullName, false);
        }

        /// <summary>
        /// The dispense file is optional as well: null means it was not found in the folder.
        /// </summary>
        public DispenseData ReadDispenseData(string path)
        {
            var fi = MetaDataManager.GetFile(path, "DispenseData.dlf");
            if (fi == null)
            {
                return null;
            }

            return DispenseData.LoadFile(fi.FullName, false);
        }

        /// <summary>
        /// Holds a fixed file name followed by a wildcard pattern that matches any .icr file; this
        /// class itself does not read it.
        /// </summary>
        public static List<string> Image_Correction_Log_Names = new List<string> {"ImageCorrectionResult.icr" , "*.icr" };
    }
}
