/*
 * Provides two-stage completion for a command text box. Typing puts the word before the caret into
 * CurrentCommand and asks the view model for candidates, and the first popup opens when IntelliLB
 * has items. Choosing a command inserts its name with a comma and opens the second popup with
 * details from SetDetails, and choosing a detail inserts it. Lang.OFF turns all of this off. On a
 * DataContext change, the view model is given delegates for appending to the send and receive
 * boxes, scrolling them and closing the popups.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// SerialComToolView.xaml の相互作用ロジック
    /// </summary>
    public partial class SerialComToolView : UserControl
    {
        public SerialComToolView()
        {
            InitializeComponent();
        }
        public SerialComToolViewModel VM { get { return this.DataContext as SerialComToolViewModel; } }
        
        public Lang Lang { get { return VM.Lang; } }

        /// <summary>
        /// Set just before a detail is inserted, so the TextChanged raised by that insertion is
        /// skipped once and does not recompute command candidates.
        /// </summary>
        private bool isLockIntellisence;

        public string CurrentCommand
        {
            get { return VM.CurrentCommand; }
            set { VM.CurrentCommand = value; }
        }

        /// <summary>
        /// Scans back from the character before the caret to the last space, CR, LF or tab: for
        /// "SET A,1 GE" with the caret at 10, the last space is at index 7, so it returns "GE".
        /// With no separator, LastIndexOfAny gives −1 and the whole text before the caret is
        /// returned.
        /// </summary>
        private static string GetCurrentWord(TextBox textBox)
        {
            if (string.IsNullOrEmpty(textBox.Text)) return string.Empty;
            if (textBox.CaretIndex == 0) return string.Empty;
            int start = textBox.CaretIndex - 1;
            int wordPoint = textBox.Text.LastIndexOfAny(new char[] { ' ', '\r', '\n', '\t' }, start) + 1;
            return textBox.Text.Substring(wordPoint, textBox.CaretIndex - wordPoint);
        }

        private void CommandTB_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void IntelliLB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                popup.IsOpen = false;
                CommandTB.Focus();
            }
            else if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                if (IntelliLB.SelectedItem != null)
                {
                    TextBox textbox = CommandTB;
                    // テキストボックスの現在位置とかキーワードとかを保存する
                    int carentPos = textbox.CaretIndex;
                    string currentWord = GetCurrentWord(textbox);
                    // The selected name replaces the current word and is followed by a comma: "ab
                    // GE" with the word "GE" and the command GET becomes "ab GET,".
                    string selectedWord = (IntelliLB.SelectedItem as ICMCommand).Name + ",";
                    object selectedItem = IntelliLB.SelectedItem;
                    textbox.Text = textbox.Text.Remove(carentPos - currentWord.Length, currentWord.Length).Insert(carentPos - currentWord.Length, selectedWord);
                    textbox.CaretIndex = (carentPos + selectedWord.Length);
                    popup.IsOpen = false;
                    // 補完候補を消してキャレット位置へポップアップを表示しなおす

                    textbox.Focus();
                    // The details are loaded for the chosen command, and the second popup is
                    // anchored at the caret.
                    popup2.IsOpen = true;
                    VM.SetDetails(selectedItem as ICMCommand);

                    popup2.PlacementTarget = textbox;
                    popup2.PlacementRectangle = textbox.GetRectFromCharacterIndex(textbox.CaretIndex);
                }
            }
            else
            {
                CommandTB.Focus();
            }
            // 候補が選択されたらテキストボックスへ挿入してポップアップを非表示にする
        }

        private void IntelliLB2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                popup2.IsOpen = false;
                CommandTB.Focus();
            }
            else if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                if (IntelliLB2.SelectedItem != null)
                {
                    isLockIntellisence = true;
                    TextBox textbox = CommandTB;
                    // テキストボックスの現在位置とかキーワードとかを保存する
                    int carentPos = textbox.CaretIndex;
                    string currentWord = GetCurrentWord(textbox);
                    // The current word is kept and the detail is appended after it, so the word
                    // "GET," with the detail "X" becomes "GET,X".
                    string selectedWord = currentWord + (IntelliLB2.SelectedItem as ICMCommandDetail).Detail;
                    textbox.Text = textbox.Text.Remove(carentPos - currentWord.Length, currentWord.Length).Insert(carentPos - currentWord.Length, selectedWord);
                    textbox.CaretIndex = (carentPos + selectedWord.Length);
                    popup2.IsOpen = false;
                    textbox.Focus();
                }
            }
            else
            {
                CommandTB.Focus();
            }
            // 候補が選択されたらテキストボックスへ挿入してポップアップを非表示にする
        }

        private void CommandTB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Lang.OFF the key is not handled here at all, so no popup opens or closes.
            if (Lang == Lang.OFF)
                return;

            // Up and Down move focus into the open list so the arrow keys choose a candidate; the
            // command list takes precedence over the detail list.
            if (popup.IsOpen && (e.Key == Key.Down || e.Key == Key.Up))
            {
                IntelliLB.Focus();
            }
            else if (popup2.IsOpen)
            {
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    IntelliLB2.Focus();
                }
            }

            if (e.Key == Key.Escape ||
                e.Key == Key.Return)
            {
                popup.IsOpen = false;
                popup2.IsOpen = false;
            }
            else if (e.Key == Key.OemComma)
            {
                // PreviewKeyDown runs before the comma is inserted, so the word checked is the one
                // just typed; the details popup opens only when IsIncludeCommand returns a
                // command.
                var c = GetCurrentWord(sender as TextBox);
                var com = VM.IsIncludeCommand(c);
                if (com != null)
                {
                    VM.SetDetails(com);
                    popup2.IsOpen = true;
                }
            }
        }

        private void CommandTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Lang == Lang.OFF)
                return;

            if (isLockIntellisence)
            {
                isLockIntellisence = false;
                return;
            }
            TextBox textbox = sender as TextBox;
            // The setter writes through to the view model, and SetIntelliSenseCommnad then
            // recomputes the candidates.
            CurrentCommand = GetCurrentWord(textbox);
            VM.SetIntelliSenseCommnad();

            popup.PlacementTarget = textbox;
            popup.PlacementRectangle = textbox.GetRectFromCharacterIndex(textbox.CaretIndex);
            // The popup stays open only while IntelliLB has at least one item.
            if(IntelliLB.Items.Count != 0)
            {
                popup.IsOpen = true;
            }
            else
            {
                popup.IsOpen = false;
            }
        }

        public void ClosePopup()
        {
            popup.IsOpen = false;
            popup2.IsOpen = false;
        }

        /// <summary>
        /// These public helpers are given to the view model as delegates in
        /// UserControl_DataContextChanged_1.
        /// </summary>
        public void AppendSendTextBox(string str)
        {
            this.SendTB.AppendText(str);
        }

        public void AppendReceiveTextBox(string str)
        {
            this.ReceiveTB.AppendText(str);
        }

        public void SendTextBoxScrollToEnd()
        {
            SendTB.ScrollToEnd();
        }

        public void RecieveTextBoxScrollToEnd()
        {
            ReceiveTB.ScrollToEnd();
        }

        private void UserControl_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The delegates are set again on each DataContext change, so they point the current
            // view model at this view's text boxes and popups.
            VM.SendTextBoxScrollToEnd = SendTextBoxScrollToEnd;
            VM.RecieveTextBoxScrollToEnd = RecieveTextBoxScrollToEnd;
            VM.AppendStrToSendTB = AppendSendTextBox;
            VM.AppendStrToRecvTB = AppendReceiveTextBox;
            VM.ClosePopup = ClosePopup;
        }
    }
}
