/*
 * Provides extension helpers that find the Window holding an element and read an element's
 * DataContext as a given type.
 */
using System.Windows;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    public static class FrameworkElementExtention
    {

        public static Window GetOwnerWindow(this FrameworkElement me)
        {
            if (me.Parent is Window)
            {
                return me.Parent as Window;
            }
            else if (me.Parent == null)
            {
                return null;
            }
            else
            {
                // Recurses up the logical Parent chain until a Window is found. A chain that ends
                // without one yields null.
                return (me.Parent as FrameworkElement).GetOwnerWindow();
            }
        }



        /// <summary>
        /// Viewモデルを取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <returns></returns>
        public static T GetElementViewModel<T>(FrameworkElement element) where T : class
        {
            // A null element and a DataContext of another type both give null.
            if ((element?.DataContext is T) == false)
            {
                return null;
            }

            return element.DataContext as T;
        }
    }
}
