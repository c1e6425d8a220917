using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Model.Models.Function;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// Sequence step that hands its device and light-source settings to LightSourceInitializer and
    /// initialises every light source in one call.
    /// </summary>
    public class ActionItemLightSourceInitializer : ActionItem
    {
        private LightSourceList lightSourceList;

        public bool HasLaserEnhancement { get; set; }

        public bool IsStart { get; set; }

        /// <summary>
        /// Gets or sets the DeviceUtility property.
        /// </summary>
        public IUtility DeviceUtility { get; set; }

        /// <summary>
        /// Gets or sets the DeviceBeam property.
        /// </summary>
        public IBeam DeviceBeam { get; set; }

        /// <summary>
        /// Gets or sets the DeviceBF property.
        /// </summary>
        public IBrightField DeviceBF { get; set; }

        /// <summary>
        /// Gets or sets LightSourceList that is the collection of LightSource class.
        /// </summary>
        public LightSourceList LightSourceList
        {
            get
            {
                return this.lightSourceList;
            }
            set
            {
                this.lightSourceList = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionItemLightSourceInitializer()
        {
        }

        /// <summary>
        /// Execution processing.
        /// </summary>
        /// <param name="index">Execution order.</param>
        /// <returns>ExecResult</returns>
        public override ExecResult Exec(int index)
        {
            try
            {
                // A new initializer is built on each Exec, so any change made to these properties
                // between runs is used on the next run.
                LightSourceInitializer lightsourceInitializer = new LightSourceInitializer()
                {
                    DeviceBeam = this.DeviceBeam,
                    DeviceBF = this.DeviceBF,
                    DeviceUtility = this.DeviceUtility,
                    LightSourceList = this.LightSourceList,
                    HasLaserEnhancement = this.HasLaserEnhancement,
                    IsStart = this.IsStart
                };
                lightsourceInitializer.InitializeAllLightSource();
            }
            catch (System.Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace to this line, so logs show
                // this method as the origin of the failure.
                throw ex;
            }
            return base.Exec();
        }
    }
}
