/*
 * Builds metadata query strings by joining a container path to a tag selector. GetQuery uses
 * QueryPath when it is set; otherwise it uses GetPath, which PMDGPS overrides to select the gps
 * directory instead of exif.
 */
namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class PMD
    {
        public string FieldName { get; internal set; }
        public int TagID { get; internal set; }
        public EIFDType Type { get; internal set; }
        public string Count { get; internal set; }
        public string Description { get; internal set; }

        public string QueryPath { get; internal set; }
        public string Query => GetQuery(EImgType.TIFF);

        public enum EImgType { TIFF, Jpeg }
        public string GetQuery(EImgType typ = EImgType.TIFF)
        {
            string path = QueryPath;
            // For example, TagID 5 with no QueryPath gives /ifd/exif:{uint=5} for TIFF and
            // /app1/ifd/exif:{uint=5} for Jpeg.
            if (path == null)
                path = GetPath(typ);
            var tagB = "{uint=" + TagID.ToString() + "}";
            return path + ":" + tagB;
        }

        protected virtual string GetPath(EImgType typ) 
            => $"{(typ == EImgType.Jpeg ? "/app1" : "")}/ifd/exif";
        public override string ToString() => GetQuery(EImgType.TIFF);
    }

    public class PMDSystem : PMD { }

    public class PMDGPS : PMD
    {
        protected override string GetPath(EImgType typ)
            => $"{(typ == EImgType.Jpeg ? "/app1" : "")}/ifd/gps";
    }
    public class PMDImage : PMD { }
    public class PMDPhoto : PMD { }
}
