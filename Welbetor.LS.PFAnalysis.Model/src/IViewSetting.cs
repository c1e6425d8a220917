namespace Welbetor.LS.PFAnalysis.Model
{
    using System.Windows.Media;

    /// <summary>
    /// Define the interface of view setting.
    /// View setting class should contain these functions or properties.
    /// </summary>
    public interface IViewSetting
    {
        /// <summary>
        /// This is WPF's System.Windows.Media.Color, so the model needs PresentationCore.
        /// </summary>
        Color Color { get; set; }
    }
}
