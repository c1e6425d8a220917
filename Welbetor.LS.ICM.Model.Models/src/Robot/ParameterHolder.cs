/*
 * Holds the typed values of the robot parameters, each paired with its Parameter descriptor, and
 * gathers the descriptors into one ParameterSet.
 */
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    /// <summary>
    /// Item and Value are separate public fields, and nothing here keeps them in step.
    /// </summary>
    public class GenericParameter<T>
    {
        public Parameter Item;
        public T Value;
    }

    public class ParameterHolder
    {
        public ParameterSet AllParameters
        {
            // A new ParameterSet and a new array are built on each read, in this fixed order. An
            // Item not yet assigned appears as a null entry, and a field added below shows up here
            // only if it is also listed. If the set goes to ParamInfoChecker.CheckParameter, each
            // null entry still counts toward the total, so the check fails.
            get
            {
                var set = new ParameterSet();
                set.Parameter = new[]
                {
                    outputpath.Item,
                    plateid.Item,
                    plateid_addpath.Item,
                    foldersuffix.Item,
                    file_move_action.Item,
                    folder_destination.Item,
                    synchronization_waiting.Item,
                    protocolname.Item,
                    fieldnumber.Item,
                    wellnumber.Item,
                    channelnumber.Item,

                    StartProgram_fileName.Item,
                    StartProgram_argments.Item,
                    StartProgram_createNoWindow.Item,
                    StartProgram_waitForExit.Item
                };
                return set;
            }
        }

        public GenericParameter<string> outputpath = new GenericParameter<string>();
        public GenericParameter<string> plateid = new GenericParameter<string>();

        public GenericParameter<bool> plateid_addpath = new GenericParameter<bool>();
        public GenericParameter<string> foldersuffix = new GenericParameter<string>();
        public GenericParameter<string> file_move_action = new GenericParameter<string>();
        public GenericParameter<string> folder_destination = new GenericParameter<string>();
        public GenericParameter<bool> synchronization_waiting = new GenericParameter<bool>();

        public GenericParameter<string> protocolname = new GenericParameter<string>();
        public GenericParameter<int> fieldnumber = new GenericParameter<int>();
        public GenericParameter<int> wellnumber = new GenericParameter<int>();
        public GenericParameter<int> channelnumber = new GenericParameter<int>();

        public GenericParameter<string> StartProgram_fileName = new GenericParameter<string>();
        public GenericParameter<string> StartProgram_argments = new GenericParameter<string>();
        public GenericParameter<bool> StartProgram_createNoWindow = new GenericParameter<bool>();
        public GenericParameter<bool> StartProgram_waitForExit = new GenericParameter<bool>();
    }
}
