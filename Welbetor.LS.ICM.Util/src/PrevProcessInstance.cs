/*
 * Detects other running instances by matching the current process name and brings their main
 * windows forward. Exists and GetCount count processes with that name, the current one included.
 * ActivatePrevious calls ShowWindow and SetForegroundWindow through WinAPI on the main window of
 * every match other than the current process.
 */
using System.Diagnostics;
using Welbetor.LS.ICM.WindowsAPI;

namespace Welbetor.LS.ICM.Util
{
  public class PrevProcessInstance
  {
    /// <summary>
    /// Show-state values passed to ShowWindow as its command argument.
    /// </summary>
    public const int SW_SHOWNORMAL      = 1;
    public const int SW_SHOWMINIMIZED   = 2;
    public const int SW_SHOWMAXIMIZED   = 3;

    /// <summary>
    /// 二重起動の確認
    /// </summary>
    /// <returns>true 二重起動</returns>
    public static bool Exists()
    {
      Process myProcess = Process.GetCurrentProcess();
      // Matching is by process name only, so any running program with the same executable name
      // counts.
      Process[] allProcesses = Process.GetProcessesByName(myProcess.ProcessName);
      if (allProcesses.Length > 1)
      {
				return true;
			}
			return false;
    }

    /// <summary>
    /// プロセス数を返します
    /// </summary>
    /// <returns></returns>
    public static int GetCount()
    {
	    var me = Process.GetCurrentProcess();
	    var others = Process.GetProcessesByName(me.ProcessName);
	    return others.Length;
    }

		public static void ActivatePrevious()
    {
      // By default the other instances are maximized.
      ActivatePrevious(SW_SHOWMAXIMIZED);
    }

    /// <summary>
    /// 二重起動されたプロセスリストを取得し、自分以外のプロセスをアクティブにする
    /// </summary>
    public static void ActivatePrevious(int state)
    {
      Process currentProcess = Process.GetCurrentProcess();
      Process[] allProcesses = Process.GetProcessesByName(currentProcess.ProcessName);
      int currentProcessID = currentProcess.Id;

      // activate every process that is not this process
      foreach(Process p in allProcesses)
      {
        // Skipping its own ID keeps the current process from activating itself; every other match
        // is shown and brought forward in turn, so with several matches the last one handled ends
        // in front.
        if(p.Id != currentProcessID)
        {
          WinAPI.ShowWindow(p.MainWindowHandle, state);
          WinAPI.SetForegroundWindow(p.MainWindowHandle);
        }
      }
    }
  }
}
