// The FindVisualChild extension that AssembleGateChartWindow.xaml.cs calls on an item container; no part holds it.
using System.Windows;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// First descendant of type T in the visual tree below the element (depth first), or null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T)
                {
                    return (T)child;
                }
                T descendant = FindVisualChild<T>(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }
            return null;
        }
    }
}
