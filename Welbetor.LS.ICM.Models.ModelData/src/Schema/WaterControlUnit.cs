// Written for the build (no part holds them): the values WaterSupplierInfo gives to the int
// members Unit and Route of WaterControlParameter, numbered in the order they are listed there.
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>WaterControlParameter.Unit の値</summary>
    public static class WaterControlUnitType
    {
        public const int Syringe = 0;
        public const int Chamber = 1;
    }

    /// <summary>WaterControlParameter.Route の値</summary>
    public static class WaterControlUnitRouteMode
    {
        public const int WithBubbles = 0;
        public const int WithoutBubbles = 1;
    }
}
