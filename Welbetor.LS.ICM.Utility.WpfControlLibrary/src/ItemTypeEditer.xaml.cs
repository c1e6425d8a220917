/*
 * Provides a titled combo box for picking a type name as a string. SelectableTypeNames supplies
 * the list. The constructor sets up a two-way binding that mirrors the selection in the Value
 * dependency property. A change callback pushes each new Title into the label.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// ItemTypeEditer.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemTypeEditer : UserControl
    {
        public ItemTypeEditer()
        {
            InitializeComponent();

            // The binding's source is this control, so choosing an item writes Value, and setting
            // Value from outside moves the selection.
            var bind = new Binding(nameof(Value))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
            };
            comboBoxType.SetBinding(Selector.SelectedItemProperty, bind);
        }

        /// <summary>
        /// 選択可能なアイテムタイプの値
        /// </summary>
        public List<string> SelectableTypeNames
        {
            set
            {
                // There is no getter; the list is held only as the combo box's ItemsSource.
                comboBoxType.ItemsSource = value;
            }
        }



        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                nameof(Title), 
                typeof(string), 
                typeof(ItemTypeEditer), 
                new PropertyMetadata(OnTitleChanged)
             );

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value),
                typeof(string),
                typeof(ItemTypeEditer));


        private static void OnTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ItemTypeEditer).OnTitleChanged(args);
        }
        private void OnTitleChanged(DependencyPropertyChangedEventArgs args)
        {
            this.LabelTitle = (string)args.NewValue;
        }


        /// <summary>
        /// GO/NOGOタイプのタイトル
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        /// <summary>
        /// 内部使用
        /// </summary>
        private string LabelTitle
        {
            get
            {
                return (string)label1.Content;
            }
            set
            {
                // Wrapping the text in AccessText lets an underscore in the title mark an access
                // key.
                label1.Content = new AccessText(){Text = value};
            }
        }

        /// <summary>
        /// GO/NOGOタイプ
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
