/*
 * Pairs a well with an integer and renders both as one readable text line; it holds no logic
 * beyond these two settable values.
 */
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.Controller
{
    class SequenceKey
    {
        Well well;
        /// <summary>
        /// Column, Row, Welbetor.LS.PFAnalysis.Controller.Wellクラスから変更
        /// </summary>
        public Welbetor.LS.PFData.MetaData.Well Well
        {
            get { return well; }
            set { well = value; }
        }

        int filed;

        /// <summary>
        /// フィールド番号
        /// </summary>
        public int Filed
        {
            get { return filed; }
            set { filed = value; }
        }

        /// <summary>
        /// WellインスタンスのToStringの値
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reads well.Column and well.Row directly, so Well has to be set before this is
            // called; Filed is appended as given.
            return "Column="+well.Column + ", Row=" + well.Row+", Field="+filed;
        }
    }
}
