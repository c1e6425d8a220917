/*
 * View-model that edits one logical-operator gate for the gate-assembly screen. Every
 * gate-specific value lives in Source, which the operator and frame properties read and write
 * through a LogicGateParameter cast. One constructor loads an existing GateInfo and the other
 * builds a new gate and also keeps a caption-validation callback. GetGateInfo turns the edited
 * state back into a GateInfo tagged as a logic gate.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PF.ControlLibrary;
using System;
using System.Drawing;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 論理和・論理積等ゲートバインディング要
    /// </summary>
    public class AssembleGateLogicInfoViewModel : AssembleGateInfoViewModelBase
    {
        #region Properties

        /// <summary>
        /// 論理演算子の演算子
        /// </summary>
        public LogicOperator LogicOperator
        {
            get
            {
                // Source must be a LogicGateParameter: with any other type the as-cast gives null
                // and this access throws, and the setter below has the same precondition.
                return (Source as LogicGateParameter).LogicalFormula;
            }
            set
            {
                (Source as LogicGateParameter).LogicalFormula = value;
            }
        }

        /// <summary>
        /// 計算に使用するフレーム
        /// </summary>
        public string CalcNode
        {
            get
            {
                // Reads straight from the shared parameter object, so whatever is stored in Source
                // is the value the next GateInfo carries.
                return (Source as LogicGateParameter).CalcNode;
            }
            set
            {
                (Source as LogicGateParameter).CalcNode = value;
            }
        }

        /// <summary>
        /// 表示色
        /// </summary>
        private System.Windows.Media.Color color;
        /// <summary>
        /// 表示色
        /// </summary>
        public System.Windows.Media.Color Color
        {
            get
            {
                return this.color;
            }

            set
            {
                this.color = value;
                // Raising the change notification lets bound color pickers and previews redraw,
                // which the Source-backed properties above do not do.
                RaisePropertyChanged("Color");
            }
        }


        #endregion

        /// <summary>
        /// GateInfoから生成
        /// </summary>
        /// <param name="gateInfo">元になるゲート情報</param>
        /// <param name="gateInfos"></param>
        /// <param name="targetNode"></param>
        public AssembleGateLogicInfoViewModel(GateInfo gateInfo, List<GateInfo> gateInfos, string targetNode)
        {
            Caption = gateInfo.Caption;
            Name = gateInfo.Name;
            Color = gateInfo.Color;
            TargetNode = targetNode;
            ParentNode = gateInfo.ParentNode;
            GraphName = gateInfo.GraphName;
            // Source points at the GateInfo's parameter object, so edits through LogicOperator and
            // CalcNode change that parameter rather than a separate one, and UpdateCaptionAction
            // is left unset on this path.
            Source = (IGateParameter)gateInfo.GateParamter;
        }

        /// <summary>
        /// 新規作成用
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="name"></param>
        /// <param name="targetNode"></param>
        /// <param name="parentNode"></param>
        /// <param name="graphName"></param>
        public AssembleGateLogicInfoViewModel(string caption, string name, string targetNode, string parentNode, string graphName, System.Windows.Media.Color color, IGateParameter gateParamter, Action validateCaption)
        {
            Caption = caption;
            Name = name;
            Color = color;
            TargetNode = targetNode;
            ParentNode = parentNode;
            GraphName = graphName;
            Source = gateParamter;
            // Only the new-gate path stores the caption-validation callback.
            UpdateCaptionAction = validateCaption;
        }

        public override GateInfo GetGateInfo()
        {
            // Caption is trimmed, so "  OR1 " is saved as "OR1"; a null Caption would throw here.
            // GateParamter receives the same Source reference that this view-model edits.
            return new GateInfo
            {
                Name = Name,
                Caption = Caption.Trim(),
                Color = Color,
                ParentNode = ParentNode,
                GraphName = GraphName,
                GateAnalysis = GateAnalysisType.LogicGate,
                GateParamter = Source,
            };
        }

    }
}
