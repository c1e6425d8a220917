/*
 * Reads and writes a unit's configuration and identity: serial number, product ID, board revision,
 * ports, DM and BA names, AF and BFI types and thresholds, cameras, lasers, motors, objective
 * lenses and stage incubator, mostly as Get/Set pairs. A few members are read-only status such as
 * system version, firmware build time, interlock and component init, and two helpers classify a
 * laser type number.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// OFF is 0 and ON is 1, the same values as OnOff.
    /// </summary>
    public enum IUtility_DevicePower
    {
        OFF,
        ON
    }

    public interface IUtility
    {
        void LoadInit();
        void LoadMemory();
        void SaveMemory();

        void SetSn(string param);
        string GetSn();

        void SetProductID(string param);
        string GetProductID();

        void SetBoardRev(string param);
        string GetBoardRev();

        void SetInitMS(int param);
        int GetInitMS();

        /// <summary>
        /// From here most settings take an int ch first, which selects the port, camera, laser,
        /// motor or lens the value belongs to.
        /// </summary>
        void SetPortType(int ch, int param);
        int GetPortType(int ch);

        void SetDmName(int ch, string param);
        string GetDmName(int ch);

        void SetBaName(int ch, string param);
        string GetBaName(int ch);

        void SetAfType(int param);
        int GetAfType();

        void SetBfiType(int param);
        int GetBfiType();

        void SetBfiThreshH(int param);
        int GetBfiThreshH();

        void SetBfiThreshL(int param);
        int GetBfiThreshL();

        void SetCameraType(int ch, int param);
        int GetCameraType(int ch);

        void SetCameraSn(int ch, string param);
        string GetCameraSn(int ch);

        void SetLaserType(int ch, int param);
        int GetLaserType(int ch);

        void SetLaserSn(int ch, string param);
        string GetLaserSn(int ch);

        void SetLaserThreshH(int ch, int param);
        int GetLaserThreshH(int ch);

        void SetLaserThreshL(int ch, int param);
        int GetLaserThreshL(int ch);

        void SetMotorExist(int ch, int param);
        int GetMotorExist(int ch);

        void SetMotorInitPos(int ch, int param);
        int GetMotorInitPos(int ch);

        void SetMotorInitSpeed(int ch, int param);
        int GetMotorInitSpeed(int ch);

        /// <summary>
        /// The only setting with a second index: a pulse count is kept per motor channel and per
        /// position number, and GetMotorPosPulse reads it back by the same two keys.
        /// </summary>
        void SetMotorPosPulse(int ch, int pos, int pulse);
        int GetMotorPosPulse(int ch, int pos);

        void SetObjLensName(int ch, string param);
        string GetObjLensName(int ch);

        void SetObjLensSn(int ch, string param);
        string GetObjLensSn(int ch);

        void SetObjLensMag(int ch, int param);
        int GetObjLensMag(int ch);

        void SetObjLensHeaterType(int ch, int param);
        int GetObjLensHeaterType(int ch);

        void SetObjLensCringType(int ch, int param);
        int GetObjLensCringType(int ch);

        void SetObjLensOffsetX(int ch, int param);
        int GetObjLensOffsetX(int ch);

        void SetObjLensOffsetY(int ch, int param);
        int GetObjLensOffsetY(int ch);

        void SetObjLensObsPlus(int ch, int param);
        int GetObjLensObsPlus(int ch);

        /// <summary>
        /// The lens PT100R and PID values are floats; the other lens settings are ints or strings.
        /// </summary>
        void SetObjLensPT100R(int ch, float param);
        float GetObjLensPT100R(int ch);

        void SetObjLensPID_P(int ch, float param);
        float GetObjLensPID_P(int ch);

        void SetObjLensPID_I(int ch, float param);
        float GetObjLensPID_I(int ch);

        void SetObjLensPID_D(int ch, float param);
        float GetObjLensPID_D(int ch);

        /// <summary>
        /// The stage incubator's type and serial number are single values, while its PT100R and PID
        /// settings take a channel.
        /// </summary>
        void SetStageIncubatorType(int param);
        int GetStageIncubatorType();

        void SetStageIncubatorSn(string param);
        string GetStageIncubatorSn();

        void SetStageIncubatorPT100R(int ch, float param);
        float GetStageIncubatorPT100R(int ch);

        void SetStageIncubatorPID_P(int ch, float param);
        float GetStageIncubatorPID_P(int ch);

        void SetStageIncubatorPID_I(int ch, float param);
        float GetStageIncubatorPID_I(int ch);

        void SetStageIncubatorPID_D(int ch, float param);
        float GetStageIncubatorPID_D(int ch);

        string GetSystemVersion();
        string GetFirmBuildTime();

        /// <summary>
        /// Status comes back as plain ints; GetInterlock and GetCompInit have no setter, and
        /// SetEnableInit has no getter.
        /// </summary>
        int GetInterlock();
        int GetCompInit();
        void SetEnableInit(int param);
        int GetSafeMode();
        void SetSafeMode(int param);
        int GetTCUnitExist();
        void SetTCUnitExist(int param);
        /// <summary>
        /// Door lock is the one typed status here, using DoorLock rather than an int.
        /// </summary>
        DoorLock GetIsDoorLocked();
        void SetIsDoorLocked(DoorLock param);

        float GetStageIncubatorOffset_degree();
        void SetStageIncubatorOffset_degree(float ag1);

        int GetStageIncubatorTempTableType();
        void SetStageIncubatorTempTableType(int ag1);

        int GetStageIncubatorEnvironmentType();
        void SetStageIncubatorEnvironmentType(int ag1);

        int GetStageIncubatorFanON();
        void SetStageIncubatorFanON(int ag1);


        /// <summary>
        /// Both take a laser type number as an int, the same type GetLaserType returns, and answer
        /// with a bool.
        /// </summary>
        bool IsLegacyTypeLaser(int laserTypeNo);
        bool IsLaserNone(int laserTypeNo);

        void SetINT(int val);
        /// <summary>
        /// The only member with a timeout argument, in milliseconds going by its name; SetINT takes
        /// a value instead.
        /// </summary>
        int GetINT(int timeout_ms);
    }
}
