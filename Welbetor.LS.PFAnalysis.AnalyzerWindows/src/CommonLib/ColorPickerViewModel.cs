/*
 * Backs a color picker whose selected color can come from a wavelength, a palette brush or an
 * outside caller. A display mode (intensity, wavelength or selected color) is chosen alongside the
 * color. Each change to the color or the mode is passed to the ColorChanged callback, which does
 * nothing until a host assigns one. A suppression flag lets the palette command set both values
 * and report them once. When IsHostedUnderImage3D is set, wavelength changes are wrapped in
 * StopLoadingDialog messages and mouse-move color updates are ignored.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Model;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonLib
{
    public class ColorPickerViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase
    {
        WaveLengthToColor waveLengthToColor = new WaveLengthToColor();
        /// <summary>
        /// While this is true, the SelectedColor and SelectedMode setters skip ColorChanged. Only
        /// the palette command sets it.
        /// </summary>
        private bool suppressColorChanged = false;

        public ColorPickerViewModel()
        {
            modeList.Add(ImageViewModeType.Intensity);
            modeList.Add(ImageViewModeType.WaveLength);
            modeList.Add(ImageViewModeType.SelectedColor);
        }

        private Color selectedColor;

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = value;

                RaisePropertyChanged("SelectedColor");

                if (!suppressColorChanged)
                {
                    // Invoked without a null check, so it relies on ColorChanged holding a
                    // delegate. The field starts as an empty lambda.
                    ColorChanged(selectedColor, selectedMode);
                }
            }
        }

        private Action<Color, ImageViewModeType> colorChanged = (Color c, ImageViewModeType mode) => { };
        public Action<Color, ImageViewModeType> ColorChanged
        {
            get { return colorChanged; }
            set { colorChanged = value; }
        }

        /// <summary>
        /// selectedColor is not derived from this starting value until WaveLength is first
        /// assigned.
        /// </summary>
        private double waveLength = 380;

        public double WaveLength
        {
            get { return waveLength; }
            set
            {
                // Sends true before the update and false after it. The recomputed color and its
                // callback therefore run between the two messages.
                if (IsHostedUnderImage3D)
                {
                    MessengerInstance.Send(new StopLoadingDialog { Value = true });
                }
                waveLength = value;
                RaisePropertyChanged("WaveLength");
                // Rounds to the nearest whole wavelength before the lookup. For example, 550.4
                // gives 550 and 550.5 gives 551. Through the SelectedColor setter, this also fires
                // ColorChanged with the current mode.
                SelectedColor = waveLengthToColor.GetColorFromWavelengthI((int)(waveLength + 0.5));
                if (IsHostedUnderImage3D)
                {
                    MessengerInstance.Send(new StopLoadingDialog { Value = false });
                }
            }
        }

        private List<ImageViewModeType> modeList = new List<ImageViewModeType>();
        public List<ImageViewModeType> ModeList
        {
            get { return modeList; }
            set
            {
                modeList = value;
                RaisePropertyChanged("ModeList");
            }
        }

        private ImageViewModeType selectedMode;
        public ImageViewModeType SelectedMode
        {
            get { return selectedMode; }
            set
            {
                selectedMode = value;
                RaisePropertyChanged("SelectedMode");
                if (!suppressColorChanged)
                {
                    ColorChanged(selectedColor, selectedMode);
                }
            }
        }

        private RelayCommand<SolidColorBrush> setColorCommand;
        public ICommand SetColorCommand
        {
            get
            {
                if (setColorCommand == null)
                {
                    setColorCommand = new RelayCommand<SolidColorBrush>(brush =>
                    {
                        // Suppresses notifications so that setting the color and possibly the mode
                        // does not fire the callback twice.
                        suppressColorChanged = true;
                        SelectedColor = brush.Color;
                        // A brush picked while in WaveLength mode switches the mode to Intensity.
                        // Other modes stay as they are.
                        if (selectedMode == ImageViewModeType.WaveLength)
                        {
                            SelectedMode = ImageViewModeType.Intensity;
                        }
                        suppressColorChanged = false;
                        // Reports once, with the final color and mode.
                        ColorChanged(selectedColor, selectedMode);
                    }, param => true);
                }
                return setColorCommand;
            }
        }

        private bool isHostedUnderImage3D;
        public bool IsHostedUnderImage3D
        {
            get { return isHostedUnderImage3D; }
            set
            {
                isHostedUnderImage3D = value;
                RaisePropertyChanged("IsHostedUnderImage3D");
            }
        }

        public void UpdateSelectedColor(Color color, bool isMouseMove)
        {
            // An unchanged color returns early, so no property-changed event and no callback fire.
            if (color == SelectedColor)
            {
                return;
            }

            // When hosted under Image3D, only updates that are not mouse moves apply, so a hosted
            // mouse move changes nothing. Outside Image3D, every differing color is applied.
            if(IsHostedUnderImage3D && !isMouseMove)
            {
                SelectedColor = color;
            }
            else if(!IsHostedUnderImage3D)
            {
                SelectedColor = color;
            }
        }
    }
}
