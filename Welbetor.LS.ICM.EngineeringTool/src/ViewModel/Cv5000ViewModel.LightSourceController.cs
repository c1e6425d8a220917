/*
 * Holds view state for one radio-button choice, such as a light source or an objective lens, with
 * a selection flag that raises change notification. LensRadioButtonData builds its display name
 * from a prefix and the lens product name, and raises Name again whenever either part changes.
 */
using GalaSoft.MvvmLight;
using System;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class RadioButtonData : ViewModelBase
    {
        public Type Type { get; set; }
        public virtual string Name { get; set; }
        public virtual ObjectiveLens ObjectiveLens { get; set; }
        public virtual int Index { get; set; }

        public System.Windows.Input.ICommand Command { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }

    public class LensRadioButtonData : RadioButtonData
    {
        private string namePrefix;

        /// <summary>
        /// Also raises LensName and Name, because both are computed from the lens.
        /// </summary>
        public override ObjectiveLens ObjectiveLens
        {
            get
            {
                return base.ObjectiveLens;
            }
            set
            {
                base.ObjectiveLens = value;
                RaisePropertyChanged("ObjectiveLens");
                RaisePropertyChanged("LensName");
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// Only the getter is overridden. Assigning Name still uses the inherited setter, but this
        /// getter ignores the stored value and returns, for example, "Left : No Lens".
        /// </summary>
        public override string Name
        {
            get
            {
                return NamePrefix + " : " + LensName;
            }
        }
        public string LensName
        {
            get
            {
                if (this.ObjectiveLens == null)
                {
                    return "No Lens";
                }

                return this.ObjectiveLens.ProductInformation.Name;
            }
        }
        public string NamePrefix
        {
            get { return namePrefix; }
            set
            {
                namePrefix = value;
                RaisePropertyChanged("NamePrefix");
                RaisePropertyChanged("Name");
            }
        }

    }
}
