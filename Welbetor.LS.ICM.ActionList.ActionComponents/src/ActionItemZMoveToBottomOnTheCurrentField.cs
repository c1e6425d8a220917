using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// 現在フィールドのZ取得範囲の最下位置へ移動するシーケンス
    /// The bottom is the lowest plane of the cursor's Z movement matrix over all channels (the
    /// middle of the range for a single slice), so the Z steps that follow start from there.
    /// </summary>
    public class ActionItemZMoveToBottomOnTheCurrentField : ActionItemZMove
    {
        public ActionItemZMoveToBottomOnTheCurrentField() : base()
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            this.ZPos = new ZPosition { Value_um = this.FootPrintCursor.GetZBottomOnTheCurrentField(this.ZSetting) };
            return base.Exec(index);
        }
    }
}
