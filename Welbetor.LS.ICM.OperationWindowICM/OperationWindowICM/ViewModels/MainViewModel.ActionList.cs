using Welbetor.LS.ICM.ActionList.ActionListMaker;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    public partial class MainViewModel
    {
        /// <summary>
        /// This stays null until assigned. Nothing here creates one.
        /// </summary>
        public ActionListMaker ActionListMaker { get; set; }
    }
}
