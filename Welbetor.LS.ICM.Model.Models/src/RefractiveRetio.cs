/*
 * Exposes absolute refractive index differences for three media pairs (air and glass, water and
 * air, silicone oil and glass) as float fields computed per instance.
 */
using System;

using Welbetor.LS.ICM.Models.ModelData;

namespace Welbetor.LS.ICM.Model.Models
{
    public class RefractiveRetio
    {
        public readonly float Air_Glass = (float)Math.Abs(RefractiveIndexes.Air - RefractiveIndexes.Glass);
        public readonly float Water_Air = (float)Math.Abs(RefractiveIndexes.Water - RefractiveIndexes.Air);
        public readonly float Silicone_Glass = (float)Math.Abs(RefractiveIndexes.SiliconeOil - RefractiveIndexes.Glass);
    }
}
