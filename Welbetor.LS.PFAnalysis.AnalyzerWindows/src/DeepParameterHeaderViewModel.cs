/*
 * Holds the header metadata of a density particle file and turns it into label and value rows for
 * display. A caller passes the header to Initialize, which stores it and rebuilds ParameterList
 * with four fixed rows. A null header gives an empty list. Only ParameterList raises a change
 * notification there; Source notifies only when set through its property.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using System.Collections.Generic;
    using Welbetor.LS.PF.ControlLibrary;
    using Welbetor.LS.PFAnalysis.Model;
    using Welbetor.LS.PFAnalysis.Provider;

    /// <summary>
    /// density粒子ファイルのメタ情報
    /// </summary>
    public class DeepParameterHeaderViewModel : ViewModelBase
    {
        private DeepParameterBinary.HeaderInformation source;
        /// <summary>
        /// ファイルのメタ情報
        /// </summary>
        public DeepParameterBinary.HeaderInformation Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                base.RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// Each tuple is one row: Item1 is the display label and Item2 is the value already
        /// formatted as text.
        /// </summary>
        private List<System.Tuple<string, string>> parameterList;
        /// <summary>
        /// ヘッダーのdict
        /// </summary>
        public List<System.Tuple<string, string>> ParameterList
        {
            get { return this.parameterList; }
            set
            {
                this.parameterList = value;
                base.RaisePropertyChanged("ParameterList");
            }
        }

        /// <summary>
        /// ヘッダーの初期化
        /// </summary>
        /// <param name="param"></param>
        public void Initialize(DeepParameterBinary.HeaderInformation param)
        {
            // The field is written directly, so Initialize raises no "Source" notification.
            this.source = param;
            var list = new List<System.Tuple<string, string>>();
            // With a null header the list stays empty, so a bound view shows no rows rather than
            // stale ones.
            if (param != null)
            {
                list.Add(new System.Tuple<string, string>("Create Datetime", param.TimeStampString));
                list.Add(new System.Tuple<string, string>("Structure", param.StructureType.ToString()));
                list.Add(new System.Tuple<string, string>("Structure Version", param.StructureVersion.ToString()));
                list.Add(new System.Tuple<string, string>("Output Channel", param.OutputChannel.ToString()));
            }
            // A new list is assigned through the property rather than filling the old one in
            // place, so the change notification fires and bindings pick up the new rows.
            ParameterList = list;
        }
    }
}
