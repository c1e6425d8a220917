using System;

namespace Welbetor.LS.ICM.IRobotService
{
    /// <summary>
    /// One command on the device's queue, as GetStatus reports it in subStates.
    /// </summary>
    public struct CommandDescription
    {
        public string commandName;

        public Substate currentState;

        public int dataWaiting;

        public int queuePosition;

        public int requestID;

        public DateTime startedAt;
    }
}
