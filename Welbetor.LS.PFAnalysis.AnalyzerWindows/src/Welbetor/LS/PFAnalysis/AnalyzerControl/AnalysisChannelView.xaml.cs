/*
 * Shows the settings of one AnalysisChannel: the metadata channel it is based on (index, light
 * sources, emission filter) and the virtual channel computed from it (number and projection text).
 * The channel arrives through the AnalysisCh dependency property, and the channel values are
 * read-only properties derived from it on each read, returning null at any missing link. The
 * constructor makes the control itself the DataContext of mainPanel so the XAML binds to these
 * properties. A change of AnalysisCh raises PropertyChanged for the derived names so those
 * bindings read them again, while ShowBaseCh and ChannelPrefix raise it for their own names.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.ViewModel;


namespace Welbetor.LS.PFAnalysis.AnalyzerControl
{
    /// <summary>
    /// AnalysisChannelView.xaml の相互作用ロジック
    /// </summary>
    public partial class AnalysisChannelView : UserControl , INotifyPropertyChanged
    {
        #region DependencyProperty

        /// <summary>
        /// 設定対象のAnalysisChannel
        /// </summary>
        public AnalysisChannel AnalysisCh
        {
            get
            {
                return (AnalysisChannel)GetValue(AnalysisChProperty);
            }
            set
            {
                SetValue(AnalysisChProperty, value);
            }
        }

        /// <summary>
        /// Two-way binding by default means a binding on AnalysisCh can also push a value set here
        /// back to its source; the default is null.
        /// </summary>
        public static readonly DependencyProperty AnalysisChProperty = DependencyProperty.Register("AnalysisCh", typeof(AnalysisChannel), typeof(AnalysisChannelView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAnalysisChChanged));
       
        private static void OnAnalysisChChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            AnalysisChannelView dataFilter = obj as AnalysisChannelView;
            dataFilter.OnAnalysisChChanged(args);
        }
        private void OnAnalysisChChanged(DependencyPropertyChangedEventArgs args)
        {
            // Reference comparison: setting the same channel instance again raises no
            // notifications.
            if (args.NewValue == args.OldValue) return;

            // The derived properties hold no values of their own, so these notifications are how
            // their bindings learn that AnalysisCh now points to another channel. Changes made
            // inside the same AnalysisChannel object do not pass through here.
            this.PropertyChanged(this,new PropertyChangedEventArgs("AnalysisCh"));               
            this.PropertyChanged(this,new PropertyChangedEventArgs("BaseChNumber"));
            this.PropertyChanged(this,new PropertyChangedEventArgs("AnalysisCh"));                
            this.PropertyChanged(this,new PropertyChangedEventArgs("MetaChannel"));                
            this.PropertyChanged(this,new PropertyChangedEventArgs("BaseChNumber"));               
            this.PropertyChanged(this,new PropertyChangedEventArgs("VirtualChannel"));                
            this.PropertyChanged(this,new PropertyChangedEventArgs("VirtualChNumber"));                
            this.PropertyChanged(this,new PropertyChangedEventArgs("ChannelNumber"));                
            this.PropertyChanged(this,new PropertyChangedEventArgs("LightSourceList"));                
            this.PropertyChanged(this,new PropertyChangedEventArgs("EmissionFilter"));        
            this.PropertyChanged(this,new PropertyChangedEventArgs("ProjectionStr"));
        }

        public bool ShowBaseCh
        {
            get
            {
                return (bool)GetValue(ShowBaseChProperty);
            }
            set
            {
                SetValue(ShowBaseChProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false; the change handler raises PropertyChanged so bindings inside
        /// mainPanel, which use this control as their source, update.
        /// </summary>
        public static readonly DependencyProperty ShowBaseChProperty = DependencyProperty.Register("ShowBaseCh", typeof(bool), typeof(AnalysisChannelView),  new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnShowBaseChChanged));
        private static void OnShowBaseChChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            AnalysisChannelView dataFilter = obj as AnalysisChannelView;
            dataFilter.OnShowBaseChChanged(args);
        }
        private void OnShowBaseChChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == args.OldValue) return;

            this.PropertyChanged(this, new PropertyChangedEventArgs("ShowBaseCh"));
            }

        public string ChannelPrefix
        {
            get
            {
                return (string)GetValue(ChannelPrefixProperty);
            }
            set
            {
                SetValue(ChannelPrefixProperty, value);
            }
        }

        /// <summary>
        /// Defaults to "#" and, like ShowBaseCh, binds two-way unless a binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty ChannelPrefixProperty = DependencyProperty.Register("ChannelPrefix", typeof(string), typeof(AnalysisChannelView), new FrameworkPropertyMetadata("#", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChannelPrefixChanged));
        private static void OnChannelPrefixChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            AnalysisChannelView dataFilter = obj as AnalysisChannelView;
            dataFilter.OnChannelPrefixChanged(args);
        }
        private void OnChannelPrefixChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == args.OldValue) return;

            this.PropertyChanged(this, new PropertyChangedEventArgs("ChannelPrefix"));
        }
        #endregion

        #region public

        /// <summary>
        /// AnalysisChからのメタデータのチャンネル。
        /// AnalysisChがnullなら返さないよ。
        /// </summary>
        public Welbetor.LS.PFData.MetaData.Channel MetaChannel
        {
            get
            {
                if (this.AnalysisCh == null)
                {
                    return null;
                }

                return this.AnalysisCh.MetaCh;
            }
        }

        public int? BaseChNumber
        {
            // Null when either AnalysisCh or its metadata channel is missing; otherwise the
            // metadata channel's Index.
            get
            {
                if (this.MetaChannel == null)
                {
                    return null;
                }

                return this.MetaChannel.Index;
            }
        }



        public System.Collections.Generic.List<Tuple<Welbetor.LS.PFData.MetaData.LightSource, Welbetor.LS.PFData.MetaData.LightSourceParameter>> LightSourceList
        {
            // Each light source is paired with its parameter object; null follows the same chain
            // as BaseChNumber.
            get
            {
                if (this.MetaChannel == null)
                {
                    return null;
                }

                return this.MetaChannel.LightSourceList;
            }
        }

        public Welbetor.LS.PFData.MetaData.EmissionFilter EmissionFilter
        {
            get
            {
                if (this.MetaChannel == null)
                {
                    return null;
                }

                return this.MetaChannel.EmissionFilter;
            }
        }

        /// <summary>
        /// AnalysisChからのAnalysisクラスの演算結果のチャンネル
        /// AnalysisChがnullなら返さないよ。
        /// </summary>
        public Channel VirtualChannel
        {
            get
            {
                if (this.AnalysisCh == null)
                {
                    return null;
                }

                return this.AnalysisCh.VirtualCh;
            }
        }

        public int? VirtualChNumber
        {
            // Null when AnalysisCh or its virtual channel is missing; otherwise the virtual
            // channel's Number.
            get
            {
                if (this.VirtualChannel == null)
                {
                    return null;
                }

                return this.VirtualChannel.Number;
            }
        }

        /// <summary>
        /// 表示文字。
        /// VirtualChからのAnalysisクラスの演算結果のチャンネル
        /// VirtualChがnullなら返さないよ。
        /// </summary>
        public string ProjectionStr
        {
            get
            {
                if (this.VirtualChannel == null)
                {
                    return null;
                }

                // Each axis whose projection is not None adds a part with a leading space, in F,
                // T, Z order, written as the axis letter, a colon and the enum value's name. With
                // all three None the result is an empty string, whereas null means there is no
                // virtual channel.
                StringBuilder projectionStr = new StringBuilder();

                //F
                if (this.VirtualChannel.FProjection != ProjectionType.None)
                {
                    projectionStr.Append(" F:" + this.VirtualChannel.FProjection);
                }

                //T
                if (this.VirtualChannel.TProjection != ProjectionType.None)
                {
                    projectionStr.Append(" T:" + this.VirtualChannel.TProjection);
                }

                //Z
                if (this.VirtualChannel.ZProjection != ProjectionType.None)
                {
                    projectionStr.Append(" Z:" + this.VirtualChannel.ZProjection);
                }

                return projectionStr.ToString();
            }   
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// The attribute targets the event's backing field, which cannot be marked directly; the
        /// empty starting handler lets the event be raised without a null check.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        public void OnPropertyChanged(string name)
        {

            // From a background thread the event is queued on the application's dispatcher with
            // BeginInvoke, so handlers run later on the UI thread; on any other thread, or with no
            // running Application, it is raised at once.
            if (Application.Current != null && Thread.CurrentThread.IsBackground)
            {
                Action eventMethod = (() => { this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); });
                Application.Current.Dispatcher.BeginInvoke(eventMethod);
            }
            else
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion




        public AnalysisChannelView()
        {
            this.InitializeComponent();
            // Only mainPanel gets the control as DataContext, so bindings inside it reach the
            // properties above while the control's own DataContext stays inherited for bindings
            // set on it from outside.
            this.mainPanel.DataContext = this;
        }
    }
}
