/*
 * Picks the DataTemplate for each view model item by its runtime type and loads it by resource key
 * through the window held in ThisControl, so that property must be set before WPF first asks for a
 * template. SelectTemplate tests the item against a chain of view model types. Anything it does
 * not match goes to CheckSS2kViewModel, which tests the SS2k family and returns null when nothing
 * matches. Each key must be reachable from that window's resources.
 */
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// EngineeringToolTemplateSelector
    /// </summary>
    public class EngineeringToolTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets ThisControl
        /// </summary>
        public Window ThisControl { get; set; }

        /// <summary>
        /// select template method
        /// </summary>
        /// <param name="item">item</param>
        /// <param name="container">container</param>
        /// <returns>datatemplate</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // 引数のitemがnullの場合は、templateを探さない
            if (item == null)
            {
                // With no item there is nothing to type-test, so no template is chosen and
                // ThisControl is not touched.
                return null;
            }

            // The tests run top to bottom and the first match wins. If one listed view model type
            // ever derives from another, its position in this chain decides which template it
            // gets.
            if (item is SerialComToolViewModel)
            {
                // FindResource searches from the window outward to application resources and
                // throws if the key is not found anywhere. The as-cast yields null if the key
                // names something other than a DataTemplate.
                return ThisControl.FindResource("SerialComToolTemplate") as DataTemplate;
            }
            else if (item is VersionInfoViewModel)
            {
                return ThisControl.FindResource("VersionInfoTemplate") as DataTemplate;
            }
            else if (item is LaserPowerMonitorViewModel)
            {
                return ThisControl.FindResource("LaserPowerMonitorTemplate") as DataTemplate;
            }
            else if (item is CommandServiceViewModel)
            {
                return ThisControl.FindResource("CommandServiceTemplate") as DataTemplate;
            }
            else if (item is CameraAdjustViewModel)
            {
                return ThisControl.FindResource("CameraAdjustTemplate") as DataTemplate;
            }
            else if (item is TemperatureInspectionViewModel)
            {
                return ThisControl.FindResource("TemperatureInspectionTemplate") as DataTemplate;
            }
            else if (item is MotorViewModel)
            {
                return ThisControl.FindResource("MotorTemplate") as DataTemplate;
            }
            else if (item is EnvironmentInspectionViewModel)
            {
                // This key has no Template suffix, unlike its neighbours, so the resource must be
                // declared under exactly this name.
                return ThisControl.FindResource("EnvironmentInspection") as DataTemplate;
            }
            else if (item is FirmWritingToolViewModel)
            {
                return ThisControl.FindResource("FirmWritingToolTemplate") as DataTemplate;
            }
            else if (item is PDCTLauncherViewModel)
            {
                return ThisControl.FindResource("PDCTLauncherTemplate") as DataTemplate;
            }
            else if (item is CameraViewModel)
            {
                return ThisControl.FindResource("CameraTemplate") as DataTemplate;
            }
            else if (item is WaterSupplyViewModel)
            {
                return ThisControl.FindResource("WaterSupplyTemplate") as DataTemplate;
            }
            else
            {
                // An item matching none of the types above is handed to the SS2k checks instead of
                // being rejected here.
                return CheckSS2kViewModel(item);
            }

        }

        /// <summary>
        /// SS2k用のViewを管理
        /// </summary>
        /// <param name="item">type</param>
        /// <returns>DataTemplateを返却</returns>
        private DataTemplate CheckSS2kViewModel(object item)
        {
            // Same first-match-wins chain and FindResource lookup as SelectTemplate, limited to
            // the SS2k view models.
            if (item is SS2kMotorViewModel)
            {
                return ThisControl.FindResource("SS2kMotorTemplate") as DataTemplate;
            }
            else if (item is SS2kDoorViewModel)
            {
                return ThisControl.FindResource("SS2kDoorTemplate") as DataTemplate;
            }
            else if (item is SS2kSampleRackViewModel)
            {
                return ThisControl.FindResource("SS2kSampleRackTemplate") as DataTemplate;
            }
            else if (item is SS2kTipRackViewModel)
            {
                return ThisControl.FindResource("SS2kTipRackTemplate") as DataTemplate;
            }
            else if (item is SS2kPressureViewModel)
            {
                return ThisControl.FindResource("SS2kPressureTemplate") as DataTemplate;
            }
            else if (item is SS2kTemperatureViewModel)
            {
                return ThisControl.FindResource("SS2kTemperatureTemplate") as DataTemplate;
            }
            else if (item is SS2kCleaningViewModel)
            {
                return ThisControl.FindResource("SS2kCleaningTemplate") as DataTemplate;
            }
            else if (item is SS2kFirmViewModel)
            {
                return ThisControl.FindResource("SS2kFirmTemplate") as DataTemplate;
            }

            // Reached for any item that is neither a general nor an SS2k view model; returning
            // null gives WPF no template from this selector.
            return null;
        }

    }
}
