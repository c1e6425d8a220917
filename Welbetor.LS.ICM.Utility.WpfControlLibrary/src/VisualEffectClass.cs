/*
 * Gives controls a shared dimming rule: any UIElement passed in gets full opacity when enabled and
 * 0.4 when disabled, and other objects are ignored.
 */
using System.Windows;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    public class VisualEffectClass
    {
        static readonly double EnableDisableOpacityValue = 0.4;

        /// <param name="sender">使用可否状態にする呼出し元オブジェクト</param>
        public static void SetEnableDisableOpacityValue(object sender)
        {
            if (sender is UIElement)
            {
                (sender as UIElement).Opacity = (sender as UIElement).IsEnabled ? 1.0 : EnableDisableOpacityValue;
            }
        }
    }
}
