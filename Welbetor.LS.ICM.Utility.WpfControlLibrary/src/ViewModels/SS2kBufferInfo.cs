namespace Welbetor.LS.ICM.Utility.WpfControlLibrary.ViewModels
{
    /// <summary>
    /// One buffer (A or B) as the buffer detection reports it; the buffer control shows a list of
    /// them (BufferControlViewModel.UpdateControl).
    /// </summary>
    public class SS2kBufferInfo
    {
    }
}
