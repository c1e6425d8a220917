namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Values are explicit and have gaps (9 to 16, 20 to 62), so they must not be treated as a
    /// contiguous index.
    /// </summary>
    public enum ObjType
    {
        Uninitialized = 0,
        PLAPON2X =1,
        UPLXAPO4X =2,
        UPLXAPO10X =3,
        UPLXAPO20X =4,
        UPLXAPO40X =5,
        UPLFLN60X =6,
        LUCPLFLN20X =7,
        LUCPLFLN40X =8,
        PAL_20_W_LANNOVEX = 17,
        PAL_40_W_LANNOVEX = 18,
        UPLSAP60XW = 19,
        /// <summary>
        /// Nothing sits at 63, away from every lens value.
        /// </summary>
        Nothing = 63,
    }

    /// <summary>
    /// Codes start at 1; no colour uses 0.
    /// </summary>
    public enum IndicatorColor
    {
        None = 0x00,
        White = 0x01,
        Yellow = 0x02,
        Red = 0x03,
        Green = 0x04,
        Blue = 0x05,
        Orange = 0x06,
        // Measuring is the colour the instrument model (044) shows while the measurement software runs
        // the indicator; no file gives its code, so it has one of its own.
        Measuring = 0x07,
    }

    /// <summary>
    /// Off is 0; the blink patterns are listed by code, not by rate.
    /// </summary>
    public enum IndicatorPattern
    {
        Off = 0x00,
        On = 0x01,
        Blink05 = 0x02,
        Blink2 = 0x03,
        Blink025 = 0x04,
        Blink1 = 0x05,
    }

    public enum OpenClose
    {
        CLOSE,
        OPEN
    }

    public enum MotorSpeed
    {
        Origin,
        Low,
        Middle,
        Fast,
        // The engineering tool's (019) speed of its own (the fifth).
        SPEED_5,
    }

    public enum MotorCoff
    {
        CurrentOn,
        CurrentOff,
    }

    /// <summary>
    /// Negative values are fault states; values of 0 and above follow the normal lifecycle.
    /// </summary>
    public enum SystemState
    {
        Uninitialized_Emergency = -2,
        Warning = -1,
        Uninitialized = 0,
        Initializing = 1,
        Idle = 2,
        Busy = 3,
        State_InCalculation = 4,
        // The incubator door is open or moving (011 LoaderICM).
        IncubatorDoor = 5,
    }

    public enum OnOff
    {
        OFF,
        ON,
    }

    public enum ObjOffset
    {
        X = 1,
        Y,
        Z,
    }

    public enum ThermoSensorStatus
    {
        OK = 0,
        Error = -1,
        Alarm = -4,
        /// <summary>
        /// UnKnown is 9999, away from the error codes, which are 0 or negative.
        /// </summary>
        UnKnown = 9999,
    }
}
