namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// UNDEFINED is -1, outside the 0-based range of the named positions.
    /// </summary>
    public enum IZMotor_Pos
    {
        ORIGIN,
        ESCAPE_FOR_REVOLVER,
        ESCAPE_FOR_SHUTDOWN,
        REVOLVER_TEACHING_POS,
        ESCAPE_FOR_STMOVE,
        FIRST,
        INCUBATOR_WARMING,
        // Positions named by the device classes of each unit (CV1k, CQV); the CQV Z motor maps them
        // to its own position numbers (the ICM's takes the positions above, its codes 0-5).
        FOCAL,
        SAMPLE_LOADER_CHANGE,
        HOME,
        WORK,
        INIT,
        SAVED1,
        SAVED2,
        SAVED3,
        SAVED4,
        UNKNOWN,
        オープン,
        劣化度取得完了位置,
        Up,
        BOTTOM,
        /// <summary>
        /// Explicit value keeps UNDEFINED apart from every declared position.
        /// </summary>
        UNDEFINED = -1,
        // Positions of their own the action components (001) name.
        Lo = 28,
        Change = 29,
        // Positions the engineering tool (019) names, of their own; no Z motor device maps them yet
        // (LENS and Cleaning: no file gives their numbers).
        VIEW = 30,
        MOUSE = 31,
        ESCAPE = 32,
        INSTRUMENT = 33,
        Obj = 34,
        LENS,
        Cleaning,
        // Near the bottom of the 10x lens (the tip-rack panel's key teaching, 019).
        ObjectiveN2,
    }

    /// <summary>
    /// Revolver device index of the first lens position (the engineering tool, 019, counts lens
    /// positions from it).
    /// </summary>
    public enum IMSRevolver_DeviceIndex
    {
        LENS1,
    }

    public interface IZMotor
    {
        IZMotor_Pos GetPos();
        void SetPos(IZMotor_Pos pos);

        int GetMove();
        void SetMove(int move);
        void SetMovePlus(int movePlus);

        int GetSpeed();
        void SetSpeed(int speed);

        int GetSpeedMin();
        void SetSpeedMin(int speedMin);

        int GetSpeedMax();
        void SetSpeedMax(int speedMax);

        int GetAcceleration();
        void SetAcceleration(int acceleration);

        int GetDeceleration();
        void SetDeceleration(int deceleration);

        int GetTeachPos(IZMotor_Pos param);
        /// <summary>
        /// Takes only the position, unlike GetTeachPos, which returns its pulse value.
        /// </summary>
        void SetTeachPos(IZMotor_Pos param);

    }
}
