using System;
using System.Drawing;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// The views are laid out for 100% display scaling.
    /// </summary>
    public static class DPIChecker
    {
        private const float StandardDpi = 96f;

        /// <summary>
        /// True when the system DPI is the standard 96 (100%) in both directions.
        /// </summary>
        public static bool CheckSystemDPISetting()
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return g.DpiX == StandardDpi && g.DpiY == StandardDpi;
            }
        }
    }
}
