using System;
using System.Collections.Generic;

using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public partial class SS2kTipRackViewModel
    {
        // ver 1.2.0
        #region " Laser sensor ranage check "

        /// <summary>
        /// Scans the range around the current dispenser position in which the laser sensor sees the
        /// tip: X is stepped by offsetX to the minus side and then to the plus side (each side up to
        /// loopCountX steps, until the sensor no longer sees the tip), and Y likewise. The dispenser
        /// goes back to its start position after each side, and waits waitTime ms after every step
        /// before the sensor is read. Item1 holds the X samples, Item2 the Y samples.
        /// </summary>
        private Tuple<List<SensorRangeCheckResult>, List<SensorRangeCheckResult>> TestTipSearchRangeXY(int loopCountX, int loopCountY, int offsetX, int offsetY, int waitTime)
        {
            var dispenserX = this.HandlingDeviceManager.DispenserX;
            var dispenserY = this.HandlingDeviceManager.DispenserY;
            int startX = dispenserX.GetMove();
            int startY = dispenserY.GetMove();

            // One axis: to the minus side, back to the start, to the plus side, back to the start.
            Func<IMotorDriver, int, int, int, List<SensorRangeCheckResult>> scanAxis = (axis, start, loopCount, offset) =>
            {
                Action<int> move = (pulse) =>
                {
                    axis.SetMovePlus(pulse);
                    System.Threading.Thread.Sleep(waitTime);
                };
                var result = this.TestTipSearchRange(loopCount, -offset, move);
                axis.SetMove(start);
                result.AddRange(this.TestTipSearchRange(loopCount, offset, move));
                axis.SetMove(start);
                return result;
            };

            var resultX = scanAxis(dispenserX, startX, loopCountX, offsetX);
            var resultY = scanAxis(dispenserY, startY, loopCountY, offsetY);

            return new Tuple<List<SensorRangeCheckResult>, List<SensorRangeCheckResult>>(resultX, resultY);
        }

        #endregion
    }
}
