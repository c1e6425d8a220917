/*
 * Holds the color chosen in a color picker. The color comes either from a brush passed to
 * SetColorCommand or from a wavelength converted by WaveLengthToColor. Each change to
 * SelectedColor raises PropertyChanged and then calls the ColorChanged callback.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
	public class ColorPickerViewModel : ViewModelBase
	{
		private System.Windows.Media.Color selectedColor;

		private Action<System.Windows.Media.Color> colorChanged = delegate
		{
		};

		public System.Windows.Media.Color SelectedColor
		{
			get
			{
				return selectedColor;
			}
			set
			{
				selectedColor = value;
				RaisePropertyChanged("SelectedColor");
				ColorChanged(selectedColor);
			}
		}

		public Action<System.Windows.Media.Color> ColorChanged
		{
			get
			{
				return colorChanged;
			}
			set
			{
				colorChanged = value;
			}
		}

		private double waveLength = 380.0;

		private RelayCommand<SolidColorBrush> _setColorCommand;

		public double WaveLength
		{
			get
			{
				return waveLength;
			}
			set
			{
				waveLength = value;
				RaisePropertyChanged("WaveLength");
				// Adding 0.5 before the int cast rounds positive wavelengths to the nearest whole
				// number, for example 380.5 becomes 381 and 380.4 becomes 380.
				SelectedColor = WaveLengthToColor.GetColorFromWavelengthRaw((int)(waveLength + 0.5));
			}
		}

		public ICommand SetColorCommand
		{
			get
			{
				if (_setColorCommand == null)
				{
					// Created on first access and reused afterwards; it can always execute.
					_setColorCommand = new RelayCommand<SolidColorBrush>(delegate(SolidColorBrush brush)
					{
						SelectedColor = brush.Color;
					}, (SolidColorBrush param) => true);
				}
				return _setColorCommand;
			}
		}
	}
}
