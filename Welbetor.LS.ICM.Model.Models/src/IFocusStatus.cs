namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// オートフォーカス能否状態
    /// </summary>
    public interface IFocusStatus
    {
        /// <summary>
        /// Autofocus能否
        /// </summary>
        bool IsAfAbailable { get; }

        /// <summary>
        /// Startfocus能否
        /// </summary>
        bool IsSfAbailable { get; }
    }
}
