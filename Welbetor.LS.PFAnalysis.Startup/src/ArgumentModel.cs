/*
 * Holds the options parsed from the command line, together with the errors found while parsing
 * them. Each option has a Specify flag that records whether it was given. For options that carry a
 * text value, assigning the value also sets or clears that flag, so a parser can test the flag to
 * detect a repeated option. Errors are collected as exceptions instead of being thrown, and
 * GetErrorMessage joins their messages for display.
 */
using System.Text;
using System.Collections.Generic;
using System;

namespace Welbetor.LS.PFAnalysis.Startup
{
    public class ArgumentModel
    {
        public enum AlgorithmModeEnum
        {
            Affine = 0,
            AffineV2 = 1
        }

        /// <summary>
        /// Starts as an empty list, so errors can be added without a null check. The public setter
        /// may replace it, even with null, and GetErrorMessage tolerates that.
        /// </summary>
        private List<Exception> exceptionList = new List<Exception>();
        public List<Exception> ExceptionList
        {
            get
            {
                return this.exceptionList;
            }
            set
            {
                this.exceptionList = value;
            }
        }

        /// <summary>
        /// Joins the message of each collected exception one per line, each followed by a line
        /// break, so two exceptions give two lines. An empty or null list gives an empty string.
        /// </summary>
        public string GetErrorMessage()
        {
            if (this.exceptionList == null)
            {
                return "";
            }
            var sb = new StringBuilder();

            foreach (var exception in this.exceptionList)
            {
                sb.AppendLine(exception.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Plain flag with no companion value; the parser sets it to true when the console option
        /// is given.
        /// </summary>
        private bool specifyConsole = false;
        public bool SpecifyConsole
        {
            get
            {
                return this.specifyConsole;
            }
            set
            {
                this.specifyConsole = value;
            }
        }

        /// <summary>
        /// This flag can also be written directly, apart from Measurement, so the flag and the
        /// value can disagree if they are set separately.
        /// </summary>
        private bool specifyMeasurement = false;
        public bool SpecifyMeasurement
        {
            get
            {
                return this.specifyMeasurement;
            }
            set
            {
                this.specifyMeasurement = value;
            }

        }
        /// <summary>
        /// The setter keeps SpecifyMeasurement in step: any non-null value marks the option as
        /// given, and null clears the mark. Train, Protocol and Keyword below follow the same rule.
        /// </summary>
        private string measurement;
        public string Measurement
        {
            get
            {
                return this.measurement;
            }
            set
            {
                this.measurement = value;
                this.SpecifyMeasurement = (this.measurement == null) ? false : true;
            }
        }


        private bool specifyTrain = false;
        public bool SpecifyTrain
        {
            get
            {
                return this.specifyTrain;
            }
            set
            {
                this.specifyTrain = value;
            }

        }
        private string train;
        public string Train
        {
            get
            {
                return this.train;
            }
            set
            {
                this.train = value;
                this.SpecifyTrain = (this.train == null) ? false : true;
            }
        }

        private bool specifyProtocol = false;
        public bool SpecifyProtocol
        {
            get
            {
                return this.specifyProtocol;
            }
            set
            {
                this.specifyProtocol = value;
            }

        }
        private string protocol;
        public string Protocol
        {
            get
            {
                return this.protocol;
            }
            set
            {
                this.protocol = value;
                this.SpecifyProtocol = (this.protocol == null) ? false : true;
            }
        }

        private bool specifyKeyword = false;
        public bool SpecifyKeyword
        {
            get
            {
                return this.specifyKeyword;
            }
            set
            {
                this.specifyKeyword = value;
            }

        }
        private string keyword;
        public string Keyword
        {
            get
            {
                return this.keyword;
            }
            set
            {
                this.keyword = value;
                this.SpecifyKeyword = (this.keyword == null) ? false : true;
            }
        }

        private bool specifyResetRange = false;
        public bool SpecifyResetRange
        {
            get
            {
                return this.specifyResetRange;
            }
            set
            {
                this.specifyResetRange = value;
            }
        }
        /// <summary>
        /// Unlike the text options, this setter marks SpecifyResetRange true for any assigned
        /// value. Assigning false therefore still counts as given, and only writing the flag itself
        /// can clear it.
        /// </summary>
        private bool resetRange = false;
        public bool ResetRange
        {
            get
            {
                return this.resetRange;
            }
            set
            {
                this.resetRange = value;
                this.SpecifyResetRange = true;
            }
        }

        /// <summary>
        /// The remaining five flags (preview, simple, gate preview, save work, multi) are switches
        /// with no value, and the parser only ever sets them to true.
        /// </summary>
        private bool specifyPreview = false;
        public bool SpecifyPreview
        {
            get
            {
                return this.specifyPreview;
            }
            set
            {
                this.specifyPreview = value;
            }
        }

        private bool specifySimple = false;
        public bool SpecifySimple
        {
            get
            {
                return this.specifySimple;
            }
            set
            {
                this.specifySimple = value;
            }
        }

        private bool specifyGatePreview = false;
        public bool SpecifyGatePreview
        {
            get
            {
                return this.specifyGatePreview;
            }
            set
            {
                this.specifyGatePreview = value;
            }
        }

        private bool specifySaveWork = false;
        public bool SpecifySaveWork
        {
            get
            {
                return this.specifySaveWork;
            }
            set
            {
                this.specifySaveWork = value;
            }
        }

        private bool specifyMulti = false;
        public bool SpecifyMulti
        {
            get
            {
                return this.specifyMulti;
            }
            set
            {
                this.specifyMulti = value;
            }
        }
    }
}
