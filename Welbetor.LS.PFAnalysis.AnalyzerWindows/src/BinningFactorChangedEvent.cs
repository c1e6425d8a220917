namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Event class for binning change.
    /// </summary>
    public class BinningFactorChangedEvent
    {
        /// <summary>
        /// Set only by the constructor, so a sent message's factor cannot change.
        /// </summary>
        public int Value { get; private set; }

        /// <summary>
        /// No range check here; zero or negative factors pass through unchanged.
        /// </summary>
        public BinningFactorChangedEvent(int value)
        {
            Value = value;
        }
    }
}
