/*
 * Code-behind that exposes the DataContext as an EquipmentConfigurationViewModel, so XAML can bind
 * through a typed property instead of a converter.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// EquipmentSettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class EquipmentSettingControl : UserControl
    {
        public EquipmentSettingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        ///  显示绑定静态接口定义，使代码更加方便易读（替代转换器的使用）
        /// </summary>
        public EquipmentConfigurationViewModel EquipViewModel
        {
            // Returns null rather than throwing when the DataContext is unset or of another type.
            get { return DataContext as EquipmentConfigurationViewModel; }
        }
    }
}
