using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// WarningWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WarningWindow : Window
    {
        /// <summary>
        /// Runs only when OK is clicked; Cancel and the title-bar close leave it uncalled. Null
        /// means OK simply closes.
        /// </summary>
        public Action action;

        /// <summary>
        /// 再起動の警告用コンストラクタ
        /// </summary>
        /// <param name="message"></param>
        /// <param name="act"></param>
        public WarningWindow(string message, Action act)
        {
            InitializeComponent();

            MessageTB.Text = message;
            action = act;
        }

        /// <summary>
        /// OKのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The action runs before Close, so it executes while the window is still open and on
            // the UI thread.
            if (action != null)
                action();
            Close();
        }

        /// <summary>
        /// cancelのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
