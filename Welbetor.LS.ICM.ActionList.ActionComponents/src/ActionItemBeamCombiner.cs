/*
 * Switches one laser channel of the beam device on or off depending on IsStart, then reports OK.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemBeamCombiner : ActionItem
    {
        private bool isStart;
        private IBeam deviceBeam;

        public bool IsStart
        {
            get { return isStart; }
            set { isStart = value; }
        }

        public IBeam DeviceBeam
        {
            get { return deviceBeam; }
            set { deviceBeam = value; }
        }

        public int LaserChannel
        {
            get { return laserChannel; }
            set { laserChannel = value; }
        }
        /// <summary>
        /// Channel number handed to every device call; it defaults to 1.
        /// </summary>
        int laserChannel = 1; 

        /// <summary>
        /// アクションアイテムビーム
        /// </summary>
        public ActionItemBeamCombiner() { }
        /// <summary>
        /// アクションアイテムビーム
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override ExecResult Exec(int index)
        {
            try
            {
                if (isStart)
                {
                    // Start sets intensity 100 and then power 2 on laserChannel.
                    deviceBeam.SetIntensity(laserChannel, 100);
                    deviceBeam.SetPower(laserChannel, 2);
                }
                else
                {
                    deviceBeam.SetIntensity(laserChannel, 0);
                    // Intensity is zeroed either way, but power is switched off only when the
                    // device reports that it can be.
                    if (deviceBeam.CanSetPowerOFF())
                    {
                        deviceBeam.SetPower(laserChannel, 0);
                    }
                }
            }
            catch (Exception e)
            {
                // Device errors propagate out of ExecAction, so the run stops instead of entering
                // the retry states.
                throw e;
            }
            return base.Exec();
        }



    }
}
