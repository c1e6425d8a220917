/*
 * Holds a fixed set of device settings, each a numeric item carrying its own value, default,
 * bounds and display attributes, plus two parameter objects. The constructor seeds every item, so
 * a new instance is fully populated before any caller reads it. The properties are plain accessors
 * that let callers replace whole items, including with null.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;


namespace Welbetor.LS.ICM.Model.Models
{
    public class CompatibleCV1000Setting
    {
        /// <summary>
        /// Each backing field is set in the constructor, and the matching property exposes it
        /// without checks, so replacing an item discards its bounds and attributes.
        /// </summary>
        private NumericSettingItemBase<int> softFocusMethod;
        public NumericSettingItemBase<int> SoftFocusMethod
        {
            get { return this.softFocusMethod; }
            set { this.softFocusMethod = value; }
        }

        private NumericSettingItemBase<decimal> lensEscapeWaitingTimeWhenLowTemp_min;
        public NumericSettingItemBase<decimal> LensEscapeWaitingTimeWhenLowTemp_min
        {
            get { return this.lensEscapeWaitingTimeWhenLowTemp_min; }
            set { this.lensEscapeWaitingTimeWhenLowTemp_min = value; }
        }

        private NumericSettingItemBase<decimal> lensEscapePositionWhenLowTemp_mm;
        public NumericSettingItemBase<decimal> LensEscapePositionWhenLowTemp_mm
        {
            get { return this.lensEscapePositionWhenLowTemp_mm; }
            set { this.lensEscapePositionWhenLowTemp_mm = value; }
        }

        private NumericSettingItemBase<int> imageJWorkingFileSavingCount;
        public NumericSettingItemBase<int> ImageJWorkingFileSavingCount
        {
            get { return this.imageJWorkingFileSavingCount; }
            set { this.imageJWorkingFileSavingCount = value; }
        }

        private NumericSettingItemBase<int> splitAviRowMovieFileSize_MB;
        public NumericSettingItemBase<int> SplitAviRowMovieFileSize_MB
        {
            get { return this.splitAviRowMovieFileSize_MB; }
            set { this.splitAviRowMovieFileSize_MB = value; }
        }

        private NumericSettingItemBase<int> splitMP4RowMovieFileSize_MB;
        public NumericSettingItemBase<int> SplitMP4RowMovieFileSize_MB
        {
            get { return this.splitMP4RowMovieFileSize_MB; }
            set { this.splitMP4RowMovieFileSize_MB = value; }
        }

        private SendToParameter sendToParameter;
        public SendToParameter SendToParameter
        {
            get { return this.sendToParameter; }
            set { this.sendToParameter = value; }
        }

        private Co2ConcentrationBoostParameter co2ConcentrationBoostParameter;
        public Co2ConcentrationBoostParameter Co2ConcentrationBoostParameter
        {
            get { return this.co2ConcentrationBoostParameter; }
            set { this.co2ConcentrationBoostParameter = value; }
        }


        public CompatibleCV1000Setting()
        {
            // These are integer bounds for the lens escape position, converted implicitly to
            // decimal when assigned; the seeded 20 mm sits inside 17 to 23.
            int maximum = 23;
            int minimum = 17;
            // Only two methods exist, 1 and 2, and the Name attribute carries their labels rather
            // than an identifier.
            this.softFocusMethod = new NumericSettingItemBase<int>() { Value = 1, Maximum = 2, Minimum = 1, Default = 1, Attribute = new ItemAttr() { Name = "1: Simple , 2: Fitting " } };
            // No Maximum is set here, and the value starts at 0, below its default of 5, which the
            // description treats as disabling the lens escape wait.
            this.lensEscapeWaitingTimeWhenLowTemp_min = new NumericSettingItemBase<decimal>() { Minimum = 0M, Default = 5M, Value = 0M, Attribute = new ItemAttr() { Caption = "Lens Escape Waiting Time When Low Temp Attachment", Description = "Minimum waiting time (minutes) to execute the lens escape process on the time-lapse waiting when using the low temperature attachment. if value=0, do not process.", Unit = "minutes" } };
            this.lensEscapePositionWhenLowTemp_mm = new NumericSettingItemBase<decimal>() { Maximum = maximum, Minimum = minimum, Default = 20M, Value = 20M, Attribute = new ItemAttr() { Caption = "Lens Escape Position [mm] When Low Temp Attachment", Description = "Lens escape position [mm] on the time-lapse waiting when using the low temperature attachment.", Unit = "mm" } };
            // Counts days of retention from 1 to 30, starting at 7, per its caption and
            // description.
            this.imageJWorkingFileSavingCount = new NumericSettingItemBase<int>() { Maximum = 30, Minimum = 1, Default = 7, Value = 7, Attribute = new ItemAttr() { Name = "ImageJWorkFileSavingCount", Caption = "ImageJ working file saving days", Description = "Removes the file when over the specified days." } };
            // AVI splits cap at 2048 MB while MP4 allows 4096; both items share the Name
            // SplitMovieFileSize_MB, so only Caption tells them apart.
            this.splitAviRowMovieFileSize_MB = new NumericSettingItemBase<int>() { Maximum = 2048, Minimum = 10, Default = 2000, Value = 2000, Attribute = new ItemAttr() { Name = "SplitMovieFileSize_MB", Caption = "AVI movie file saving size", Description = "Splits the file when over the specified size." } };
            this.splitMP4RowMovieFileSize_MB = new NumericSettingItemBase<int>() { Maximum = 4096, Minimum = 10, Default = 4000, Value = 4000, Attribute = new ItemAttr() { Name = "SplitMovieFileSize_MB", Caption = "MP4 movie file saving size", Description = "Splits the file when over the specified size." } };
            // The two parameter objects are created with their own parameterless defaults and
            // carry no bounds here.
            this.sendToParameter = new SendToParameter();
            this.co2ConcentrationBoostParameter = new Co2ConcentrationBoostParameter();
        }
    }
}
