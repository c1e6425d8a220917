 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Bright field light source. It has a power switch and an integer intensity.
    /// </summary>
    public interface IBrightFieldSS2K
    {
        /// <summary>
        /// ÿ´ÿ‗îÿ‗²ÿ‗óüÌá╦
        /// </summary>
        /// <returns></returns>
        OnOff GetPower();
        /// <summary>
        /// ÿ∞ÿ¯ÿ¶󂡥¸îÿÀìßáú
        /// </summary>
        /// <returns></returns>
        void SetPower(OnOff onOff);
        /// <summary>
        /// ÿ‗≤ÿÈ´áÌ掠âÅª
        /// </summary>
        /// <returns></returns>
        int GetIntensity();
        /// <summary>
        /// ÿ‗≤ÿÈ´áÌ掠┐ƒ
        /// </summary>
        /// <param name="intensity"></param>
        void SetIntensity(int intensity);
        
    }
}
