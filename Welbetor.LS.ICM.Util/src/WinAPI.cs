using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.WindowsAPI
{
  /// <summary>
  /// Windows API の呼び出し。
  /// Written for the build (no part holds it): the calls its users make.
  /// </summary>
  public static class WinAPI
  {
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    /// <summary>
    /// Posts the request without waiting, so it works for windows owned by other threads or
    /// processes.
    /// </summary>
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

    /// <summary>
    /// Windows may refuse the foreground change, and then this returns false.
    /// </summary>
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool IsIconic(IntPtr hWnd);

    /// <summary>
    /// count is in bytes. memmove allows the source and destination ranges to overlap.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr memmove(IntPtr dest, IntPtr src, uint count);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool CreateHardLink(string lpFileName, string lpExistingFileName, IntPtr lpSecurityAttributes);

    /// <summary>
    /// source のハードリンクを dest に作成する
    /// </summary>
    public static bool HardLink(string source, string dest)
    {
      // The Win32 call takes the new link name first, so the arguments are swapped here. Both
      // paths must be on the same volume. On false, Marshal.GetLastWin32Error holds the reason.
      return CreateHardLink(dest, source, IntPtr.Zero);
    }
  }
}
