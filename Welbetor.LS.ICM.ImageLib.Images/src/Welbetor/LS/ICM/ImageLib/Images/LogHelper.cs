/*
 * Writes one trace entry with an elapsed time in whole milliseconds. When forceWriteLog is set it
 * lifts the provider's trace suppression for that entry and then restores the earlier setting.
 */
namespace Welbetor.LS.ICM.ImageLib.Images;
using System;

using Welbetor.LS.ICM.FrameWorkService;
public class LogHelper
{
      public static void WriteTotalMillisecondsToTraceLog(string top, string str, TimeSpan span, bool forceWriteLog = true)
    {
        var oldSuppress = Provider.Current.SuppressesTraceLog;
        if (oldSuppress == true && forceWriteLog == true)
        {
            Provider.Current.SuppressesTraceLog = false;
        }
        // F0 rounds to whole milliseconds: "Load", "image", 12.6 ms gives "Load image 13ms".
        Provider.Current.WriteLog(new TraceLog()
        {
            Information = top + " " + str + " " + span.TotalMilliseconds.ToString("F0") + "ms"
        });
        if (oldSuppress == true && forceWriteLog == true)
        {
            Provider.Current.SuppressesTraceLog = oldSuppress;
        }
    }
}
