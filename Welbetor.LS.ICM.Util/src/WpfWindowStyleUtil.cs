/*
 * Toggles parts of a WPF window's native title-bar chrome by working through its Win32 handle. The
 * minimize-box path reads the GWL_STYLE window style through GetWindowStyle, flips one bit and
 * writes it back through SetWindowStyle. The close-box path greys the SC_CLOSE item of the system
 * menu and toggles CS_NOCLOSE in the class style, and the drop-shadow path sets CS_DROPSHADOW in
 * the class style. Each class-style change is followed by SetWindowPos with SWP_FRAMECHANGED so
 * the frame is redrawn. Nothing takes effect before WPF has created the window's HWND, and the two
 * class-style methods return silently in that case.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// WPF Windowのスタイルを取得ｌ設定する
    /// </summary>
    public static class WpfWindowStyleUtil
    {
        #region WS_ スタイル

        /// <summary>
        /// Index passed to GetWindowLong/SetWindowLong to reach the window style; the WS_ values
        /// below are bits within that style.
        /// </summary>
        private const int GWL_STYLE = -16;

        /// <summary>バーに最大化ボタンを出す</summary>
        private const int WS_MAXIMIZEBOX = 65536;

        /// <summary>最小化ボタンを出す</summary>
        private const int WS_MINIMIZEBOX = 131072;

        /// <summary>ユーザーにサイズを変更させる</summary>
        private const int WS_SIZEBOX = 262144;

        #endregion

        #region MFS_ フラグ

        /// <summary>メニュー項目が有効状態で使用できることを示す</summary>
        private const uint MIIM_STATE = 0x00000001;

        /// <summary>メニュー項目は有効</summary>
        private const uint MF_ENABLED = 0x00000000;

        /// <summary>メニュー項目は無効、グレイ表記だが選択できる</summary>
        private const uint MFS_GRAYED = 0x00000003;

        /// <summary>メニュー項目は無効、グレイ表記で選択もできない</summary>
        private const uint MFS_DISABLED = MFS_GRAYED;

        /// <summary>メニュー項目は有効</summary>
        private const uint MFS_ENABLED = MF_ENABLED;

        #endregion

        #region WM_ フラグ

        /// <summary>ウィンドウを閉じる</summary>
        private const uint SC_CLOSE = 0xF060;
        #endregion

        /// <summary>
        /// SetWindowPos flags: with NOSIZE, NOMOVE and NOZORDER the position, size and insert-after
        /// arguments are ignored, so only FRAMECHANGED takes effect, making Windows recompute and
        /// redraw the non-client frame.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_FRAMECHANGED = 0x0020;

        /// <summary>
        /// Index passed to GetClassLong/SetClassLong to reach the class style, where the CS_ bits
        /// below live; the class style belongs to the window class, so a change is seen by every
        /// window of that class, not only the one passed in.
        /// </summary>
        private const int GCL_STYLE = -26;

        private const uint CS_NOCLOSE = 0x200;
        private const uint CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// With bRevert false this returns the window's own modifiable copy of the system menu, or
        /// zero if it has none.
        /// </summary>
        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bRevert);

        /// <summary>
        /// メニュー項目の属性を設定する
        /// </summary>
        /// <param name="hMenu">menu handle</param>
        /// <param name="uItem">Specifies the menu item whose state is to be retrieved.</param>
        /// <param name="fByPosition">Specifies the meaning of the uItem parameter</param>
        /// <param name="lpmii">Pointer to an MENUITEMINFO structure that contains information about the menu item</param>
        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool SetMenuItemInfo(IntPtr hMenu, uint uItem, [MarshalAs(UnmanagedType.Bool)] bool fByPosition, ref MENUITEMINFO lpmii);

        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern uint SetClassLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern uint GetClassLong(IntPtr hWnd, int nIndex);

        /// <summary> 
        /// ウィンドウの最小化ボタンの有効無効を設定します。 
        /// </summary> 
        /// <param name="window">最小化ボタン有効無効を設定したいウィンドウ</param> 
        /// <param name="isEnabled">最小化ボタンが押せないようになります</param> 
        public static void SetMinimizeBoxEnable(this Window window, bool isEnabled)
        {
            // Read-modify-write: only the minimize bit changes and every other style bit keeps its
            // current value, so calling with isEnabled false on a style that already lacks the bit
            // changes nothing.
            var style = GetWindowStyle(window);

            if (isEnabled)
            {
                style |= WS_MINIMIZEBOX;
            }
            else
            {
                style &= ~WS_MINIMIZEBOX;
            }

            SetWindowStyle(style, window);
        }

        /// <summary>
        /// ウィンドウスタイル取得
        /// </summary>
        private static int GetWindowStyle(Window window)
        {
            // Handle stays zero until WPF creates the HWND; the HandleRef keeps the Window
            // reachable for the duration of the native call.
            var windowInteropHelper = new WindowInteropHelper(window);
            var handleRef = new System.Runtime.InteropServices.HandleRef(window, windowInteropHelper.Handle);

            // IntPtr.Size is 4 in a 32-bit process, where the non-Ptr entry point is used; in a
            // 64-bit process the Ptr variant is called and its result narrowed to int.
            if (IntPtr.Size == 4)
            {
                return NativeMethods.GetWindowLong(handleRef, GWL_STYLE);
            }
            else
            {
                return NativeMethods.GetWindowLongPtr(handleRef, GWL_STYLE).ToInt32();
            }
        }

        /// <summary>
        /// スタイル設定
        /// </summary>
        private static void SetWindowStyle(int style, Window window)
        {
            var windowInteropHelper = new WindowInteropHelper(window);
            var handleRef = new System.Runtime.InteropServices.HandleRef(window, windowInteropHelper.Handle);

            // Same 32/64-bit split as GetWindowStyle; for the Ptr entry point the int style is
            // widened to IntPtr.
            if (IntPtr.Size == 4)
            {
                NativeMethods.SetWindowLong(handleRef, GWL_STYLE, style);
            }
            else
            {
                NativeMethods.SetWindowLongPtr(handleRef, GWL_STYLE, new IntPtr(style));
            }


        }

        /// <summary>
        /// ウィンドウ右上の閉じるボタンの有効無効を設定します。
        /// </summary>
        /// <param name="window">閉じるボタン有効無効を設定したいウィンドウ</param>
        /// <param name="isEnabled">閉じるボタンが押せないようになります</param>
        public static void SetCloseBoxEnable(this Window window, bool isEnabled)
        {
            // FromVisual gives null when the window has no presentation source yet, and the method
            // then does nothing at all.
            var target = PresentationSource.FromVisual(window) as HwndSource;
            if (target == null)
                return;

            // memo:ウィンドウシステムメニューの右上の閉じるも同時に制御できる
            var mi = GetSystemMenu(target.Handle, false);
            if (mi != IntPtr.Zero)
            {
                // fMask MIIM_STATE tells SetMenuItemInfo to apply only fState, so the zeroed
                // remaining fields are ignored; cbSize must hold the marshaled size, which differs
                // between 32- and 64-bit processes because of the IntPtr fields.
                var mii = new MENUITEMINFO()
                {
                    cbSize = (uint)Marshal.SizeOf(typeof(MENUITEMINFO)),
                    fMask = MIIM_STATE,
                    fType = MF_ENABLED,
                    fState = isEnabled ? MFS_ENABLED : MFS_DISABLED,
                    wID = 0,
                    hSubMenu = new IntPtr(),
                    hbmpChecked = new IntPtr(),
                    hbmpUnchecked = new IntPtr(),
                    dwItemData = new IntPtr(),
                    dwTypeData = new IntPtr(),
                    cch = 0,
                    hbmpItem = new IntPtr()
                };

                // fByPosition false makes SC_CLOSE a command identifier rather than an index, so
                // the Close item is found wherever it sits in the menu.
                SetMenuItemInfo(mi, SC_CLOSE, false, ref mii);
            }

            // ウィンドウフレームの右クリックメニューからの閉じるを制御する場合は↓を使う
            uint sysMenu = GetClassLong(target.Handle, GCL_STYLE);
            if (isEnabled)
            {
                // AND NOT clears only CS_NOCLOSE, leaving other class bits such as CS_DROPSHADOW
                // from EnableDropShadow untouched; the disable branch ORs the same bit in.
                SetClassLong(target.Handle, GCL_STYLE, (int)sysMenu & ~(int)CS_NOCLOSE);
            }
            else
            {
                SetClassLong(target.Handle, GCL_STYLE, (int)sysMenu | (int)CS_NOCLOSE);
            }

            // The class-style change is not drawn until the frame is recalculated, which this
            // zero-size, no-move call triggers.
            SetWindowPos(target.Handle, IntPtr.Zero, 0, 0, 0, 0, SWP_FRAMECHANGED | SWP_NOZORDER | SWP_NOMOVE | SWP_NOSIZE);
        }

        /// <summary>
        /// 背景にドロップシャドウを有効にする
        /// </summary>
        public static void EnableDropShadow(Window window)
        {
            // DropShadowは閉じるの右クリックメニューのところにもついてしまうので注意

            var target = PresentationSource.FromVisual(window) as HwndSource;
            if (target == null)
                return;

            uint sysMenu = GetClassLong(target.Handle, GCL_STYLE);
            // Only ORs the bit in; nothing in this class clears it again, and being a class style
            // it reaches other windows of the same class.
            SetClassLong(target.Handle, GCL_STYLE, (int)(sysMenu | CS_DROPSHADOW));

            SetWindowPos(target.Handle, IntPtr.Zero, 0, 0, 0, 0, SWP_FRAMECHANGED | SWP_NOZORDER | SWP_NOMOVE | SWP_NOSIZE);
        }

        /// <summary>
        /// Passed by ref to SetMenuItemInfo, so the field order must match the native MENUITEMINFO
        /// layout; a C# struct is laid out sequentially by default, which keeps that order.
        /// </summary>
        private struct MENUITEMINFO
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
    }
}
