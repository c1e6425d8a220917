/*
 * Pairs a method name with the parameter set it takes.
 */
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class MethodInfo
    {
        public string Name { get; set; }
        public ParameterSet ParamTypes { get; set; }
    }
}
