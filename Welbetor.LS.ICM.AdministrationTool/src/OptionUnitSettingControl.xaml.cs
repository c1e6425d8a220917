/*
 * Code-behind that exposes the DataContext as an EquipmentConfigurationViewModel for typed
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// OptionUnitSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class OptionUnitSettingControl : UserControl
    {
        public OptionUnitSettingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        ///  显示绑定静态接口定义，使代码更加方便易读（替代转换器的使用）
        /// </summary>
        public EquipmentConfigurationViewModel EquipViewModel
        {
            // Returns null when the DataContext is not that view model type.
            get { return DataContext as EquipmentConfigurationViewModel; }
        }
    }
}
