namespace Welbetor.LS.PFAnalysis.Image
{
    /// <summary>
    /// Values of IScreenImageParameter.Mode. Single is 0, the mode a new parameter starts in.
    /// </summary>
    public static class ScreenColorMode
    {
        public const int Single = 0;
        public const int PseudoColor = 1;
        public const int Highlight = 2;
    }
}
