/*
 * Previews a deep-image gate on the image currently shown and colours region outlines by the
 * result. PreviewGate stores the brushes and builds a GatePreviewSetting from the current well,
 * field, time point, Z and parent object IDs. It writes that setting and a single-preview analysis
 * range into the edit protocol, then shows a modal window whose view model starts the preview.
 * ShowSinglePreviewResult is the callback: it recolours the regions listed under each gate name
 * and then refreshes the region view on the dispatcher. ResetResult empties the parent feature
 * lists that the preview setting reads.
 */
using MeasurementMetaDataManager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ControlLibrary.Graph;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFImage;
using Welbetor.LS.PFUtility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImageViewMLGateDeepImageGateViewModel : ImageViewMLGateCommonViewModel
    {
        /// <summary>
        /// Only stored and returned through DeepParameterKey.
        /// </summary>
        private string deepParameterKey = null;


        public DeepLearningEngineSetting DeepLearningEngineSetting
        {
            get
            {
                return AppProvider.Current.SettingProvider.DeepLearningEngineSetting;
            }
        }

        public PythonSetting PythonSetting
        {
            get
            {
                return AppProvider.Current.SettingProvider.SystemSetting.PythonSetting;
            }
        }


        public string DeepParameterKey
        {
            get { return deepParameterKey; }
            set { deepParameterKey = value; }
        }





        public override void ResetResult()
        {
            parentFeatureDataList.Clear();
            parentFeatureDataIDs.Clear();
        }



        /// <summary>
        /// Parent IDs are read from each parent row's ID column and converted with
        /// Convert.ChangeType, so a value of any type convertible to Int64 is accepted.
        /// RegionSource.LinkTreesDic must contain TargetNode, or the lookup throws.
        /// </summary>
        public GatePreviewSetting CreateGatePreviewSetting(IGateParameter paramter)
        {
            var deepParameter = paramter as DeepImageParameter;
            // A Z index is passed only when the Z target is Slice; otherwise it is null.
            int? fixedZ = WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget == ZTargetEnum.Slice ? (int?)ZIndex : null;

            var idLong = new long[parentFeatureDataList.Count];
            var idName = ObjectData.GetIDColumnName();
            for (int i = 0; i < parentFeatureDataList.Count; i++)
            {
                var id = (object)parentFeatureDataList[i].DataDic[idName];
                idLong[i] = (long)Convert.ChangeType(id, typeof(Int64));

            }
            DeepImageGatePreviewSetting deepImageGatePreviewSetting = new DeepImageGatePreviewSetting()
            {
                Column = SelectWell.Well.Column,
                Row = SelectWell.Well.Row,
                Field = FIndex,
                TimePoint = TIndex,
                AnalysisZ = fixedZ,
                DeepImageParameter = deepParameter,
                YRegionsDictionary = RegionSource.YRegionsDic,
                LinkTrees = RegionSource.LinkTreesDic[TargetNode],

                ParentIDs = idLong
            };

            return new GatePreviewSetting()
            {
                DeepImageGatePreviewSetting = deepImageGatePreviewSetting,
            };
        }


        /// <summary>
        /// If the parameter is not a DeepImageParameter, the as-cast passes null on as the
        /// preview's parameter.
        /// </summary>
        public override void PreviewGate(int count, IGateParameter paramter, Dictionary<int, Brush> brushLabelDic, Dictionary<string, Brush> brushGateNameDic)
        {
            var deepParameter = paramter as DeepImageParameter;

            // プレビュー前にブラシを更新して、一括色変更時にプレビュー結果を減らす
            BrushLabelDic = brushLabelDic;
            BrushGateNameDic = brushGateNameDic;

            var gatePreviewSetting = CreateGatePreviewSetting(deepParameter);
            StartSinglePreviewGate(count, gatePreviewSetting);
        }



        /// <summary>
        /// The setting and analysis range go into the edit protocol before the preview starts.
        /// ShowDialog blocks until the window closes, and only then is the view model disposed.
        /// Each preview task is named "GatePreview_" followed by count.
        /// </summary>
        private void StartSinglePreviewGate(int count, GatePreviewSetting setting)
        {
            WindowItemProvider.EditProtocol.Source.GatePreviewSetting = setting;
            AnalysisRangeSetting analysisRangeSetting = GetSinglePreviewAnalysisRangeSetting();
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(analysisRangeSetting);

            var VM = new AnalyzeSingleViewModel() { ProgressVisibility = false, RemainingTimeVisibility = false };
            var win = new AnalyzeSingleWindow();
            win.Owner = ViewModelBase.GetTargetWindow(this);
            win.DataContext = VM;
            VM.StartGatePreview("GatePreview_" + count.ToString(), ShowSinglePreviewResult);
            win.ShowDialog();
            VM.Dispose();
        }





        /// <summary>
        /// e must be a GatePreviewCallbackInfo. The recolouring runs only when BrushLabelDic is
        /// set, but it iterates BrushGateNameDic. Gate names absent from the result are skipped,
        /// and every feature ID in the result must be a key of RegionsDic.
        /// </summary>
        public override void ShowSinglePreviewResult(object sender, EventArgs e)
        {
            var previewInfo = e as GatePreviewCallbackInfo;
            if (BrushLabelDic != null)
            {
                var dic = previewInfo.GateDic;
                // プレビュー結果でブラッシュを更新
                foreach (var info in BrushGateNameDic)
                {
                    var name = info.Key;
                    var brush = info.Value;
                    if (dic.ContainsKey(name))
                    {
                        var featureIDArray = dic[name];
                        foreach (var id in featureIDArray)
                        {
                            var regionVMList = RegionsDic[id];
                            foreach (var regionVM in regionVMList)
                            {
                                regionVM.OutlineBrush = brush;
                            }
                        }
                    }
                }
            }


            base.ImageWidth = ImageWidth;
            base.ImageHeight = ImageHeight;

            // Drawingスレッド以外で部品の更新を行うと、プロパティの部品表示が正でなくなる
            Action action = Regions.UpdateRegionView;
            // Invoke waits until UpdateRegionView has run on the application dispatcher before the
            // callback returns.
            Application.Current.Dispatcher.Invoke(action);
        }

    }


}
