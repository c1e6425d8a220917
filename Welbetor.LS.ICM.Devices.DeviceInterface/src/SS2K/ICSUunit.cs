namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
   /// <summary>
   /// Confocal scanner unit. SetMS sets an absolute value and SetMSPlus sets a relative one. Run
   /// and Stop start and stop the spinning.
   /// </summary>
   public interface ICSUunit
    {
        /// <summary>
        /// Aperture 掠⌠Â露▓
        /// </summary>
        /// <returns></returns>
        int GetMS();
        /// <summary>
        /// Aperture 掠Ω掠₧露ô掠ç掠蛹蜗╣´╣│╣▄
        /// </summary>
        /// <param name="ms"></param>
        void SetMS(int ms);

        /// <summary>
        /// Aperture掠Ω掠₧†╝┐ùâ┐▄
        /// </summary>
        /// <param name="msPlus"></param>
        void SetMSPlus(int msPlus);
        /// <summary>
        /// 30RPM掠┐掠ÜCSU掠ÚÁ╣│╣▄
        /// </summary>
        void Run();
        /// <summary>
        /// CSU掠ÚÁ╣│╣▄
        /// </summary>
       void Stop();
 
    }
}
