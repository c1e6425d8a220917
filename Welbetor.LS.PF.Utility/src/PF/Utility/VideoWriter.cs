namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// for Vfw ,The functions for avi file process
    /// </summary>
    public class AviCodecs
    {

        /// <summary>
        /// The extension is stored without a leading dot.
        /// </summary>
        public readonly string FileExtention = "avi";
    }


    /// <summary>
    /// for mmsink ,The functions for mov file process
    /// </summary>
    public class QTCodecs
    {

        /// <summary>
        /// The extension is stored without a leading dot.
        /// </summary>
        public readonly string FileExtention = "mov";
    }

}
