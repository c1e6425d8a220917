/*
 * Adds a completion flag to a command result and sets it on every reset and update before handing
 * on to the base class.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public class TargetSearchCommandResult : CommandResult
    {
        private bool isCompleted;
        public bool IsCompleted
        {
            get { return this.isCompleted; }
            set { this.isCompleted = value; }
        }
        public override void Reset()
        {
            // Clears the flag before the base reset runs.
            this.IsCompleted = false;
            base.Reset();
        }

        public override void UpdateResult(CommandResult other)
        {
            // From another target-search result the flag is copied; from a plain CommandResult it
            // takes that result's IsSuccess, so a success counts as completed.
            TargetSearchCommandResult result = other as TargetSearchCommandResult;
            if (result == null)
            {
                // 基底クラスのみ実装の場合は成功したかどうかを完了情報にする
                this.IsCompleted = other.IsSuccess;
            }
            else
            {
                this.IsCompleted = result.IsCompleted;
            }
            base.UpdateResult(other);
        }

        /// <summary>
        /// 結果更新
        /// </summary>
        /// <param name="other"></param>
        /// <param name="isCompleted"></param>
        public void UpdateResult(CommandResult other, bool isCompleted)
        {
            // The caller states completion directly, whatever the other result holds.
            this.IsCompleted = isCompleted;
            base.UpdateResult(other);
        }


        /// <summary>
        /// 結果更新
        /// </summary>
        /// <param name="result"></param>
        /// <param name="message"></param>
        /// <param name="isCompleted"></param>
        public void UpdateResult(CommandResultType result, string message, bool isCompleted)
        {
            // The same as above, but built from a result type and a message.
            this.IsCompleted = isCompleted;
            base.UpdateResult(result, message);
        }

    }
}
