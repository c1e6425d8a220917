using System;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Info is kept in its own _inf, which hides the base inf; its Attribute is also given to the
    /// base info so the base Caption and Description read it.
    /// </summary>
    public class AnalysisObjectValueInfoViewModel : StringValueDataViewModel, IControlVisibility
    {
        AnalysisObjectValueInfo _inf;

        /// <summary>
        /// 初期化も行うコンストラクタです。
        /// </summary>
        /// <param name="val">対応するValueDataクラスです。</param>
        /// <param name="inf">対応する情報オブジェクトです。</param>
        public AnalysisObjectValueInfoViewModel(ValueData<string> val, AnalysisObjectValueInfo inf) : base()
        {
            this._inf = new AnalysisObjectValueInfo();
            this._inf.Attribute = new ItemAttr() { Caption = "NoName", Description = "N/A", Unit = "N/A" };
            if(val !=null)
            {
                this.val = val;
            }

            if (inf != null)
            {
                // This assigns the hiding property, which updates _inf and the base info's Attribute.
                this.inf = inf;
            }
        }

        public new ISettingItemBase inf
        {
            get { return _inf; }
            set
            {
                this._inf = (AnalysisObjectValueInfo)value;
                this.atz.Attribute = this._inf.Attribute;
            }
        }

        /// <summary>
        /// 解析対象の種類です。
        /// </summary>
        public AnalysisObjectType ObjectType { get { return (inf as AnalysisObjectValueInfo).ObjectType; } }
    }
}
