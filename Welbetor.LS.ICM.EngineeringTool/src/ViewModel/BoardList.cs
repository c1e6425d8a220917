/*
 * Holds one board's firmware-writing settings (name, channel, program file and parameter file) as
 * bindable properties that raise change notifications when set. Selection flags and result strings
 * are kept in separate program and parameter pairs. Selected reads from a pair and SetResult
 * writes to one, chosen by the write type: PROGRAM picks the program side and every other type
 * picks the parameter side.
 */
using System.Windows.Forms;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class BoardList : ViewModelBase
    {
        private string boardName;
        private string motProgramFile;
        private string motParameterFile;
        private int channel;
        [XmlIgnore]
        private bool selectedProgram;
        [XmlIgnore]
        private bool selectedParameter;

        public string BoardName
        {
            get { return boardName; }
            set { boardName = value; RaisePropertyChanged(() => this.BoardName); }
        }
        public string MotProgramFile
        {
            get { return motProgramFile; }
            set { motProgramFile = value; RaisePropertyChanged(() => this.MotProgramFile); }
        }
        public string MotParameterFile
        {
            get { return motParameterFile; }
            set { motParameterFile = value; RaisePropertyChanged(() => this.MotParameterFile); }
        }
        public int Channel
        {
            get { return channel; }
            set { channel = value; RaisePropertyChanged(() => this.Channel); }
        }
        public bool SelectedProgram
        {
            get { return selectedProgram; }
            set { selectedProgram = value; RaisePropertyChanged(() => this.SelectedProgram); }
        }

        /// <summary>
        /// Any write type other than PROGRAM falls to the default branch, so all non-PROGRAM types
        /// share the single parameter flag.
        /// </summary>
        public bool Selected(Model.E_WriteType wType)
        {
            switch (wType)
            {
                case Model.E_WriteType.PROGRAM: return selectedProgram;
                default: return selectedParameter;
            }
        }
        public bool SelectedParameter
        {
            get { return selectedParameter; }
            set { selectedParameter = value; RaisePropertyChanged(() => this.SelectedParameter); }
        }
        /// <summary>
        /// Shows "-" until SetResult replaces it with OK or NG, and is marked XmlIgnore so results
        /// are left out when the board is XML-serialized.
        /// </summary>
        private string resultProgram = "-";
        [XmlIgnore]
        public string ResultProgram
        {
            get { return resultProgram; }
            set { resultProgram = value; RaisePropertyChanged(() => this.ResultProgram); }
        }
        private string resultParameter = "-";

        [XmlIgnore]
        public string ResultParameter
        {
            get { return resultParameter; }
            set { resultParameter = value; RaisePropertyChanged(() => this.ResultParameter); }
        }
        /// <summary>
        /// Indexed by the result code's integer value: 0 maps to "OK" and 1 maps to "NG".
        /// </summary>
        readonly string[] RESULT = new string[] { "OK", "NG" };

        public void SetResult(Model.E_WriteType writeType, Model.E_ResultCode result)
        {
            switch (writeType)
            {
                // A result code whose integer value falls outside 0..1 throws
                // IndexOutOfRangeException here, before either result property changes.
                case Model.E_WriteType.PROGRAM: ResultProgram = RESULT[(int)result]; break;
                default: ResultParameter = RESULT[(int)result]; break;
            }
        }
    }
}
