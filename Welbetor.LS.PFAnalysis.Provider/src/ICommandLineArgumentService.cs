using System.ServiceModel;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
	/// <summary>
	/// Define the service which users can send command line argument to application.
	/// </summary>
	[ServiceContract]
	public interface ICommandLineArgumentService
	{
		/// <summary>
		/// Send argsources to the application.
		/// </summary>
		/// <param name="args">The args.</param>
		[OperationContract]
		SendArgsResult SendArgs(string[] args);
	}
}
