/*
 * Exception type that carries an optional list of messages alongside the usual single message.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class InvalidWellPlateProductException : Exception
    {
        #region Constructor
        public InvalidWellPlateProductException()
        {
        }

        public InvalidWellPlateProductException(string message)
            : base(message)
        {
        }
        #endregion

        /// <summary>
        /// Null unless whoever throws the exception assigns it.
        /// </summary>
        public List<string> Messages
        {
            get;
            set;
        }
    }
}
