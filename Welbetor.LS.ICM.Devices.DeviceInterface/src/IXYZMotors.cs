/*
 * Moves the X, Y and Z axes together; getters return List<int>, and ch defaults to 1 for every
 * member except SetMovePlus and the teaching pair.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    public interface IXYZMotors
    {
        List<int> GetPos(int ch=1);
        void SetPos(IStage_Pos xPos, IStage_Pos yPos, IZMotor_Pos zPos, int ch=1);

        List<int> GetMove(int ch=1);
        void SetMove(int xPulse, int yPulse, int zPulse, int ch=1);
        /// <summary>
        /// Unlike SetMove, ch has no default here, so callers must pass the channel.
        /// </summary>
        void SetMovePlus(int xPulse, int yPulse, int zPulse, int ch);

        List<int> GetSpeed(int ch=1);
        void SetSpeed(MotorSpeed xSpeed, MotorSpeed ySpeed, MotorSpeed zSpeed, int ch=1);

        /// <summary>
        /// Takes the three positions as arguments and also returns a list.
        /// </summary>
        List<int> GetTeachingPos(int ch, int xPos, int yPos, int zPos);
        void SetTeachingPos(int ch, int xPos, int yPos, int zPos);
    }
}
