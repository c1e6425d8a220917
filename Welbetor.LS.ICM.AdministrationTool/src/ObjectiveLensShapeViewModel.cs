/*
 * Lets one lens shape entry be edited in a bound view: Diameter and Height read and write the
 * wrapped model object and raise a notification for their own name. Source must be assigned first,
 * because both properties read through it without a null check.
 */
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class ObjectiveLensShapeViewModel : ViewModelBase
    {
        ObjectiveLensShapeInfo source;

        public ObjectiveLensShapeInfo Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
            }
        }

        public decimal Diameter
        {
            get { return source.Diameter; }
            set
            {
                source.Diameter = value;
                RaisePropertyChanged("Diameter");
            }
        }
        public decimal Height
        {
            get { return source.Height; }
            set
            {
                source.Height = value;
                RaisePropertyChanged("Height");
            }
        }
    }
}
