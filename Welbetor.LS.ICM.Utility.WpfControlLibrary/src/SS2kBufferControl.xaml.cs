/*
 * Code-behind that loads the control's markup, then sets its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.ICM.Utility.WpfControlLibrary.ViewModels;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
	/// <summary>
	/// SS2kBufferControl.xaml の相互作用ロジック
	/// </summary>
	public partial class SS2kBufferControl : UserControl
	{
		public SS2kBufferControl()
		{
			InitializeComponent();

			// Bindings declared in the loaded markup resolve against whatever instance
			// GetCurrentInstance returns.
			DataContext = BufferControlViewModel.GetCurrentInstance();
		}
	}
}
