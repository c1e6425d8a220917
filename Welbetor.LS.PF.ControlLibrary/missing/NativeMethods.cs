using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// ウィンドウスタイルの取得・設定 (user32)。
    /// Written for the build (no part holds it): the calls WPFWindowStyleUtil makes.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// user32 exports GetWindowLongPtr and SetWindowLongPtr only on 64-bit Windows. A 32-bit
        /// process must use GetWindowLong and SetWindowLong.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        internal static extern int GetWindowLong(HandleRef hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", SetLastError = true)]
        internal static extern IntPtr GetWindowLongPtr(HandleRef hWnd, int nIndex);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error tell a failure apart from a previous value
        /// of 0.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        internal static extern int SetWindowLong(HandleRef hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        internal static extern IntPtr SetWindowLongPtr(HandleRef hWnd, int nIndex, IntPtr dwNewLong);
    }
}
