/*
 * Wraps an AnalysisResult for display. It derives a status string and an error-icon flag from
 * ResultInfo.Result. The Result setter raises notifications for both derived properties, so
 * bindings refresh together.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisResultViewModel : ViewModelBase
    {

        private AnalysisResult result;

        public AnalysisResult Result
        {
            get { return result; }
            set
            {
                result = value;
                RaisePropertyChanged("Result");
                RaisePropertyChanged("ResultStatus");
                RaisePropertyChanged("IsShowResultErrorIcon");
            }
        }

        public string ResultStatus
        {
            get
            {
                if (result == null)
                {
                    return null;
                }
                else
                {
                    var result = Result.ResultInfo.Result;
                    // None is shown as Failed. For example, None gives "Failed" and Success gives
                    // "Success". Any other value uses its own name.
                    return result == ResultType.None ? ResultType.Failed.ToString() : result.ToString();
                }
            }
        }



        public bool IsShowResultErrorIcon
        {
            get
            {
                if (result == null)
                {
                    return false;
                }
                else
                {
                    // Every outcome other than Success, including None, shows the error icon. A
                    // null result hides it.
                    return Result.ResultInfo.Result != ResultType.Success;
                }
            }
        }



        public void Initialize(AnalysisResult result)
        {
            Result = result;
        }
    }
}
