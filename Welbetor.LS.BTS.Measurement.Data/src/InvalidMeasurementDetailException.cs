using System;
using System.Collections.Generic;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Occurs when the XML contents is not valid.
	/// </summary>
	public class InvalidMeasurementDetailException : Exception
	{
		/// <summary>
		/// Initialize a new instance of the InvalidMeasurementDetailException class.
		/// </summary>
		public InvalidMeasurementDetailException()
			: base()
		{

		}

		/// <summary>
		/// Initialize a new instance of the InvalidMeasurementDetailException class.
		/// </summary>
		/// <param name="message">
		/// An error message of this exception.
		/// </param>
		public InvalidMeasurementDetailException(string message)
			: base(message)
		{

		}

		/// <summary>
		/// Gets the list of validation messages.
		/// </summary>
		public List<string> Messages
		{
			get;
			set;
		}
	}
}
