/*
 * Holds the training object size in micrometres, with its bounds and decimal places, plus three
 * factor settings (detect, split and split in Z), each with a minimum, maximum, value and decimal
 * places. Every setter raises a change notification so views can bind to it. Callers seed the
 * values through the two Initialize methods, which read tuples laid out as (min, max, value,
 * decimal places). The size can also come from the training-settings provider, a fixed value, a
 * rounded float, or a modal dialog opened by EditObjectSizeCommand. Micrometres become pixels
 * through the pixel size of the currently viewed measurement and the edited protocol's channel
 * setting.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class TrainSettingObjectSizeViewModel : ViewModelBase
    {
        /// <summary>
        /// Goes through AppProvider.Current on every access, so the pixel conversion always uses
        /// whichever measurement and protocol are current when it runs.
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// Stays null until a caller assigns it. ReadObjectSizeFromAnnotationFileAndSetObjectSize
        /// and GetObjectSizeContent call it without a null check, so it must be set before either
        /// runs.
        /// </summary>
        private TrainSettingProvider trainSettingProvider;
        public TrainSettingProvider TrainSettingProvider
        {
            get { return trainSettingProvider; }
            set
            {
                trainSettingProvider = value;
                // Notifies only IsAlreadyMapped, because that flag is computed from this field; no
                // notification is raised for TrainSettingProvider itself.
                RaisePropertyChanged(() => IsAlreadyMapped);
            }
        }

        public bool IsAlreadyMapped
        {
            get { return trainSettingProvider != null; }
        }

        /// <summary>
        /// The default of 20 lies inside the 2 to 100000 bounds below. This setter does not check
        /// those bounds; only SetObjectSizeum does.
        /// </summary>
        private decimal size_um = 20;
        public decimal Size_um
        {
            get { return size_um; }
            set
            {
                size_um = value;
                RaisePropertyChanged(() => Size_um);
            }
        }
        /// <summary>
        /// Used twice: as the rounding precision in SetObjectSizeum and as the precision handed to
        /// the edit dialog.
        /// </summary>
        private int size_DecimalPlaces = 1;
        public int Size_DecimalPlaces
        {
            get { return size_DecimalPlaces; }
            set
            {
                size_DecimalPlaces = value;
                RaisePropertyChanged(() => Size_DecimalPlaces);
            }
        }

        private decimal min_size_um = 2;
        public decimal Min_Size_um
        {
            get { return min_size_um; }
            set
            {
                min_size_um = value;
                RaisePropertyChanged(() => Min_Size_um);
            }
        }

        private decimal max_size_um = 100000;
        public decimal Max_Size_um
        {
            get { return max_size_um; }
            set
            {
                max_size_um = value;
                RaisePropertyChanged(() => Max_Size_um);
            }
        }

        /// <summary>
        /// The default 0.50 lies inside the stored range of 0.01 to 1.00 at 2 decimal places. As
        /// with the size, the setter does not clamp, so the bounds only take effect where a
        /// consumer reads them.
        /// </summary>
        private decimal detectFactor = 0.50M;
        public decimal DetectFactor
        {
            get
            {
                return detectFactor;
            }
            set
            {
                detectFactor = value;
                RaisePropertyChanged(() => DetectFactor);
            }
        }

        private decimal min_DetectFactor = 0.01M;
        public decimal Min_DetectFactor
        {
            get
            {
                return min_DetectFactor;
            }
            set
            {
                min_DetectFactor = value;
                RaisePropertyChanged(() => Min_DetectFactor);
            }
        }

        private decimal max_DetectFactor = 1.00M;
        public decimal Max_DetectFactor
        {
            get
            {
                return max_DetectFactor;
            }
            set
            {
                max_DetectFactor = value;
                RaisePropertyChanged(() => Max_DetectFactor);
            }
        }

        private int detectfactor_DecimalPlaces = 2;
        public int DetectFactor_DecimalPlaces
        {
            get { return detectfactor_DecimalPlaces; }
            set
            {
                detectfactor_DecimalPlaces = value;
                RaisePropertyChanged(() => DetectFactor_DecimalPlaces);
            }
        }

        private decimal splitFactor = 0.50M;
        public decimal SplitFactor
        {
            get
            {
                return splitFactor;
            }
            set
            {
                splitFactor = value;
                RaisePropertyChanged(() => SplitFactor);
            }
        }

        private decimal min_SplitFactor = 0.01M;
        public decimal Min_SplitFactor
        {
            get
            {
                return min_SplitFactor;
            }
            set
            {
                min_SplitFactor = value;
                RaisePropertyChanged(() => Min_SplitFactor);
            }
        }

        private decimal max_SplitFactor = 1.00M;
        public decimal Max_SplitFactor
        {
            get
            {
                return max_SplitFactor;
            }
            set
            {
                max_SplitFactor = value;
                RaisePropertyChanged(() => Max_SplitFactor);
            }
        }

        private int splitfactor_DecimalPlaces = 2;
        public int SplitFactor_DecimalPlaces
        {
            get { return splitfactor_DecimalPlaces; }
            set
            {
                splitfactor_DecimalPlaces = value;
                RaisePropertyChanged(() => SplitFactor_DecimalPlaces);
            }
        }
        private decimal splitFactorZ = 0.50M;
        public decimal SplitFactorZ
        {
            get
            {
                return splitFactorZ;
            }
            set
            {
                splitFactorZ = value;
                RaisePropertyChanged(() => SplitFactorZ);
            }
        }

        private decimal min_SplitFactorZ = 0.01M;
        public decimal Min_SplitFactorZ
        {
            get
            {
                return min_SplitFactorZ;
            }
            set
            {
                min_SplitFactorZ = value;
                RaisePropertyChanged(() => Min_SplitFactorZ);
            }
        }

        private decimal max_splitFactorZ = 1.00M;
        public decimal Max_SplitFactorZ
        {
            get
            {
                return max_splitFactorZ;
            }
            set
            {
                max_splitFactorZ = value;
                RaisePropertyChanged(() => Max_SplitFactorZ);
            }
        }

        private int splitfactorZ_DecimalPlaces = 2;
        public int SplitFactorZ_DecimalPlaces
        {
            get { return splitfactorZ_DecimalPlaces; }
            set
            {
                splitfactorZ_DecimalPlaces = value;
                RaisePropertyChanged(() => SplitFactorZ_DecimalPlaces);
            }
        }

        /// <summary>
        /// Reads only Item3 of the tuple. The size bounds and decimal places keep whatever values
        /// they already have.
        /// </summary>
        public void InitializeForSegmentation(Tuple<decimal, decimal, decimal, int> sizes)
        {
            if (sizes != null)
            {
                Size_um = sizes.Item3;
            }
        }

        /// <summary>
        /// Applies each tuple on its own, and a null tuple leaves its whole group unchanged. The
        /// size tuple uses only Item3, as in InitializeForSegmentation. For each factor the order
        /// is bounds, then value, then decimal places.
        /// </summary>
        public void InitializeForSSD(Tuple<decimal, decimal, decimal, int> sizes,
                                     Tuple<decimal, decimal, decimal, int> detectFactors,
                                     Tuple<decimal, decimal, decimal, int> splitFactors,
                                     Tuple<decimal, decimal, decimal, int> splitFactorsZ)
        {
            if (sizes != null)
            {
                Size_um = sizes.Item3;
            }

            if (detectFactors != null)
            {
                Min_DetectFactor = detectFactors.Item1;
                Max_DetectFactor = detectFactors.Item2;
                DetectFactor = detectFactors.Item3;
                DetectFactor_DecimalPlaces = detectFactors.Item4;
            }

            if (splitFactors != null)
            {
                Min_SplitFactor = splitFactors.Item1;
                Max_SplitFactor = splitFactors.Item2;
                SplitFactor = splitFactors.Item3;
                SplitFactor_DecimalPlaces = splitFactors.Item4;
            }

            if (splitFactorsZ != null)
            {
                Min_SplitFactorZ = splitFactorsZ.Item1;
                Max_SplitFactorZ = splitFactorsZ.Item2;
                SplitFactorZ = splitFactorsZ.Item3;
                SplitFactorZ_DecimalPlaces = splitFactorsZ.Item4;
            }
        }

        public decimal GetObjectSize_um()
        {
            return Size_um;
        }

        /// <summary>
        /// Replaces the size with the provider's value without checking the min and max bounds.
        /// </summary>
        public void ReadObjectSizeFromAnnotationFileAndSetObjectSize()
        {
            Size_um = TrainSettingProvider.GetObjectSize();
        }

        public void SetBoundaryObjectSize()
        {
            // The fixed 5 µm lies inside the default bounds of 2 to 100000.
            Size_um = 5;
        }

        /// <summary>
        /// Example: 12.34f with 1 decimal place rounds to 12.3, which is in range and is stored.
        /// 1.5f rounds to 1.5, which is below the minimum of 2, so the call is ignored with no
        /// error and the old size stays.
        /// </summary>
        public void SetObjectSizeum(float objectSizeum)
        {
            decimal tmp = Math.Round((decimal)objectSizeum, Size_DecimalPlaces);
            if (tmp >= Min_Size_um && tmp <= Max_Size_um)
            {
                Size_um = tmp;
            }
        }

        /// <summary>
        /// Starts the dialog with the current bounds, value and precision. Nothing changes unless
        /// ShowDialog returns true. On acceptance the new size is also pushed to the provider, but
        /// only when one is mapped.
        /// </summary>
        private void EditObjectSize()
        {
            EditObjectSizeWindow editObjectSizeWindow = new EditObjectSizeWindow(Min_Size_um, Max_Size_um, Size_um, Size_DecimalPlaces);
            editObjectSizeWindow.Owner = ViewModelBase.GetTargetWindow(this);
            if (editObjectSizeWindow.ShowDialog() == true)
            {
                Size_um = editObjectSizeWindow.numericUpDown.Value;
                if (TrainSettingProvider != null)
                {
                    TrainSettingProvider.SetObjectSizePixel(Size_um);
                }
            }
        }




        /// <summary>
        /// Converts the view model's own Size_um, whereas GetObjectSizeContent converts the
        /// provider's size. The two can differ after edits made before a provider was mapped.
        /// </summary>
        public int GetSize_pixel()
        {
            return Convert_um_pixel(Size_um);
        }

        /// <summary>
        /// Produces 8 bytes: the provider's size as a 4-byte float, then the rounded pixel count as
        /// a 4-byte int, both little-endian as BinaryWriter writes them. Closing the writer also
        /// closes the MemoryStream, but ToArray still returns the written bytes afterwards.
        /// </summary>
        public byte[] GetObjectSizeContent()
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter binaryWriter = new BinaryWriter(memoryStream);

            decimal size = TrainSettingProvider.GetObjectSize();
            float um = (float)size;
            int px = Convert_um_pixel(size);

            binaryWriter.Write(um);
            binaryWriter.Write(px);

            binaryWriter.Close();

            byte[] result = memoryStream.ToArray();

            memoryStream.Close();

            return result;
        }

        /// <summary>
        /// Divides micrometres by the pixel size in micrometres and rounds with Math.Round's
        /// default midpoint-to-even. Example: 20 µm at a pixel size of 0.65 gives 30.77, which
        /// becomes 31 pixels.
        /// </summary>
        private int Convert_um_pixel(decimal pram_um)
        {
            var metaMeas = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            var channelSetting = WindowItemProvider.EditProtocol.Source.ChannelSetting;
            double pixelSize = MeasurementDataProvider.GetPixelSize(metaMeas, channelSetting);

            return (int)Math.Round((double)pram_um / pixelSize);
        }

        private RelayCommand editObjectSizeCommand;

        public System.Windows.Input.ICommand EditObjectSizeCommand
        {
            get
            {
                // Creates the command on first access and reuses it after that. Its can-execute
                // check always returns true, so the edit dialog is never disabled.
                if (editObjectSizeCommand == null)
                {
                    editObjectSizeCommand = new RelayCommand(() =>
                    {
                        EditObjectSize();
                    },
                    () =>
                    {
                        return true;
                    });
                }

                return editObjectSizeCommand;
            }
        }
    }
}
