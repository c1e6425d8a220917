/*
 * Declares a class with only an empty parameterless constructor.
 */
namespace Welbetor.LS.ICM.ImageLib.Images {
    public class MapPngWriter {
        public MapPngWriter() {
        }
    }
}
