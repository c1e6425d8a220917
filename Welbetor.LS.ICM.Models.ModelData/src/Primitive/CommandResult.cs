namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// Outcome of an instrument command: its result type and message. Written from its users
    /// (TargetSearchCommandResult, MeasurementJobResult and the recording commands of the model).
    /// A new or reset result is a success with no message.
    /// </summary>
    public class CommandResult
    {
        public CommandResultType Result { get; set; } = CommandResultType.Success;

        public string Message { get; set; }

        public bool IsSuccess
        {
            get { return this.Result == CommandResultType.Success; }
        }

        public virtual void Reset()
        {
            this.Result = CommandResultType.Success;
            this.Message = null;
        }

        public virtual void UpdateResult(CommandResult other)
        {
            this.UpdateResult(other.Result, other.Message);
        }

        public void UpdateResult(CommandResultType result, string message)
        {
            this.Result = result;
            this.Message = message;
        }
    }
}
