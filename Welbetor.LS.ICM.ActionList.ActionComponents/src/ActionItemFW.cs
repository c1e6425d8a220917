/*
 * Static helpers set or read a filter wheel position. They use the extended multi-channel
 * interface when it is given and the single-wheel interface otherwise, and SetFWPos does nothing
 * when neither is given.
 */
#region

using LocalizeResource;
using typeHane = System.Collections.Generic;
using typeWelbetor = Welbetor.LS.ICM;

#endregion

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
  using Welbetor.LS.ICM.Devices.DeviceInterface;
  using Welbetor.LS.ICM.Models.ModelData.Schema;

  public class ActionItemFW : ActionItem
  {
    public static void SetFWPos(IFilterWheel deviceFW, IFilterWheelExtended deviceFWExtended, int index, int pos)
    {
      if (deviceFWExtended != null)
      {
        // The index is cast to the channel enum only on the extended path; the basic wheel takes
        // no channel, so index is ignored there.
        deviceFWExtended.SetPos((IFilterWheelCH)index, pos);
      }
      else if (deviceFW != null)
      {
        deviceFW.SetPos(pos);
      }
    }
    public static int GetFWPos(IFilterWheel deviceFW, IFilterWheelExtended deviceFWExtended, int index)
    {
      //位置判別
      int ret = 1;
      // With no device passed, no query is made and the default 1 is returned.
      if (deviceFWExtended != null)
      {
        ret = deviceFWExtended.GetPos((IFilterWheelCH)index);
      }
      else if (deviceFW != null)
      {
        ret = deviceFW.GetPos();
      }

      return ret;
    }
  }
}
