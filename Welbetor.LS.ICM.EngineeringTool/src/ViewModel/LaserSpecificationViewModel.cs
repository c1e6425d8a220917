/*
 * Wraps a laser specification model object so WPF views can bind to and edit it. Each forwarding
 * property reads and writes the wrapped object and raises a change notification. GenDefault builds
 * one wrapper per model item and sets the shared shading-check flag on all of them. Source must be
 * set before any forwarding property is used.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
//using Welbetor.LS.ICM.Util.Common;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class LaserSpecificationViewModel : ViewModelBase
    {
        #region property
        private Welbetor.LS.ICM.Models.ModelData.Schema.LaserSpecification source;

        public Welbetor.LS.ICM.Models.ModelData.Schema.LaserSpecification Source
        {
            get => source;
            set { source = value; RaisePropertyChanged(); }
        }

        private bool isCheckingToleranceShading;

        public bool IsCheckingToleranceShading
        {
            get => isCheckingToleranceShading;
            set { isCheckingToleranceShading = value; RaisePropertyChanged("Source"); }
        }

        #endregion

        #region method

        /// <summary>
        /// The light source index
        /// </summary>
        public int LightSourceIndex
        {
            // Dereferences source directly, so reading or writing this before Source is assigned
            // throws a NullReferenceException.
            get => source.LightSourceIndex;
            set { source.LightSourceIndex = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The target name
        /// </summary>
        public string Name
        {
            get => source.Name;
            set { source.Name = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The tolerance beam center
        /// </summary>
        public double? ToleranceBeamCenter
        {
            get => source.ToleranceBeamCenter;
            set { source.ToleranceBeamCenter = value; RaisePropertyChanged(); }
        }

        public double? ToleranceShading
        {
            // The stored value is hidden while the flag is off, not cleared: with 0.5 stored and
            // the flag false, this reads null.
            get => IsCheckingToleranceShading ? source.ToleranceShading : null;
            // Writes to the model whatever the flag is, so a value set while hidden is kept.
            set { source.ToleranceShading = value; RaisePropertyChanged(); }
        }


        #endregion

        #region static method

        /// <summary>
        /// An empty list yields an empty collection; a null list throws when the foreach starts.
        /// </summary>
        public static ObservableCollection<LaserSpecificationViewModel> GenDefault(List<Models.ModelData.Schema.LaserSpecification> sourceList, bool isCheckingToleranceShading)
        {
            var result = new ObservableCollection<LaserSpecificationViewModel>();

            foreach (var s in sourceList)
            {
                // The initializer assigns Source before the flag, so source is already set when
                // the flag's notification fires.
                LaserSpecificationViewModel vm = new LaserSpecificationViewModel()
                {
                    Source = s,
                    IsCheckingToleranceShading = isCheckingToleranceShading,
                };
                result.Add(vm);
            }

            return result;
        }

        #endregion
    }
}
