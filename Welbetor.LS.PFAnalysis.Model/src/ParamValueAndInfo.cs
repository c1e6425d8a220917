using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{   

    /// <summary>
    /// Information on FinderDescriptoinInfo as well as items required for setting the Method's parameter.
    /// </summary>
    public class ParamValueAndInfo
    {
        /// <summary>
        /// The way of eparameternames to show to user.
        /// </summary>
        public string ParametaName { get; set; }
        /// <summary>
        /// Value and ValueDescription information.
        /// </summary>
        public IValueData ValueData { get; set; }
        /// <summary>
        /// Display-specific values, etc.
        /// </summary>
        public object ValueInfo { get; set; }
        /// <summary>
        /// The ExpanderInfoType information
        /// </summary>
        public ExpanderInfoType ExpanderInfo { get; set; }


        /// <summary>
        /// FinderDescriptionInfo
        /// Dictionary of key value for text descript on information panel.
        /// </summary>
        public Dictionary<string, string> FinderDescriptionInfoDic { get; set; }
        /// <summary>
        /// ExpanderInfoType eum
        /// </summary>
        public enum ExpanderInfoType
        {
            /// <summary>
            /// The none
            /// </summary>
            None,
            /// <summary>
            /// The is tuning
            /// </summary>
            Tuning,
            /// <summary>
            /// The is more
            /// </summary>
            More
        }
    }
}
