namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    /// <summary>
    /// One progress report of a post-process or recording step, handed to the progress view.
    /// Written from its senders (CellPathfinderController, CVPostprocessController, the prediction
    /// autofocus action); counts left null are not shown.
    /// </summary>
    public class ProgressValue
    {
        public string Status { get; set; }

        public string SubStatus { get; set; }

        public bool JobMessageVisibility { get; set; }

        public string JobMessage { get; set; }

        public bool RemainingTimeVisibility { get; set; }

        public bool RetainImageVisibility { get; set; }

        public int? MaxJobCount { get; set; }

        public int? CompletedJobCount { get; set; }
    }
}
