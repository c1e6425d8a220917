/*
 * Temperature inspection outcomes; OK is zero and the other codes run from one to five.
 */
using System;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public enum TemperatureInspectionResult
    {
        OK = 0,
        NG_FIRST = 1,
        NG_SECOND = 2,
        Exception = 3,
        Error = 4,
        UserStop = 5
    }
}
