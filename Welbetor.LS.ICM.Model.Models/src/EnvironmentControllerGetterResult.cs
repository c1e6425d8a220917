/*
 * Result of a controller lookup: the chosen controller, a message, and flags that mark the error
 * or warning fallback paths.
 */
using Welbetor.LS.ICM.Model.Models.ECParam;

namespace Welbetor.LS.ICM.Model.Models
{
    public class EnvironmentControllerGetterResult
    {
        public EnvironmentController Controller { get; set; }
        public string Message { get; set; }
        public bool HasError { get; set; }
        public bool HasWarning { get; set; }
    }
}
