/*
 * Holds the wait settings for AF, XY and Z moves; GenDefault returns a new instance, which leaves
 * AFMoveWait at 0 and the other two at 50.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    using System.Xml.Serialization;
    using System.Xml.Schema;

    using Welbetor.LS.ICM.Util;


    public class VibrationCountermeasure : ElementsConvertible
    {
        public int AFMoveWait { get; set; }
        public int XYMoveWait { get; set; } = 50;
        public int ZMoveWait { get; set; } = 50;

        public static VibrationCountermeasure GenDefault()
        {
            return new VibrationCountermeasure();
        }
    }
}
