/*
 * Holds one checkable entry for a chart table element: the element, a caption, a value, its type
 * and an optional tag, checked by default. Only IsChecked and Caption raise PropertyChanged, so
 * bound views refresh for those two, while changes to Value, Type or Tag are not announced. Clone
 * makes a shallow copy.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class CheckViewModel : ViewModelBase, ICloneable
    {
        /// <summary>
        /// Starts true, so every new entry is checked until a caller clears it.
        /// </summary>
        private bool isChecked = true;
        private EChartTableElement cellChartRowColElement;
        private string caption;
        private object value;
        private Type type;
        private object tag;
        /// <summary>
        /// A public field, not a property: the shorter constructor leaves it false, and changing it
        /// raises no notification.
        /// </summary>
        public bool IsData = false;

        public CheckViewModel(EChartTableElement element, string caption, object value, Type type)
        {
            this.cellChartRowColElement = element;
            this.caption = caption;
            this.type = type;
            this.value = value;
        }
        public CheckViewModel(EChartTableElement element, string caption, object value, Type type, bool isData)
        {
            this.cellChartRowColElement = element;
            this.caption = caption;
            this.type = type;
            this.value = value;
            this.IsData = isData;
        }
        public EChartTableElement CellChartRowColElement
        {
            get { return cellChartRowColElement; }
        }
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                RaisePropertyChanged("Caption");
            }
        }
        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
            }
        }
        public Type Type
        {
            get { return type; }
            set { type = value; }
        }
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// new hides the base class's Clone for callers holding a CheckViewModel. MemberwiseClone
        /// copies fields only, so the copy shares the same Value and Tag objects.
        /// </summary>
        public new object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
