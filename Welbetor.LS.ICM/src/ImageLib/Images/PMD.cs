/*
 * Describes one image metadata tag and turns it into a query string of the form path:{uint=TagID}.
 * The path comes from QueryPath when set, otherwise from GetPath, which subclasses override to
 * pick the IFD block and which gains an /app1 prefix for JPEG.
 */
using System;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class PMD
    {
        public enum EImgType
        {
            TIFF,
            Jpeg
        }

        public string FieldName { get; internal set; }
        public int TagID { get; internal set; }
        public EIFDType Type { get; internal set; }
        public string Count { get; internal set; }
        public string Description { get; internal set; }
        public string QueryPath { get; internal set; }

        public string Query
        {
            get
            {
                return GetQuery(EImgType.TIFF);
            }
        }

        /// <summary>
        /// Example: TagID 306 with no QueryPath gives /ifd/exif:{uint=306} for TIFF and
        /// /app1/ifd/exif:{uint=306} for JPEG.
        /// </summary>
        public string GetQuery(EImgType typ = EImgType.TIFF)
        {
            // A set QueryPath wins over the computed path and is used unchanged for both image
            // types.
            string path = QueryPath ?? GetPath(typ);
            string specifier = "{uint=" + TagID.ToString() + "}";
            return path + ":" + specifier;
        }

        protected virtual string GetPath(EImgType typ)
        {
            return (typ == EImgType.Jpeg ? "/app1" : "") + "/ifd/exif";
        }

        public override string ToString()
        {
            return GetQuery(EImgType.TIFF);
        }
    }

    /// <summary>
    /// PMDSystem, PMDImage and PMDPhoto keep the base exif path.
    /// </summary>
    public class PMDSystem : PMD { }
    public class PMDGPS : PMD
    {
        /// <summary>
        /// Same scheme as the base but pointing at the GPS block, e.g. TagID 2 for JPEG gives
        /// /app1/ifd/gps:{uint=2}.
        /// </summary>
        protected override string GetPath(EImgType typ)
        {
            return (typ == EImgType.Jpeg ? "/app1" : "") + "/ifd/gps";
        }
    }
    public class PMDImage : PMD { }
    public class PMDPhoto : PMD { }

}
