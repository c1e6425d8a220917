/*
 * Moves the top-stage heater: the enum names Origin, Pos1 and Pos2 as 0 to 2, while the interface
 * passes position, speed, move and teaching values as ints.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.ICM
{
    public enum ETopStageHeaterPosNum
    {
        Origin = 0x0,
        Pos1 = 0x1,
        Pos2 = 0x2
    }

    public interface ITopStageHeater
    {
        int GetPos();
        void SetPos(int pos);

        int GetSpeed();
        void SetSpeed(int speed);

        int GetMove();
        void SetMove(int move);
        void SetMovePlus(int movePlus);

        int GetTeachingPos();
        void SetTeachingPos(int pos);
    }
}
