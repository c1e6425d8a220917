 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Measurement mode codes sent to the sensor. Each value is the raw code, from zero to seven.
    /// </summary>
    public enum LaserSensorMeasurementMode : int
    {   //Edge Control
        EdgeControl = 0x00,
        //Outer Rdiameter
        OuterDiameter = 0x01,
        //Inner Diameter
        InnerDiameter = 0x02,
        //Glass Edge
        GlassEdge = 0x03,
        //Pin
        Pin = 0x04,
        //Pin Interval
        PinInterval = 0x05,
        //CHK Pin
        CheckPinDiameter = 0x06,
        //Edge Interval
        EdgeInterval = 0x07,
    }
}
