namespace Welbetor.LS.ICM.Model.ViewModels
{
    /// <summary>
    /// This class describes a interface for WPF Message System branches.
    /// </summary>
    internal interface IModelViewUpdate
    {
        /// <summary>
        /// Refreshes the view from the current model state.
        /// </summary>
        void Update();
    }
}
