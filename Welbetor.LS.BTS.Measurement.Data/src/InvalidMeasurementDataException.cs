/*
 * Exception for invalid measurement data that carries one message plus a Messages list, which
 * stays null unless assigned after construction.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class InvalidMeasurementDataException : Exception
    {
        public InvalidMeasurementDataException()
        {
        }

        public InvalidMeasurementDataException(string message)
            : base(message)
        {
        }

        public List<string> Messages { get; set; }
    }
}
