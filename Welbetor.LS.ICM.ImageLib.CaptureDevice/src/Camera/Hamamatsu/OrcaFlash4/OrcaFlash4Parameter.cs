using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4
{
    /// <summary>
    /// Settings file of the ORCA cameras: the common camera sections plus the feature settings.
    /// </summary>
    public class OrcaFlash4Parameter : CaptureDevice.Camera.Parameter
    {
        /// <summary>
        /// Set by the application to fill in the machine-dependent defaults of the feature settings
        /// of every new parameter (a loaded file then overrides them).
        /// </summary>
        public static Action<FeatureSettings> Initialize { get; set; }

        public FeatureSettings OrcaFeatureSettings { get; set; } = new FeatureSettings();

        public OrcaFlash4Parameter()
        {
            Initialize?.Invoke(this.OrcaFeatureSettings);
        }

        public override XElement GetElement()
        {
            var element = base.GetElement();
            element.Add(this.OrcaFeatureSettings.GetElement());
            return element;
        }

        public override void SetElement(XElement element)
        {
            base.SetElement(element);
            this.OrcaFeatureSettings.SetElement(element.Element(ICMSchemaUtil.NS + nameof(FeatureSettings)));
        }
    }
}
