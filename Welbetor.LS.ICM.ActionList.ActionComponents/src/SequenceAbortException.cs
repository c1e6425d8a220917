/*
 * Defines an exception whose only constructor requires both a message and an inner exception.
 */
using System;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class SequenceAbortException : Exception
    {
        public SequenceAbortException(string message, Exception innerException) : base(message,innerException)
        {
        }
    }
}
