/*
 * Lets one correction collar position be edited in a bound view: each property reads and writes
 * the wrapped model object and raises a change notification for its own name. Source must be set
 * before Rotation or CoverGlassThickness is used, because both read through it without a null
 * check.
 */
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class CorrectionCollarPositionViewModelViewModel : ViewModelBase
    {
        CorrectionCollarPosition source;


        public CorrectionCollarPosition Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
            }
        }

        public decimal Rotation
        {
            get { return source.Rotation; }
            set
            {
                source.Rotation = value;
                RaisePropertyChanged("Rotation");
            }
        }
        public decimal CoverGlassThickness
        {
            get { return source.CoverGlassThickness; }
            set
            {
                source.CoverGlassThickness = value;
                RaisePropertyChanged("CoverGlassThickness");
            }
        }
    }
}
