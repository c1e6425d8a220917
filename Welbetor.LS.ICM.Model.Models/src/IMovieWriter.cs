using System;
using System.Linq;
using System.IO;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// This interface aimed to provide common interface to generate movie from image files.
    /// </summary>
    public interface IMovieWriter : IDisposable
    {
        /// <summary>
        /// Each call appends one encoded image stream as the next frame, so call order sets frame
        /// order.
        /// </summary>
        void AddMovieFrame(Stream image);
        void Close();
    }
}
