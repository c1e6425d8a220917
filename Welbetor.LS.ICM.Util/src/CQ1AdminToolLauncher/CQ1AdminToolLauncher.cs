namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Starter of the administration tool. Its 8.3 file name option is passed on the command line
    /// ("/S83 value") and given to "fsutil 8dot3name set" by the tool.
    /// </summary>
    public static partial class CQ1AdminToolLauncher
    {
        public enum Setting8dot3Option
        {
            Enable = 0,
            // The low bits carry the fsutil value; the flags above them tell the tool what to do
            // with files whose short names change (the instrument program's start passes them).
            Mask = 0x0000000F,
            HideExistingIfMoved = 0x00000010,
            MoveAvatedExisstingFile = 0x00000020,
        }
    }
}
