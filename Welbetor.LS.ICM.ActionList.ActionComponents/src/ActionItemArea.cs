/*
 * Holds a footprint cursor model for an area step and, when run with an index, passes straight to
 * the parameterless base Exec without using that index.
 */
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Model.ViewModels;
using static Welbetor.LS.ICM.Model.Models.ImageDeliverer;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// エリアアクション
    /// </summary>
    public class ActionItemArea : ActionItem
    {
        /// <summary>
        /// エリアクレードルカーソルのモデルを取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        public FootPrintCursor FootPrintCursor
        { get; set; }


        /// <summary>
        /// Construcotor
        /// </summary>
        public ActionItemArea()
        {
        }

        /// <summary>
        /// 0～3までのindexをパラメータにして呼び出される（ことがありえる）アクション実行メソッドです。
        /// このメソッドを実装するアクションは、
        /// Execと異なる動作をすることが想定されます。
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            // The index is ignored here, so any value from 0 to 3 gives the same result as calling
            // the base Exec with no argument.
            return base.Exec();
        }
    }
}
