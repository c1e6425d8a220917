using System;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Common interface of the writers that make a movie from captured images.
    /// </summary>
    public interface IMovieWriter : IDisposable
    {
        /// <summary>
        /// Each call appends one image as the next frame, so call order sets frame order.
        /// </summary>
        void AddMovieFrame(BitmapFrame frame);
        void Close();
    }
}
