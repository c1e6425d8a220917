namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// class to handle is start auto play event
    /// </summary>
    public class IsStartAutoPlayChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is start auto play.
        /// </summary>
        public bool Value { get; set; }
    }

    /// <summary>
    /// class to handle is stop auto play event
    /// </summary>
    public class IsStopAutoPlayChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is stop auto play.
        /// </summary>
        public bool Value { get; set; }
    }

    /// <summary>
    /// class to handle is reset auto play event
    /// </summary>
    public class IsResetAutoPlayChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is reset auto play.
        /// </summary>
        public bool Value { get; set; }
    }
        
    /// <summary>
    /// class to handle the auto play speed change event
    /// </summary>
    public class IsSpeedChanged
    {
        /// <summary>
        /// Gets or sets the auto play speed.
        /// </summary>
        public int Value { get; set; }
    }

    /// <summary>
    /// class to handle the auto play angle change event
    /// </summary>
    public class IsAngleChanged
    {
        /// <summary>
        /// Gets or sets the auto play angle.
        /// </summary>
        public double Value { get; set; }
    }
}
