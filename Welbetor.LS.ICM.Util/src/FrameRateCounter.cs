/*
 * Estimates frames per second: every CalcFrameRate call counts one frame, and once more than
 * skipRate seconds have passed it reports frames divided by elapsed time and restarts the count.
 */
using System;

namespace Welbetor.LS.ICM.Util
{
  public class FrameRateCounter
  {
    public float skipRate = 0.5f;

    float lastTime;
    int frames;

    /// <summary>
    /// Returns false and sets rfps to 0 between reports. Example: 30 calls spanning 0.6 s with
    /// skipRate 0.5 report 50.
    /// </summary>
    public bool CalcFrameRate(ref float rfps)
    {
      var ret = false;
      float fps = 0;
      float now = Environment.TickCount / 1000.0f;

      frames++;
      if (now - lastTime > skipRate)
      {
        fps = frames / (now - lastTime);
        lastTime = now;
        frames = 0;
        ret = true;
      }
      rfps = fps;
      return ret;
    }
  }
}
