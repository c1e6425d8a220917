/*
 * Reports memory use. CollectMemoryInfo formats the current process's working set, paged,
 * non-paged system and virtual memory sizes as one comma-separated name=value line.
 * GetSysMemoryStatus asks Windows for system-wide figures through GlobalMemoryStatusEx.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace Welbetor.LS.ICM.Util
{
  public class MemoryDiagnostics
  {
    [DllImport("kernel32.dll", EntryPoint = "GlobalMemoryStatusEx")]
    static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buffer);

    /// <summary>
    /// メモリ状態情報を文字列で返します。
    /// </summary>
    public static string CollectMemoryInfo()
    {
      // The Process figures are byte counts.
      Process proc = Process.GetCurrentProcess();
      long workingset = proc.WorkingSet64;
      long pagedMemorySize64 = proc.PagedMemorySize64;
      long nonpagedSystemMemory = proc.NonpagedSystemMemorySize64;
      long vmSize = proc.VirtualMemorySize64;
      return "WorkingSet64=" + workingset.ToString()
        + ",PagedMemorySize64=" + pagedMemorySize64.ToString()
        + ",NonpagedSystemMemorySize=" + nonpagedSystemMemory.ToString()
        + ",VirtualMemorySize=" + vmSize.ToString()
        ;
    }

    public static MEMORYSTATUSEX GetSysMemoryStatus()
    {
      MEMORYSTATUSEX buf = new MEMORYSTATUSEX();
      // GlobalMemoryStatusEx requires the structure's size field to hold the structure size before
      // the call.
      buf.Length = Marshal.SizeOf(buf);
      GlobalMemoryStatusEx(ref buf);
      return buf;
    }
  }
}
