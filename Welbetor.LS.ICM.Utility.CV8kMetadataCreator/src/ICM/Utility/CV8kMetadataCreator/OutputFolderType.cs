/*
 * Defines three output folder kinds, explicitly numbered from 0 to 2.
 */
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
    public enum OutputFolderType
    {
        Measurement = 0,
        Image = 1,
        Projection = 2
    }
}
