using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4
{
    /// <summary>
    /// Settings file of the ORCA cameras: the common camera sections plus the feature settings.
    /// </summary>
    public class OrcaFlash4Parameter : CaptureDevice.Camera.Parameter
    {
        public FeatureSettings OrcaFeatureSettings { get; set; } = new FeatureSettings();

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
