/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.AdministrationTool
{
	/// <summary>
	/// CameraPortInfoControl.xaml の相互作用ロジック
	/// </summary>
	public partial class CameraPortInfoControl : UserControl
	{
		public CameraPortInfoControl()
		{
			this.InitializeComponent();
		}
	}
}
