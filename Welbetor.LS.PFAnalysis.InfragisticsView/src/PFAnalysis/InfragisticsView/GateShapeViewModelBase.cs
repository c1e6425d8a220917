/*
 * Abstract base for the view models of gate shapes drawn on an analysis chart, holding the gate's
 * parameters (Sources), its stroke brushes, a translucent fill, an edit flag, and its size and
 * position. Each settable property raises a change notification named after itself, while
 * properties computed in subclasses are refreshed only through UpdateProperty. Each subclass fixes
 * GateAnalysisType in its constructor. SetGraphParameterMinMax pushes one set of axis ranges and
 * scale types into the graph settings of every source.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public abstract class GateShapeViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Sources has no setter, so callers edit this list in place, and such edits raise no
        /// notification; it is never null here.
        /// </summary>
        private List<IGateParameter> sources = new List<IGateParameter>();
        /// <summary>
        /// Starts with one black brush so single-stroke shapes return a brush before Strokes is
        /// replaced; subclasses pick a brush by a source's index in Sources, so the two lists must
        /// stay aligned.
        /// </summary>
        private ObservableCollection<SolidColorBrush> strokes = new ObservableCollection<SolidColorBrush>
        {
            new SolidColorBrush { Color = Colors.Black }
        };
        private Brush fill = new SolidColorBrush { Color = Colors.Gray, Opacity = 0.1 };
        private bool isEdit = true;
        private double width;
        private double height;
        private double positionX;
        private double positionY;

        /// <summary>
        /// Subclasses raise notifications here for their getter-only stroke properties, which the
        /// Strokes setter does not announce; call it after Strokes or Sources change.
        /// </summary>
        public abstract void UpdateProperty();

        /// <summary>
        /// ゲート解析タイプ
        /// </summary>
        public GateAnalysisType GateAnalysisType { get; set; }

        /// <summary>
        /// 頂点対象パラメータ.
        /// ゲート頂点(ポリゴン等)から算出された抽出範囲に存在する要素を対象に集計を実施するパラメータ
        /// </summary>
        public List<IGateParameter> Sources
        {
            get { return sources; }
        }

        /// <summary>
        /// 抽出により分割された各ゲートを解析するときに使用するゲートパラメータ情報
        /// </summary>
        public IGateParameter GateParameterForDrawChart { get; set; }

        /// <summary>
        /// グラフ枠の色.Sourcesの数分を作成
        /// </summary>
        public ObservableCollection<SolidColorBrush> Strokes
        {
            get { return strokes; }
            set
            {
                // Only "Strokes" is announced; any derived Stroke property stays stale until
                // UpdateProperty is called.
                strokes = value;
                RaisePropertyChanged("Strokes");
            }
        }

        /// <summary>
        /// 塗りつぶしの色
        /// </summary>
        public Brush Fill
        {
            get { return fill; }
            set
            {
                fill = value;
                RaisePropertyChanged("Fill");
            }
        }

        /// <summary>
        /// アクティブになっているゲートか
        /// </summary>
        public bool IsEdit
        {
            get { return isEdit; }
            set
            {
                isEdit = value;
                RaisePropertyChanged("IsEdit");
            }
        }
        
        public double Width
        {
            get { return width; }
            set
            {
                width = value;
                RaisePropertyChanged("Width");
            }
        }

        public double Height
        {
            get { return height; }
            set
            {
                height = value;
                RaisePropertyChanged("Height");
            }
        }

        public double PositionX
        {
            get { return positionX; }
            set
            {
                positionX = value;
                RaisePropertyChanged("PositionX");
            }
        }

        public double PositionY
        {
            get { return positionY; }
            set
            {
                positionY = value;
                RaisePropertyChanged("PositionY");
            }
        }

        #region 各ゲートが保有するパラメータのスケール指定

        /// <summary>
        /// 解析グラフの一旦を決定する。XY座標は矩形ゲートの座標点から算出し各ゲートのスケール情報に設定する
        /// </summary>
        public void SetGraphParameterMinMax(decimal minX, decimal minY, decimal maxX, decimal maxY,
            GraphScaleType graphScaleTypeX, GraphScaleType graphScaleTypeY)
        {
            // The X range and scale are set on every source; an empty Sources leaves everything
            // unchanged.
            foreach (var param in Sources)
            {
                param.GraphParameter.XAxis.Min = minX;
                param.GraphParameter.XAxis.Max = maxX;
                param.GraphParameter.GraphScaleX = graphScaleTypeX;

                // Y軸を持たないパラメータマネージャは除外
                if (param is LinearParameter) continue;

                // Reached only for sources that are not LinearParameter, so a linear source keeps
                // its previous Y range and scale.
                param.GraphParameter.YAxis.Min = minY;
                param.GraphParameter.YAxis.Max = maxY;
                param.GraphParameter.GraphScaleY = graphScaleTypeY;
            }
        }

        #endregion
    }
}
