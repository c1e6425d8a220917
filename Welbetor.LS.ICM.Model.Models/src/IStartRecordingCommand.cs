using System;
using System.Windows.Input;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// A recording command whose outcome stays readable after execution until it is reset.
    /// </summary>
    public interface IStartRecordingCommand : ICommand
    {
        /// <summary>
        /// A Event when Exit recording is asked.
        /// </summary>
        event Action ExitRecording;

        /// <summary>
        /// A Result at end of Command.
        /// </summary>
        CommandResult ResultAtLast { get; }

        /// <summary>
        /// resets a internal value.
        /// </summary>
        void ResetCommandResult();
    }
}
