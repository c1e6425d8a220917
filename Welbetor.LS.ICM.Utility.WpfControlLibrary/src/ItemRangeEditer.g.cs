#pragma warning disable 1591

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// ItemRangeEditer
    /// </summary>
    public class ItemRangeEditer : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 19 "..\..\..\ItemRangeEditer.xaml"
        internal Welbetor.LS.ICM.Utility.WpfControlLibrary.ItemRangeEditer itemRangeEditer;
        
        #line default
        #line hidden
        
        
        #line 27 "..\..\..\ItemRangeEditer.xaml"
        internal System.Windows.Controls.Label label1;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\..\ItemRangeEditer.xaml"
        internal System.Windows.Controls.Label label2;
        
        #line default
        #line hidden
        
        
        #line 33 "..\..\..\ItemRangeEditer.xaml"
        internal Welbetor.LS.ICM.Utility.WpfControlLibrary.NumericUpDown numericUpDown1;
        
        #line default
        #line hidden
        
        
        #line 34 "..\..\..\ItemRangeEditer.xaml"
        internal System.Windows.Controls.Slider slider1;
        
        #line default
        #line hidden
        
        
        #line 42 "..\..\..\ItemRangeEditer.xaml"
        internal System.Windows.Controls.Label label3;
        
        #line default
        #line hidden
        
        
        #line 45 "..\..\..\ItemRangeEditer.xaml"
        internal System.Windows.Controls.Label label4;
        
        #line default
        #line hidden
        
        
        #line 48 "..\..\..\ItemRangeEditer.xaml"
        internal Welbetor.LS.ICM.Utility.WpfControlLibrary.NumericUpDown numericUpDown2;
        
        #line default
        #line hidden
        
        
        #line 49 "..\..\..\ItemRangeEditer.xaml"
        internal System.Windows.Controls.Slider slider2;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public ItemRangeEditer() {
            InitializeComponent();
            Min = new decimal(-1, -1, -1, true, 4);
            Max = new decimal(-1, -1, -1, false, 4);
        }
        
        #region TitlePropertyMin
        public static readonly System.Windows.DependencyProperty TitlePropertyMin = System.Windows.DependencyProperty.Register("TitleMin", typeof(System.String), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnTitleMinChanged)));
        static void OnTitleMinChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnTitleMinChanged(args);
        }
        private void OnTitleMinChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
            LabelTitleMin = (System.String)args.NewValue;
        }

        public System.String TitleMin {
            get { return (System.String)GetValue(TitlePropertyMin); }
            set { SetValue(TitlePropertyMin, value); }
        }

        private System.String LabelTitleMin  {
            get { return (System.String)label1.Content; }
            set { label1.Content = new AccessText() { Text = value }; }
        }
        #endregion

        #region TitlePropertyMax
        public static readonly System.Windows.DependencyProperty TitlePropertyMax = System.Windows.DependencyProperty.Register("TitleMax", typeof(System.String), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnTitleMaxChanged)));
        static void OnTitleMaxChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnTitleMaxChanged(args);
        }
        private void OnTitleMaxChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
            LabelTitleMax = (System.String)args.NewValue;
        }

        public System.String TitleMax {
            get { return (System.String)GetValue(TitlePropertyMax); }
            set { SetValue(TitlePropertyMax, value); }
        }

        private System.String LabelTitleMax {
            get { return (System.String)label3.Content; }
            set { label3.Content = new AccessText() { Text = value }; }
        }
        #endregion

        #region UnitPropertyMin
        public static readonly System.Windows.DependencyProperty UnitPropertyMin = System.Windows.DependencyProperty.Register("UnitMin", typeof(System.String), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnUnitMinChanged)));
        static void OnUnitMinChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnUnitMinChanged(args);
        }
        private void OnUnitMinChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
            UnitNameMin = (System.String)args.NewValue;
        }

        public System.String UnitMin {
            get { return (System.String)GetValue(UnitPropertyMin); }
            set { SetValue(UnitPropertyMin, value); }
        }

        private System.String UnitNameMin {
            get { return (System.String)label2.Content; }
            set { label2.Content = new AccessText() { Text = value }; }
        }
        #endregion

        #region UnitPropertyMax
        public static readonly System.Windows.DependencyProperty UnitPropertyMax = System.Windows.DependencyProperty.Register("UnitMax", typeof(System.String), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnUnitMaxChanged)));
        static void OnUnitMaxChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnUnitMaxChanged(args);
        }
        private void OnUnitMaxChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
            UnitNameMax = (System.String)args.NewValue;
        }

        public System.String UnitMax {
            get { return (System.String)GetValue(UnitPropertyMax); }
            set { SetValue(UnitPropertyMax, value); }
        }

        private System.String UnitNameMax {
            get { return (System.String)label4.Content; }
            set { label4.Content = new AccessText() { Text = value }; }
        }
        #endregion

        public static readonly System.Windows.DependencyProperty ValueProperty = System.Windows.DependencyProperty.Register("Value", typeof(decimal), typeof(ItemRangeEditer));
        public decimal Value {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public static readonly System.Windows.DependencyProperty ValuePropertyMin = System.Windows.DependencyProperty.Register("ValueMin", typeof(decimal), typeof(ItemRangeEditer));
        public decimal ValueMin{
            get { return (decimal)GetValue(ValuePropertyMin); }
            set { SetValue(ValuePropertyMin, value); }
        }
        public static readonly System.Windows.DependencyProperty ValuePropertyMax = System.Windows.DependencyProperty.Register("ValueMax", typeof(decimal), typeof(ItemRangeEditer));
        public decimal ValueMax{
            get { return (decimal)GetValue(ValuePropertyMax); }
            set { SetValue(ValuePropertyMax, value); }
        }

        #region TickProperty
        public static readonly System.Windows.DependencyProperty TickProperty = System.Windows.DependencyProperty.Register("Tick", typeof(double), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnTickChanged)));
        static void OnTickChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnTickChanged(args);
        }
        private void OnTickChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
            slider1.TickFrequency = (double)args.NewValue;
            slider2.TickFrequency = (double)args.NewValue;
            numericUpDown1.scrollBar1.SmallChange = (double)args.NewValue;
            numericUpDown2.scrollBar1.SmallChange = (double)args.NewValue;
        }

        public double Tick {
            get { return (double)GetValue(TickProperty); }
            set { SetValue(TickProperty, value); }
        }
        #endregion

        #region SmallProperty
        public static readonly System.Windows.DependencyProperty SmallProperty = System.Windows.DependencyProperty.Register("Small", typeof(double), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnSmallChanged)));
        static void OnSmallChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnSmallChanged(args);
        }
        private void OnSmallChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
            slider1.SmallChange = (double)args.NewValue;
            slider2.SmallChange = (double)args.NewValue;
        }

        public double Small {
            get { return (double)GetValue(SmallProperty); }
            set { SetValue(SmallProperty, value); }
        }
        #endregion
        
        #region LargeProperty
        public static readonly System.Windows.DependencyProperty LargeProperty = System.Windows.DependencyProperty.Register("Large", typeof(double), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnLargeChanged)));
        static void OnLargeChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnLargeChanged(args);
        }
        private void OnLargeChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
            slider1.LargeChange = (double)args.NewValue;
            slider2.LargeChange = (double)args.NewValue;
        }

        public double Large {
            get { return (double)GetValue(LargeProperty); }
            set { SetValue(LargeProperty, value); }
        }
        #endregion
        
        #region MinProperty
        public static readonly System.Windows.DependencyProperty MinProperty = System.Windows.DependencyProperty.Register("Min", typeof(decimal), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnMinChanged)));
        static void OnMinChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnMinChanged(args);
        }
        private void OnMinChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
        }

        public decimal Min {
            get { return (decimal)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        private decimal NumericUpDownMin {
            get { return numericUpDown1.Min; }
            set {
                numericUpDown1.Min = value; 
                numericUpDown2.Min = value;
            }
        }
        #endregion

        #region MaxProperty
        public static readonly System.Windows.DependencyProperty MaxProperty = System.Windows.DependencyProperty.Register("Max", typeof(decimal), typeof(ItemRangeEditer),
                                                new System.Windows.PropertyMetadata(new PropertyChangedCallback(OnMaxChanged)));
        static void OnMaxChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
            (obj as ItemRangeEditer).OnMaxChanged(args);
        }
        private void OnMaxChanged(System.Windows.DependencyPropertyChangedEventArgs args) {
        }

        public decimal Max {
            get { return (decimal)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        private decimal NumericUpDownMax {
            get { return numericUpDown1.Max; }
            set {
                numericUpDown1.Max = value;
                numericUpDown2.Max = value;
            }
        }
        #endregion

        public int DecimalPlaces {
            set {
                numericUpDown1.DecimalPlaces = value;
                numericUpDown2.DecimalPlaces = value;
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/WpfControlLibrary;component/itemrangeediter.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\ItemRangeEditer.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.itemRangeEditer = ((Welbetor.LS.ICM.Utility.WpfControlLibrary.ItemRangeEditer)(target));
            return;
            case 2:
            this.label1 = ((System.Windows.Controls.Label)(target));
            return;
            case 3:
            this.label2 = ((System.Windows.Controls.Label)(target));
            return;
            case 4:
            this.numericUpDown1 = ((Welbetor.LS.ICM.Utility.WpfControlLibrary.NumericUpDown)(target));
            return;
            case 5:
            this.slider1 = ((System.Windows.Controls.Slider)(target));
            return;
            case 6:
            this.label3 = ((System.Windows.Controls.Label)(target));
            return;
            case 7:
            this.label4 = ((System.Windows.Controls.Label)(target));
            return;
            case 8:
            this.numericUpDown2 = ((Welbetor.LS.ICM.Utility.WpfControlLibrary.NumericUpDown)(target));
            return;
            case 9:
            this.slider2 = ((System.Windows.Controls.Slider)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
