/*
 * View model for the color picker that reports every color or mode change through a single
 * ColorChanged callback. A color can arrive directly through SelectedColor, from a wavelength
 * converted into a color, or from a brush passed to SetColorCommand. The mode list offers Normal,
 * Pseudo and Luster, and a mode change is reported through the same callback together with the
 * current color.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ColorPickerViewModel : ViewModelBase
    {
        /// <summary>
        /// While true, the SelectedColor and SelectedMode setters skip the callback, so
        /// SetColorCommand can change both values and then report them once.
        /// </summary>
        private bool suppressColorChanged = false;
        private Color selectedColor;
        private ImageViewModeType selectedMode;
        /// <summary>
        /// Starts as a no-op so the setters can call it before any listener is assigned.
        /// </summary>
        private Action<Color, ImageViewModeType> colorChanged = (Color c, ImageViewModeType mode) => { };
        private RelayCommand<SolidColorBrush> setColorCommand;
        WaveLengthToColor waveLengthToColor = new WaveLengthToColor();
        /// <summary>
        /// Starting wavelength; SelectedColor is recomputed from it only when the WaveLength setter
        /// runs.
        /// </summary>
        double waveLength = 380;
        private List<ImageViewModeType> modeList = new List<ImageViewModeType>();

        public ColorPickerViewModel() : base()
        {
            modeList.Add(ImageViewModeType.Normal);
            modeList.Add(ImageViewModeType.Pseudo);
            modeList.Add(ImageViewModeType.Luster);
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = value;
                RaisePropertyChanged(nameof(SelectedColor));
                if (!suppressColorChanged)
                {
                    ColorChanged(selectedColor, selectedMode);
                }

            }
        }

        public Action<Color, ImageViewModeType> ColorChanged
        {
            get { return colorChanged; }
            set { colorChanged = value; }
        }

        public double WaveLength
        {
            get { return waveLength; }
            set
            {
                // The setter also replaces SelectedColor with the color for the wavelength rounded
                // to the nearest integer, so 450.6 becomes 451, and that assignment fires
                // ColorChanged unless it is suppressed.
                waveLength = value;
                RaisePropertyChanged(nameof(WaveLength));

                // 波長が変更された場合は、波長を表す色も変更する必要がある。
                SelectedColor = waveLengthToColor.GetColorFromWavelengthI((int)(waveLength + 0.5));
            }
        }

        public List<ImageViewModeType> ModeList
        {
            get { return modeList; }
            set
            {
                modeList = value;
                RaisePropertyChanged(nameof(ModeList));
            }
        }

        public ImageViewModeType SelectedMode
        {
            get { return selectedMode; }
            set
            {
                selectedMode = value;
                RaisePropertyChanged(nameof(SelectedMode));
                if (!suppressColorChanged)
                {
                    ColorChanged(selectedColor, selectedMode);
                }
            }
        }

        /// <summary>
        /// Created on first access and then reused; its canExecute always returns true.
        /// </summary>
        public ICommand SetColorCommand
        {
            get
            {
                if (setColorCommand == null)
                {
                    setColorCommand = new RelayCommand<SolidColorBrush>(
                        (brush) =>
                        {
                            // Suppression covers both assignments, so picking a red brush while in
                            // Pseudo mode ends in a single callback carrying red and Normal
                            // instead of two separate calls.
                            suppressColorChanged = true;
                            this.SelectedColor = brush.Color;
                            if (selectedMode == ImageViewModeType.Pseudo)
                            {
                                this.SelectedMode = ImageViewModeType.Normal;
                            }
                            suppressColorChanged = false;
                            ColorChanged(selectedColor, selectedMode);
                        },
                        (param) => { return true; }
                        );
                }
                return setColorCommand;
            }
        }
    }
}
