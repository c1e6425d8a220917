/*
 * Provides a modal dialog in which the user types a suffix and sees it validated and previewed as
 * they type. Setting SuffixText runs ErrorCheckFunc on any non-empty value, updates IsError, then
 * rebuilds ExampleText. Each of these properties raises PropertyChanged, so the window's own
 * bindings follow along. The validation and example delegates are public and can be swapped by the
 * caller. OK closes with DialogResult true, while Cancel or any other close ends with false, after
 * which the caller can read SuffixText and IsFastAnalysisMode.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	/// <summary>
	/// AnalyzeSinglePrefixWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class AnalyzeSinglePrefixWindow : Window, INotifyPropertyChanged
	{
		#region === Constructor ===
		public AnalyzeSinglePrefixWindow()
		{
			InitializeComponent();

			// The window binds to its own properties, so every OnPropertyChanged raised here
			// reaches the XAML bindings.
			this.DataContext = this;

			// C# field initializers cannot refer to instance methods, so these delegates are
			// assigned here; CheckError needs the instance because it reads maxSuffixByteCount.
			exampleTextFunc = CreateDefaultExampleText;
			errorCheckFunc = CheckError;
		}
		#endregion

		#region === Private members ===
		private DateTime sampleDateTime = DateTime.Now;
		private string suffixText = "";
		private int maxSuffixByteCount = 30;
		private string exampleText = "";
		private Func<string, string> exampleTextFunc;
		/// <summary>
		/// This always-false default exists only until the constructor replaces it with CheckError.
		/// </summary>
		private Func<string, bool> errorCheckFunc = (str) => { return false; };
		private bool isError;
		private bool isFastAnalysisMode = true;
		#endregion
		#region === Public properties ===
		/// <summary>
		/// 接尾語
		/// </summary>
		public string SuffixText
		{
			set
			{
				this.suffixText = value;
				this.OnPropertyChanged("SuffixText");

				// A null or empty suffix is never flagged as an error, and the check function is
				// never called with it.
				if (suffixText == null || suffixText == "")
				{
					this.IsError = false;
				}
				else
				{
					// With the default limit of 30, a suffix of eleven three-byte UTF-8 characters
					// (33 bytes) sets IsError to true.
					this.IsError = this.ErrorCheckFunc(suffixText);
				}
				// For "abc" the preview becomes "<Date and Time>_abc".
				this.ExampleText = CreateDefaultExampleText(suffixText);
			}
			get { return this.suffixText; }
		}

		/// <summary>
		/// 接尾語の最大バイト数
		/// </summary>
		public int MaxSuffixByteCount
		{
			set
			{
				this.maxSuffixByteCount = value;
				this.OnPropertyChanged("MaxSuffixByteCount");
			}
			get { return this.maxSuffixByteCount; }
		}

		/// <summary>
		/// 登録されるタグの例
		/// </summary>
		public string ExampleText
		{
			set
			{
				this.exampleText = value;
				this.OnPropertyChanged("ExampleText");
			}
			get { return this.exampleText; }
		}

		/// <summary>
		/// 例の文字列を作成する関数
		/// </summary>
		public Func<string, string> ExampleTextFunc
		{
			set
			{
				this.exampleTextFunc = value;
				this.OnPropertyChanged("ExampleTextFunc");
			}
			get { return this.exampleTextFunc; }
		}

		/// <summary>
		/// エラーかどうかのフラグ
		/// </summary>
		public bool IsError
		{
			set
			{
				this.isError = value;
				this.OnPropertyChanged("IsError");
			}
			get { return this.isError; }
		}

		/// <summary>
		/// エラーチェック関数
		/// </summary>
		public Func<string, bool> ErrorCheckFunc
		{
			set
			{

				this.errorCheckFunc = value;
				this.OnPropertyChanged("ErrorCheckFunc");
			}
			get { return this.errorCheckFunc; }
		}

		/// <summary>
		/// 上書き時に指定したチャンネルだけ再処理を行うかどうか（高速分析を行うかどうか）
		/// </summary>
		public bool IsFastAnalysisMode
		{
			set
			{
				this.isFastAnalysisMode = value;
				this.OnPropertyChanged("IsFastAnalysisMode");
			}
			get { return this.isFastAnalysisMode; }
		}
		#endregion
		#region === TwoWayBinding ===
		/// <summary>
		/// Keeps the compiler-generated delegate field out of binary serialization.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

		/// <summary>
		/// Wpfの標準PropertyChangedデリゲートを実行するヘルパーメソッド。
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public void OnPropertyChanged(string name)
		{
			// On a background thread the notification is posted to the UI dispatcher and runs
			// later; on any foreground thread it is raised synchronously.
			if(Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
			{
				Action action = () => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
				Application.Current.Dispatcher.BeginInvoke(action);
				return;
			}
			// PropertyChanged starts with a no-op handler, so this direct invoke has at least one
			// subscriber.
			this.PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
		#endregion

		#region === Private event methods ===
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();

		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();

		}
		#endregion

		#region === Private event methods ===
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closing through the title bar leaves DialogResult null; setting it to false makes
			// ShowDialog report a cancel.
			if(this.DialogResult == null)
			{
				this.DialogResult = false;
			}
		}
		#endregion

		#region === Private methods ===
		/// <summary>
		/// 例の文字列を作成する（サフィックスのみ表示）
		/// </summary>
		/// <param name="suffix"></param>
		/// <returns></returns>
		private string CreateDefaultExampleText(string suffix)
		{
			return "<Date and Time>_" + suffix;
		}

		/// <summary>
		/// エラーチェックを行う
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private bool CheckError(string str)
		{
			// b is true when FileUtil.CheckInvalidCharInFileName returns false.
			var b = !FileUtil.CheckInvalidCharInFileName(str);
			// This counts UTF-8 bytes, not characters, so "abc" counts 3 and a single three-byte
			// character also counts 3.
			var c = Encoding.UTF8.GetByteCount(str);
			return b == true || c > maxSuffixByteCount;
		}
		#endregion
	}
}
