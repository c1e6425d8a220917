/*
 * Declares two delegate types: one passes a selected item to a listener, and one passes a dialog's
 * close result.
 */
namespace Welbetor.LS.ICM.AdministrationTool
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using Welbetor.LS.ICM.Models.ModelData.Schema;

    public delegate void ChangeSelectedItemHandler(object selectedItem);

    public delegate void CloseWindowHandler(bool result);
}
