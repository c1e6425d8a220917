using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// GlobalMemoryStatusEx の結果 (Win32 MEMORYSTATUSEX)。
  /// Written for the build (no part holds it); the fields follow the native layout, which
  /// MemoryDiagnostics.GetSysMemoryStatus passes by reference.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct MEMORYSTATUSEX
  {
    public int Length;
    public int MemoryLoad;
    public ulong TotalPhys;
    public ulong AvailPhys;
    public ulong TotalPageFile;
    public ulong AvailPageFile;
    public ulong TotalVirtual;
    public ulong AvailVirtual;
    public ulong AvailExtendedVirtual;
  }
}
