/*
 * Forwards the buttons, keys and menu items of the object-list dialog to the
 * AssembleObjectViewModel in DataContext. OK first calls UpdateSource. If that rejects the input,
 * the dialog stays open, IsClickNext is cleared and the returned message is shown. Next and the
 * menu items set their flags and then go through the same validated OK path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	/// <summary>
	/// AssembleObjectWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class AssembleObjectWindow : Window
	{
		#region === Constructor ===
		public AssembleObjectWindow()
		{
			this.InitializeComponent();

		}
		#endregion

		#region === Public properties ===
		public AssembleObjectViewModel ViewModel
		{
			get { return this.DataContext as AssembleObjectViewModel; }
			set { this.DataContext = value; }
		}
		#endregion

		#region === Partial private event methods ===
		/// <summary>
		/// Escape cancels the dialog without validation.
		/// </summary>
		private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				this.DialogResult = false;
				this.Close();
				e.Handled = true;
			}
		}

		/// <summary>
		/// The list's key-up events pass through with no action.
		/// </summary>
		private void ListView_PreviewKeyUp(object sender, KeyEventArgs e)
		{
		}
		#endregion

		#region === Private event methods ===
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			string errorMessage;
			// On failure this returns before setting DialogResult, so the window remains open for
			// correction.
			if (!this.ViewModel.UpdateSource(out errorMessage))
			{
				// Clearing the flag means a failed Next does not leave IsClickNext set for a later
				// plain OK.
				this.ViewModel.IsClickNext = false;

				// エラーメッセージの表示
				MessageBox.Show(this, errorMessage, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);

				return;
			}

			this.DialogResult = true;
			this.Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void NextButton_Click(object sender, RoutedEventArgs e)
		{
			this.ViewModel.IsClickNext = true;
			// Routing through OK makes Next subject to the same UpdateSource check.
			this.OKButton_Click(sender, e);
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			FrameworkElement fe = sender as FrameworkElement;
			if(fe != null)
			{
				// Any other data context keeps the previous SelectedNextCommand and still proceeds
				// as Next.
				if(fe.DataContext is Tuple<string, ICommand>)
				{
					this.ViewModel.SelectedNextCommand = fe.DataContext as Tuple<string, ICommand>;
				}
			}
			this.NextButton_Click(sender, e);
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			this.ViewModel.AddObject();
		}

		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			this.ViewModel.RemoveObject();
		}

		private void CopyButton_Click(object sender, RoutedEventArgs e)
		{
			this.ViewModel.CopyObject();
		}

		private void upButton_Click(object sender, RoutedEventArgs e)
		{
			this.ViewModel.IndexUp();
		}

		private void downButton_Click(object sender, RoutedEventArgs e)
		{
			this.ViewModel.IndexDown();
		}
		#endregion
	}
}
