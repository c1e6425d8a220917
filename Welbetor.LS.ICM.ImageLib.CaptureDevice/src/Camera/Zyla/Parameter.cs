using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla
{
    /// <summary>
    /// Settings file of the Zyla camera: the common camera sections plus the Andor feature
    /// settings.
    /// </summary>
    public class Parameter : CaptureDevice.Camera.Parameter
    {
        private static readonly ParameterParser<Parameter> parser = new ParameterParser<Parameter>();

        public FeatureSettings FeatureSettings { get; set; } = new FeatureSettings();

        internal static Parameter Initialize(CameraParameter param)
        {
            return parser.Initialize(param);
        }

        public override XElement GetElement()
        {
            var element = base.GetElement();
            // The feature settings go in after the base sections; SetElement finds them by the
            // name FeatureSettings in the ICMSchemaUtil namespace.
            element.Add(this.FeatureSettings.GetElement());
            return element;
        }

        public override void SetElement(XElement element)
        {
            base.SetElement(element);
            // Without that child element, XElement.Element returns null, and that null is what
            // FeatureSettings.SetElement gets.
            this.FeatureSettings.SetElement(element.Element(ICMSchemaUtil.NS + nameof(FeatureSettings)));
        }
    }
}
