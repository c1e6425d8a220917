using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{
    /// <summary>
    /// What a 3D movie is recorded with: name, folder, file format, frame rate and frame size.
    /// The members the movie makers and MovieHelper read.
    /// </summary>
    public class VtkMovieCreationOptions
    {
        public string Name { get; set; }

        public string FolderLocation { get; set; }

        public MovieFileFormat FileFormat { get; set; }

        public int FramesPerSecond { get; set; }

        public int MovieFrameWidth { get; set; }

        public int MovieFrameHeight { get; set; }
    }

    /// <summary>
    /// Options of a movie that rotates the camera by itself; Speed is a key of the rotation's
    /// speed-to-interval table (VtkMovieWithAutoRotation).
    /// </summary>
    public class AutoRotationMovieOption : VtkMovieCreationOptions
    {
        public int Speed { get; set; }
    }
}
