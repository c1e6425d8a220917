/*
 * Code-behind that binds the list's SelectedItem two-way to SelectedAttachment whenever the
 * DataContext changes. The view model becomes the binding source, so selecting an item in the list
 * updates the view model and the reverse.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// AttachmentControl の相互作用ロジック
    /// </summary>
    public partial class AttachmentControl : UserControl
    {
        public AttachmentControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null new context leaves the existing binding untouched rather than rebinding.
            if (e.NewValue == null)
            {
                return;
            }
            // The as-cast yields null for any other context type, and the binding is then set with
            // a null Source.
            EquipmentConfigurationViewModel eqvmodel = e.NewValue as EquipmentConfigurationViewModel;
            // バインドを設定
            list.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedAttachment")
            {
                Mode = BindingMode.TwoWay,
                Source = eqvmodel
            });
        }
    }
}
