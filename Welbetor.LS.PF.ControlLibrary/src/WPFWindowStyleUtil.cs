/*
 * Changes Win32 styles of the native window behind a WPF Window to switch caption buttons on or
 * off. SetMinimizeBoxEnable reads the window style through GetWindowStyle, flips the
 * WS_MINIMIZEBOX bit and writes it back through SetWindowStyle. Both helpers pick the 32- or
 * 64-bit NativeMethods call by pointer size. SetCloseBoxEnable and EnableDropShadow look up the
 * HwndSource, change the class style with GetClassLong and SetClassLong, then call SetWindowPos so
 * the frame is redrawn. All of them need the window's native handle to exist, so they belong after
 * the window's source has been initialized.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Welbetor.LS.PF.ControlLibrary
{
    public static class WPFWindowStyleUtil
    {
        /// <summary>
        /// Index passed to Get/SetWindowLong to address the window style, as opposed to GCL_STYLE
        /// below, which addresses the class style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000; // Maximize Box (Enabled Only WS_SIZEBOX set)
        private const int WS_MINIMIZEBOX = 0x00020000; // Minimize Box (Enabled Only WS_SIZEBOX set)
        private const int WS_SIZEBOX = 0x00040000;　// Sizing Border

        private const uint MIIM_STATE = 1;
        private const uint MF_ENABLED = 0;
        private const uint MFS_GRAYED = 3;
        private const uint MFS_DISABLED = 0x3;
        private const uint MFS_ENABLED = 0x0;
        private const uint SC_CLOSE = 0xF060;

        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_FRAMECHANGED = 0x0020;

        private const int GCL_STYLE = -26;
        /// <summary>
        /// Class style bit that takes Close out of the system menu and disables the caption close
        /// button.
        /// </summary>
        private const uint CS_NOCLOSE = 0x00000200;
        private const uint CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// Sequential layout keeps the field order of the native MENUITEMINFO so it can be passed
        /// by reference. The IntPtr fields make its size differ between 32- and 64-bit processes,
        /// which is why cbSize is computed with Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MENUITEMINFO
        {
            internal uint cbSize;
            internal uint fMask;
            internal uint fType;
            internal uint fState;
            internal uint wID;
            internal IntPtr hSubMenu;
            internal IntPtr hbmpChecked;
            internal IntPtr hbmpUnchecked;
            internal IntPtr dwItemData;
            internal IntPtr dwTypeData;
            internal uint cch;
            internal IntPtr hbmpItem;
        }

        #region import Dll
        /// <summary>
        /// SetLastError lets a caller read the Win32 error through Marshal.GetLastWin32Error right
        /// after the call.
        /// </summary>
        [DllImport("User32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("User32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool SetMenuItemInfo(IntPtr hMenu, uint uItem, bool fByPosition, ref MENUITEMINFO lpmii);

        [DllImport("User32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("User32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        static extern UInt32 SetClassLong(IntPtr hWnd, int nIndex, Int32 dwNewLong);

        [DllImport("User32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        static extern UInt32 GetClassLong(IntPtr hWnd, int nIndex);
        #endregion

        /// <summary>
        /// This is a read-modify-write of the style: only the minimize bit changes, and every other
        /// bit read from the window is written back as it was.
        /// </summary>
        public static void SetMinimizeBoxEnable(this Window window, bool isEnabled)
        {
            // 現在のウィンドウスタイルを取得
            int style = GetWindowStyle(window);

            // スタイル変更
            if (isEnabled)
            {
                // ☑にしてほしい場合
                style |= WS_MINIMIZEBOX;    // ビットフラグを立てる
            }
            else
            {
                // ☐にしてほしい場合
                style &= ~WS_MINIMIZEBOX;   // ビットフラグを下す
            }

            // スタイルの再設定
            SetWindowStyle(style, window);
        }

        /// <summary>
        /// Gets the window style.
        /// </summary>
        /// <remarks>
        /// <paramref name="window" /> is the <see cref="Window"/> object for the window.
        /// </remarks>
        /// <returns></returns>
        private static int GetWindowStyle(Window window)
        {
            // Handle is IntPtr.Zero until the window's native source exists, so a call before then
            // reads no real window.
            WindowInteropHelper interop = new WindowInteropHelper(window);
            // HandleRef keeps the Window reachable until the native call returns.
            HandleRef handle_ref = new HandleRef(window, interop.Handle);

            // GetWindowLong serves 32-bit processes and GetWindowLongPtr serves 64-bit ones; the
            // style sits in the low 32 bits, so casting the pointer-sized result to int keeps it.
            if (IntPtr.Size == 4)
            {
                return NativeMethods.GetWindowLong(handle_ref, GWL_STYLE);
            }
            else
            {
                return (int)NativeMethods.GetWindowLongPtr(handle_ref, GWL_STYLE);
            }
        }

        private static void SetWindowStyle(int style, Window window)
        {
            WindowInteropHelper interop = new WindowInteropHelper(window);
            HandleRef handle_ref = new HandleRef(window, interop.Handle);

            if (IntPtr.Size == 4)
            {
                NativeMethods.SetWindowLong(handle_ref, GWL_STYLE, style);
            }
            else
            {
                // The int style is widened to IntPtr for the pointer-sized setter.
                NativeMethods.SetWindowLongPtr(handle_ref, GWL_STYLE, new IntPtr(style));
            }
        }

        /// <summary>
        /// ウィンドウの×ボタンの有効・無効を切り替える
        /// </summary>
        /// <param name="window">対象とするウィンドウへの参照</param>
        /// <param name="isEnabled">×ボタンの有効・無効</param>
        public static void SetCloseBoxEnable(this Window window, bool isEnabled)
        {
            // The HwndSource exists only once the window has a native handle; without it the
            // method returns without changing anything.
            HwndSource hwndSource = PresentationSource.FromVisual(window) as HwndSource;
            if (hwndSource == null)
            {
                return; // ないとは思うけど...
            }

            // Passing false for bRevert returns the window's own system menu for editing rather
            // than resetting it to the default.
            IntPtr windowMenu = GetSystemMenu(hwndSource.Handle, false);
            if (windowMenu != IntPtr.Zero)
            {
                // <param name="lpmii">
                // メニュー項目情報を含む構造体へのポインタ。この構造体の 
                // fMask メンバは、どの情報を取得するか、あるいはどの情報を
                // 設定するかを示す。
                // </param>
                MENUITEMINFO info = new MENUITEMINFO()
                {
                    cbSize = (uint)Marshal.SizeOf(typeof(MENUITEMINFO)),
                    fMask = MIIM_STATE,  // 動作的に取得指定は不要
                    fType = MF_ENABLED,  // 演算するうえでは、あってもなくても問題はない
                    fState = isEnabled ? MFS_ENABLED : MFS_GRAYED,
                    wID = 0,              // 動作的に取得指定は不要
                    hSubMenu = IntPtr.Zero, // 動作的に取得指定は不要
                    hbmpChecked = IntPtr.Zero, // 動作的に取得指定は不要
                    hbmpUnchecked = IntPtr.Zero, // 動作的に取得指定は不要
                    dwItemData = IntPtr.Zero, // 動作的に取得指定は不要
                    dwTypeData = IntPtr.Zero, // 動作的に取得指定は不要
                    cch = 0,                  // 動作的に取得指定は不要
                    hbmpItem = IntPtr.Zero, // 動作的に取得指定は不要
                };
                // With fByPosition false, SC_CLOSE is read as a command identifier. Because fMask
                // is MIIM_STATE, only fState is applied, so the Close item becomes grayed or
                // enabled.
                SetMenuItemInfo(windowMenu, SC_CLOSE, false, ref info);
            }

            // Class styles belong to the window class, so the change can reach other windows
            // created from the same class.
            uint wndClassStyle = GetClassLong(hwndSource.Handle, GCL_STYLE);
            if (isEnabled)
            {
                // ×ボタンを有効にするときは、CS_NOCLOSEビットをクリア
                SetClassLong(hwndSource.Handle, GCL_STYLE, (int)wndClassStyle & (~(int)CS_NOCLOSE));
            }
            else
            {
                // ×ボタンを無効にするときは、CS_NOCLOSEビットをセット
                SetClassLong(hwndSource.Handle, GCL_STYLE, (int)wndClassStyle | (int)CS_NOCLOSE);
            }

            // この時点では、メニュー項目が有効・無効になっただけなので
            // WM_NCPAINTメッセージを誘発させて再描画させる
            SetWindowPos(hwndSource.Handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }

        public static void EnableDropShadow(Window window)
        {
            // Returns silently when the window has no HwndSource yet.
            HwndSource hwndSource = PresentationSource.FromVisual(window) as HwndSource;
            if (hwndSource == null)
            {
                return; // ないとは思うけど...
            }

            // The read-modify-write keeps the existing class style bits and only adds the OR-ed
            // bit.
            uint wndClassStyle = GetClassLong(hwndSource.Handle, GCL_STYLE);
            SetClassLong(hwndSource.Handle, GCL_STYLE, (int)wndClassStyle | WS_MINIMIZEBOX);
            // The zero position and size are ignored because of SWP_NOSIZE, SWP_NOMOVE and
            // SWP_NOZORDER; SWP_FRAMECHANGED makes Windows recompute and repaint the frame.
            SetWindowPos(hwndSource.Handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }
    }
}
