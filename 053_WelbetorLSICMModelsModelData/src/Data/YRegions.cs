// PROPOSAL from the 038-ICM helper for 053 (Welbetor.LS.ICM.Models.ModelData) — not placed in the repo.
// Written from the callers (038 OcvImageDataIO.ConvertYRegions, 053 FilteredImage.LabelData, 053 RegionData.Region):
// only the members they use.
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    /// <summary>The regions of one object kind of an image stack, one YRegion per object.</summary>
    public class YRegions : List<YRegion>
    {
        public string ObjectName { get; set; }
        public string ObjectDataName { get; set; }
        public string TableName { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int NumImages { get; set; }
        public RegionType Type { get; set; }
        public int Ch { get; set; }
        public ZTargetType ZTarget { get; set; }
        public LinkTrees LinkTrees { get; set; }
    }

    /// <summary>One object: its label, data ID, links and one Outline per Z slice.</summary>
    public class YRegion
    {
        public uint Label { get; set; }
        public int ObjectDataID { get; set; }
        public bool IsLinked { get; set; }
        public LabelInfo ParentLabel { get; set; }
        public List<LabelInfo> ChannelLink { get; set; }
        public List<Outline> ObjectOutline { get; } = new List<Outline>();
    }
}
