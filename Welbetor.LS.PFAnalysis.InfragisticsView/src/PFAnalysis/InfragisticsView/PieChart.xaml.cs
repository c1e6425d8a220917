namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using Infragistics.Controls.Charts;
    using Welbetor.LS.PFAnalysis.DBManager;

    /// <summary>
    /// PieChart
    /// </summary>
    public partial class PieChart
    {
        /// <summary>
        /// Sets the listener of delegate that launches when SliceClick of XamPieChart
        /// </summary>
        public event Action<PieChartViewModel, List<IFeatureData>> SliceClick = (vm, featuredatas) => { };

        /// <summary>
        /// Initializes a new instance of the <see cref="PieChart" /> class.
        /// </summary>
        public PieChart()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the data contextof current usercontrol
        /// </summary>
        public PieChartViewModel ViewModel
        {
            get { return this.DataContext as PieChartViewModel; }
        }

        /// <summary>
        /// Action when DataContext changed of XamDataChart
        /// </summary>
        /// <param name="sender">EventSettings</param>
        /// <param name="e">EventArgs</param>
        private void xamDataChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // DataContext can become null or another type while the control is being torn down, so
            // nothing is rebound then.
            if (this.ViewModel == null)
            {
                return;
            }

            this.SetBindingsAndDelegate();
        }

        /// <summary>
        /// Bind viewmodel&delegate between vm and usercontrol
        /// </summary>
        public void SetBindingsAndDelegate()
        {
            // Bind the Delegate
            this.ViewModel.SetExplodedSlices = this.SetExplodedSlices;
            // Colors are reset on every rebind so highlighting from an earlier context does not
            // carry over.
            this.ViewModel.ResetColor();
            this.ViewModel.ClearAllBindingsAndDelegate = this.ClearAllBindingsAndDelegate;
        }

        /// <summary>
        /// Clear both bindings and delegate between usercontrol and vm
        /// when delete usercontrol from memory
        /// </summary>
        public void ClearAllBindingsAndDelegate()
        {
            // Clear the binding RelationShip
            BindingOperations.ClearAllBindings(this.xamDataChart);

            // Clear the Delegate
            this.ViewModel.SetExplodedSlices = null;
        }

        /// <summary>
        /// Action when DataContext changed of StackPanel_Pie
        /// </summary>
        /// <param name="sender">EventSettings</param>
        /// <param name="e">EventArgs</param>
        private void StackPanel_Pie_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Action when SliceClick
        /// </summary>
        /// <param name="sender">Slice click Event</param>
        /// <param name="e">EventArgs</param>
        private void xamDataChart_SliceClick(object sender, SliceClickEventArgs e)
        {
            List<IFeatureData> datas = e.DataContext as List<IFeatureData>;
            // Data holds one list per slice, so the slice's own list is looked up by reference. If
            // the slice's DataContext is not a List<IFeatureData>, datas is null and the lookup
            // returns -1.
            int index = this.ViewModel.Data.IndexOf(datas);
            // Only a non-empty group whose first item is ObjectData counts as a selection. An
            // empty group would make First throw, so the Count check must come before it.
            if (index != -1 && this.ViewModel.Data.Count > 0 && index < this.ViewModel.Data.Count && this.ViewModel.Data[index].Count > 0 && this.ViewModel.Data[index].First<IFeatureData>() is ObjectData)
            {
                // Only the clicked slice is highlighted, and listeners get its feature list.
                this.ViewModel.HighLightColor(new List<int> { index });
                this.SliceClick(this.ViewModel, datas);
                return;
            }

            // Any other slice reports a null selection so listeners clear what they hold.
            this.ViewModel.ResetColor();
            this.SliceClick(this.ViewModel, null);
        }

        /// <summary>
        /// Action when left button down
        /// </summary>
        /// <param name="sender">Mouse Down Event</param>
        /// <param name="e">EventArgs</param>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click on the background resets the highlighting and clears the selection, in step
            // with a non-object slice click.
            this.ViewModel.ResetColor();
            this.SliceClick(this.ViewModel, null);
        }

        /// <summary>
        /// Set exploded slice
        /// </summary>
        /// <param name="indexs">Indexes collection</param>
        public void SetExplodedSlices(List<int> indexs)
        {
            // A fresh collection is always assigned, so a null or empty list collapses every slice
            // instead of leaving the old ones exploded.
            IndexCollection indexCollection = new IndexCollection();
            if (indexs != null && indexs.Count > 0)
            {
                indexs.ForEach(item => indexCollection.Add(item));
            }

            this.xamDataChart.ExplodedSlices = indexCollection;
        }
    }
}
