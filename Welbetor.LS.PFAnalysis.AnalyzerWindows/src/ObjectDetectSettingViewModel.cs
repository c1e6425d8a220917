/*
 * Wraps one ObjectDetectSetting and its ordered chain of imaging methods for the UI, holding them
 * as a flat list (ImagingMethodViewModels) outside editing and as typed groups (MethodGroups)
 * during editing. SetSource builds the flat list from Source and resolves the reference channel.
 * MakeMethodGroupToEditing snapshots the algorithm and description, then builds grouped view
 * models over cloned methods. The commit, preview, write-back and rollback methods then move the
 * edited chain into Source or a target setting, or restore the snapshot. GetWork is handed to
 * every method view model to resolve input names against previous output, source channels, local
 * outputs and the global working images of this and earlier settings.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ObjectDetectSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Alias of NotSpecified that GetWork returns for inputs meaning "the previous method's
        /// output".
        /// </summary>
        public static readonly WorkingDataViewModel InputPreviousResult
            = WorkingDataViewModel.NotSpecified;

        public ObjectDetectSettingViewModel()
        {
            
        }

        private ObjectDetectSetting source;
        /// <summary>
        /// The setter also raises Name because Name reads straight from Source.
        /// </summary>
        public ObjectDetectSetting Source
        {
            private set
            {
                source = value;
                RaisePropertyChanged("Source");
                RaisePropertyChanged("Name");
            }
            get { return source; }
        }

        public ObjectDetectSettingViewModel(ObjectDetectSetting source, int index,
            Func<IEnumerable<WorkingDataViewModel>> getGlovalWorkingImages,
            IEnumerable<ImagingMethodViewModel> selectableMethods,
            Action raiseUpdateGlovalWorkingImages,
            Action<WorkingDataViewModel> raiseRemoveGlovalInputReference)
        {
            Index = index;
            // SetSource runs after Index is assigned; GetWork compares Index with that of other
            // settings when filtering global working images.
            SetSource(source, getGlovalWorkingImages, selectableMethods, 
                raiseUpdateGlovalWorkingImages, raiseRemoveGlovalInputReference);
        }

        public void SetSource(ObjectDetectSetting source,
            Func<IEnumerable<WorkingDataViewModel>> getGlovalWorkingImages,
            IEnumerable<ImagingMethodViewModel> selectableMethods,
            Action raiseUpdateGlovalWorkingImages,
            Action<WorkingDataViewModel> raiseRemoveGlovalInputReference)
        {
            Source = source;
            AllSelectableMethods = selectableMethods;
            GetGlovalWorkingImages = getGlovalWorkingImages;
            // Marks the result image as owned by this setting, so GetWork's global search can
            // compare its owner's Index with the requester's.
            ResultImageViewModel.OwnedObjectDetectSetting = this;
            RaiseUpdateGlovalWorkingImages = raiseUpdateGlovalWorkingImages;
            RaiseRemoveGlovalInputReference = raiseRemoveGlovalInputReference;

            imagingMethodViewModels.Clear();
            var mIndex = 1;
            // Method view models wrap the Source items themselves, not clones, and are numbered
            // from 1 in algorithm order.
            foreach (var item in source.ImagingAlgorithm)
            {
                var vm = new ImagingMethodViewModel(item, this, GetWork)
                {
                    Index = mIndex,
                    GetGlovalWorkingImages = GetGlovalWorkingImages,
                    GetLocalWorkingImages = GetLocalWorkingImages,
                    GetPreviousItemType = GetPreviousItemType
                };
                mIndex++;
                imagingMethodViewModels.Add(vm);
            }
            // Last() throws if the algorithm has no methods, so Source must hold at least one
            // method.
            imagingMethodViewModels.Last().IsLastItem = true;

            var datacollectManager = AppProvider.Current.WindowItem.EditProtocol.Source;
            var measurement = AppProvider.Current.WindowItem.ViewMeasurement.MeasurementBlock;
            var channels = ProtocolProvider.GetCanUseChannel(datacollectManager, measurement.ChannelList);
            // SingleOrDefault gives null when no usable channel has the reference number and
            // throws if more than one does; the Channel setter then refreshes the light source and
            // emission properties.
            this.Channel = channels.SingleOrDefault(item => item.VirtualCh.Number == ReferenceChannel);
        }

        public AdvancedPreviewPaneViewModel AdvancedPreviewPaneViewModel { get; set; }

        WorkingDataViewModel resultImageViewModel = new WorkingDataViewModel()
        {
            AnalysisObjectType = AnalysisObjectType.Object,
            WorkType = EWorkType.Result
        };

        public WorkingDataViewModel ResultImageViewModel
        {
            get { return resultImageViewModel; }
            private set { resultImageViewModel = value; }
        }


        /// <summary>
        /// Resolves an input name for a method, in a fixed order: empty name, previous output,
        /// source channel, the literal "ReferenceNone", this setting's outputs, then global
        /// outputs; LostReference is returned when none match.
        /// </summary>
        public WorkingDataViewModel GetWork(ImagingMethodViewModel vm, string workName)
        {

            // An empty name means "previous output" for ordinary methods, but deep-learning
            // methods get ReferenceNone instead.
            if (string.IsNullOrEmpty(workName))
            {
                if (vm.IsDeepLearning == false)
                    return InputPreviousResult;
                else
                    return WorkingDataViewModel.ReferenceNone;
            }
            if (workName.Contains(ProtocolProvider.PREVIOUSOUTPUT))
            {
                return InputPreviousResult;
            }

            // Contains matches anywhere in the name, and Replace strips every occurrence of the
            // constant, so the constant followed by "3" resolves to channel 3.
            if (workName.Contains(ProtocolProvider.SRCCH))
            {
                var chStr = workName.Replace(ProtocolProvider.SRCCH, string.Empty);
                int chNo;
                // If the rest is not an integer, TryParse leaves chNo at 0, so channel 0 is looked
                // up.
                int.TryParse(chStr, out chNo);
                return GetChannelImage(chNo);
            }

            if (workName == "ReferenceNone")
                return WorkingDataViewModel.ReferenceNone;

            // In editing mode the grouped view models are current, otherwise the flat list; the
            // first method whose output has this name wins.
            var searchResult = IsEditingMode
                ? MethodGroups.SelectMany(gr => gr, (gr, me) => me).Where(me => me.Output.Name == workName).Select(me => me.Output).ToList()
                : ImagingMethodViewModels.Select(me => me).Where(me => me.Output.Name == workName).Select(me => me.Output).ToList();
            if (searchResult.Count() > 0)
                return searchResult.First();

            var searchResult2 = GetGlovalWorkingImages.Invoke()
                .Where(o => o.Name == workName && !(o.OwnedObjectDetectSetting.Index > vm.OwnedObjectDetectSetting.Index));
            if (searchResult2.Count() > 0)
                return searchResult2.First();

            return WorkingDataViewModel.LostReference;
        }


        /// <summary>
        /// Returns null when no channel-source image has this number; SingleOrDefault throws if two
        /// do.
        /// </summary>
        public WorkingDataViewModel GetChannelImage(int ch)
        {
            return GetGlovalWorkingImages.Invoke()
                .SingleOrDefault(w => w.WorkType == EWorkType.ChannelSource && w.SourceChannelNo == ch);
        }



       

        public string Caption { get { return Source.Caption; } }

        public int Index { get; set; }

        /// <summary>
        /// Writes through to Source without recomputing Channel; SetSource is what resolves Channel
        /// from this number.
        /// </summary>
        public int ReferenceChannel
        {
            get
            {
                return Source.ReferenceChannel;
            }
            set
            {
                Source.ReferenceChannel = value;
                RaisePropertyChanged("ReferenceChannel");
            }
        }

        private AnalysisChannel channel;
        public AnalysisChannel Channel
        {
            get
            {
                return channel;
            }
            set
            {
                channel = value;
                RaisePropertyChanged("Channel");
                RaisePropertyChanged("LightSourceName");
                RaisePropertyChanged("LightSourceWaveLength");
                RaisePropertyChanged("EmissionName");
                RaisePropertyChanged("EmissionWaveLength");
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when there is no channel or it has no light
        /// sources.
        /// </summary>
        public List<Tuple<PFData.MetaData.LightSource, PFData.MetaData.LightSourceParameter>> LightSourceList
        {
            get
            {
                if (channel == null || channel.MetaCh.LightSourceList.Count == 0)
                    return null;
                else
                    return channel.MetaCh.LightSourceList;
            }
        }

        /// <summary>
        /// Reports only the first light source's wavelength, null when none is available.
        /// </summary>
        public int? LightSourceWaveLength
        {
            get
            {
                if (channel == null || channel.MetaCh.LightSourceList.Count == 0)
                    return null;
                else
                    return channel.MetaCh.LightSourceList[0].Item1.WaveLength;
            }
        }

        public string EmissionName
        {
            get
            {
                if (channel == null || channel.MetaCh.EmissionFilter == null)
                    return null;
                else
                    return channel.MetaCh.EmissionFilter.Name;
            }
        }

        public int? EmissionWaveLength
        {
            get
            {
                if (channel == null || channel.MetaCh.EmissionFilter == null)
                    return null;
                else
                    return channel.MetaCh.EmissionFilter.BandCenter;
            }
        }

        public string Description { get { return Source.Description; } }


       

        RelayCommand editDescriptionCommand;
        public System.Windows.Input.ICommand EditDescriptionCommand
        {
            get
            {
                if (editDescriptionCommand == null)
                    editDescriptionCommand = new RelayCommand(
                    () => EditDescription(),
                    () => true);
                return editDescriptionCommand;
            }
        }
        /// <summary>
        /// The description changes only when the dialog returns true; cancelling or closing leaves
        /// Source untouched.
        /// </summary>
        private void EditDescription()
        {
            var editor = new TextEditorWindow();
            editor.Owner = GetTargetWindow(this);
            editor.Title = "Edit Description";
            editor.Text = Source.Description;
            if (editor.ShowDialog() == true)
            {
                Source.Description = editor.Text;
                RaisePropertyChanged("Description");
            }
        }


        /// <summary>
        /// Walks methods in group order and returns the output type of the last one whose Index is
        /// below targetIndex, or Label if none is. With indices 1, 2, 3 and targetIndex 3, method
        /// 2's output type is returned. This relies on Index following group order, which
        /// ReAssignMethodsIndex maintains.
        /// </summary>
        public AnalysisObjectType GetPreviousItemType(int targetIndex)
        {
            var result = AnalysisObjectType.Label;
            foreach (var gr in MethodGroups)
                foreach (var me in gr)
                {
                    if (me.Index >= targetIndex)
                        return result;
                    result = me.Output.AnalysisObjectType;
                }
            return result;
        }


        /// <summary>
        /// The query is lazy, so each enumeration reflects the groups as they are at that moment.
        /// </summary>
        public IEnumerable<WorkingDataViewModel> GetLocalWorkingImages()
        {
            return MethodGroups.SelectMany(gr => gr, (gr, me) => me.Output);
        }


        public Func<IEnumerable<WorkingDataViewModel>> GetGlovalWorkingImages { set; get; }


        public Action RaiseUpdateGlovalWorkingImages { set; get; }

        public Action<WorkingDataViewModel> RaiseRemoveGlovalInputReference { set; get; }


        /// <summary>
        /// Renumbers every grouped method 1..n in group order so Index comparisons in
        /// GetPreviousItemType stay consistent after methods are added, removed or moved.
        /// </summary>
        public void ReAssignMethodsIndex()
        {
            var imagingMethodVMs = MethodGroups.SelectMany(gr => gr, (gr, me) => me).ToList();
            var mIndex = 1;
            foreach (var item in imagingMethodVMs)
                item.Index = mIndex++;
        }


        private IEnumerable<ImagingMethodViewModel> AllSelectableMethods { set; get; }

        ObservableCollection<ImagingMethodViewModel> imagingMethodViewModels =
            new ObservableCollection<ImagingMethodViewModel>();

        public ObservableCollection<ImagingMethodViewModel> ImagingMethodViewModels
        { get { return imagingMethodViewModels; } set { imagingMethodViewModels = value; } }

        public ObservableCollection<ImagingMethodGroupViewModel>
            MethodGroups { get { return methodGroupVMs; } }
        /// <summary>
        /// MethodGroups returns this same instance; MakeMethodGroupToEditing refills it rather than
        /// replacing it.
        /// </summary>
        public ObservableCollection<ImagingMethodGroupViewModel>
            methodGroupVMs = new ObservableCollection<ImagingMethodGroupViewModel>();

        /// <summary>
        /// Enters editing: the deep-cloned algorithm and description become the rollback and
        /// change-detection baseline, and the view models work on clones so Source is unchanged
        /// until a commit.
        /// </summary>
        public void MakeMethodGroupToEditing()
        {
            var imagingMethodVMs = new List<ImagingMethodViewModel>();
            var mIndex = 1;

            editPreviousImagingAlgorithm = Source.ImagingAlgorithm.Clone(true);
            this.editPreviousDescription = Source.Description == null ? Source.Description : Source.Description.Clone().ToString();
            foreach (var item in source.ImagingAlgorithm)
            {
                var vm = new ImagingMethodViewModel(item.Clone(true), this, GetWork)
                {
                    Index = mIndex,
                    GetGlovalWorkingImages = GetGlovalWorkingImages,
                    GetLocalWorkingImages = GetLocalWorkingImages,
                    GetPreviousItemType = GetPreviousItemType
                };
                mIndex++;                
                imagingMethodVMs.Add(vm);
            }

            // Basic-mode algorithms use the basic grouping rule; every other mode uses the default
            // one.
            var orderRule = Source.ImagingAlgorithm.Mode == AlgorithmType.Basic
                ? GroupingRule.BasicDefault
                : GroupingRule.Default;
            // This local list shadows the methodGroupVMs field until it is copied into
            // MethodGroups below.
            var methodGroupVMs = orderRule.Select(mtype => new ImagingMethodGroupViewModel(mtype, this)).ToList();

            foreach (var gvm in methodGroupVMs)
            {
                // A method goes into every group whose types include its method type, and a method
                // matching no group appears in none of them.
                var methods = imagingMethodVMs.Where(im => gvm.AnalysisMethodTypes.Contains(im.AnalysisMethodType));
                if (methods != null)
                    gvm.SetSource(methods, GetLocalWorkingImages, AllSelectableMethods);
                gvm.SetExpanderForCount();
            }

            // Last() needs the grouping rule to yield at least one group.
            methodGroupVMs.Last().IsLastItem = true;

            // Refills the existing collection so bindings to MethodGroups see the change through
            // collection notifications.
            MethodGroups.Clear();
            foreach (var w in methodGroupVMs)
                MethodGroups.Add(w);
        }

        /// <summary>
        /// Permanent commit: Source's algorithm and the flat list are both rebuilt from the grouped
        /// methods in group order, and only the final method keeps IsLastItem.
        /// </summary>
        public void CommitEditingToSource()
        {
            Source.ImagingAlgorithm.Clear();
            ImagingMethodViewModels.Clear();
            var allMethodsVMs = MethodGroups.SelectMany(gr => gr, (gr, met) => met);
            foreach (var methVM in allMethodsVMs)
            {
                methVM.CommitToSource(true);
                ImagingMethodViewModels.Add(methVM);
                Source.ImagingAlgorithm.Add(methVM.Source);
                methVM.IsLastItem = false;
            }
            // allMethodsVMs is a deferred query, so it is enumerated again here; Last() throws if
            // no group holds a method.
            allMethodsVMs.Last().IsLastItem = true;
        }

        /// <summary>
        /// Writes the edits into Source with a non-final commit and leaves the flat list as it was;
        /// CheckObjectDetectionSettingChange relies on this.
        /// </summary>
        public void PreviewCommitEditingToSource()
        {
            Source.ImagingAlgorithm.Clear();
            var allMethodsVMs = MethodGroups.SelectMany(gr => gr, (gr, met) => met);
            foreach (var methVM in allMethodsVMs)
            {
                methVM.CommitToSource(false);
                Source.ImagingAlgorithm.Add(methVM.Source);
            }
            allMethodsVMs.Last().IsLastItem = true;
        }

        /// <summary>
        /// Builds a copy of Source whose algorithm holds the current edited methods, leaving
        /// Source's own algorithm list untouched.
        /// </summary>
        public ObjectDetectSetting GetSourceFromEditing()
        {
            var result = Source.Clone() as ObjectDetectSetting;
            result.ImagingAlgorithm.Clear();
            var allMethodsVMs = MethodGroups.SelectMany(gr => gr, (gr, met) => met);
            foreach (var methVM in allMethodsVMs)
            {
                methVM.CommitToSource(false);
                result.ImagingAlgorithm.Add(methVM.Source);
            }
            return result;
        }

        /// <summary>
        /// Writes methods into Source up to and including terminateMethod; returns false if it was
        /// not reached, in which case every method has been written.
        /// </summary>
        public bool WriteBackEditingToSource(ImagingMethodViewModel terminateMethod)
        {
            Source.ImagingAlgorithm.Clear();
            var allMethodsVMs = MethodGroups.SelectMany(gr => gr, (gr, met) => met);
            foreach (var methVM in allMethodsVMs)
            {
                methVM.CommitToSource(false);
                Source.ImagingAlgorithm.Add(methVM.Source);
                if (methVM == terminateMethod)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Fills setting with the methods before the one whose output name matches terminateMethod,
        /// leaving that method out. Returns false when nothing matches, with all methods copied.
        /// </summary>
        public bool GetSourceFromBackEditing(ImagingMethod terminateMethod, ObjectDetectSetting setting, string name)
        {
            setting.ImagingAlgorithm.Clear();
            var allMethodsVMs = MethodGroups.SelectMany(gr => gr, (gr, met) => met);
            foreach (var methVM in allMethodsVMs)
            {
                methVM.CommitToSource(false);
                if (methVM.Source.OutputObjectName == terminateMethod.OutputObjectName)
                {
                    // When the match is the first method, a placeholder AddSImage step reading
                    // PreviousOutput with value 0.0 is added so the chain is not empty; for name
                    // "Nuc" its output is "Nuc[1]AddSImage".
                    if (setting.ImagingAlgorithm.Count == 0)
                    {
                        var newMethod = new ImagingMethod()
                        {
                            MethodName = AnalysisMethodName.AddSImage,
                            MethodType = AnalysisMethodType.BASIC_CLASSIFIER,
                            MLParameter = null,
                            OutputObjectName = name + "[1]AddSImage",
                            ParameterList = new List<IValueData>(){new ValueData<string>(){
                             Name = "src", Value = "PreviousOutput" },
                             new ValueData<double>(){
                             Name = "value", Value = 0.0 }}
                        };
                        setting.ImagingAlgorithm.Add(newMethod);
                    }
                    return true;
                }
                setting.ImagingAlgorithm.Add(methVM.Source);
            }
            return false;
        }

        /// <summary>
        /// Like GetSourceFromBackEditing, but the matching method is included and no placeholder is
        /// added.
        /// </summary>
        public bool GetSourceFromBackEditingRegion(ImagingMethod terminateMethod, ObjectDetectSetting setting, string name)
        {
            setting.ImagingAlgorithm.Clear();
            var allMethodsVMs = MethodGroups.SelectMany(gr => gr, (gr, met) => met);
            foreach (var methVM in allMethodsVMs)
            {
                methVM.CommitToSource(false);
                if (methVM.Source.OutputObjectName == terminateMethod.OutputObjectName)
                {
                    setting.ImagingAlgorithm.Add(methVM.Source);
                    return true;
                }
                
                setting.ImagingAlgorithm.Add(methVM.Source);
            }
            return false;
        }

        /// <summary>
        /// Copies methods up to and including the match, inserting the placeholder first when
        /// nothing precedes it, then replaces the whole chain with
        /// ProtocolProvider.ConvertAdvanceMethod's result using the setting's name, reference
        /// channel, classifier name and convertDic.
        /// </summary>
        public bool GetSourceFromBackEditingBasic(ImagingMethod terminateMethod, ObjectDetectSetting setting, string name, Dictionary<string, string> convertDic)
        {
            setting.ImagingAlgorithm.Clear();
            var allMethodsVMs = MethodGroups.SelectMany(gr => gr, (gr, met) => met);
            foreach (var methVM in allMethodsVMs)
            {
                methVM.CommitToSource(false);
                if (methVM.Source.OutputObjectName == terminateMethod.OutputObjectName)
                {
                    if (setting.ImagingAlgorithm.Count == 0)
                    {
                        var newMethod = new ImagingMethod()
                        {
                            MethodName = AnalysisMethodName.AddSImage,
                            MethodType = AnalysisMethodType.BASIC_CLASSIFIER,
                            MLParameter = null,
                            OutputObjectName = name + "[1]AddSImage",
                            ParameterList = new List<IValueData>(){new ValueData<string>(){
                             Name = "src", Value = "PreviousOutput" },
                             new ValueData<double>(){
                             Name = "value", Value = 0.0 }}
                        };
                        setting.ImagingAlgorithm.Add(newMethod);
                    }
                    setting.ImagingAlgorithm.Add(methVM.Source);
                    var temp = setting.ImagingAlgorithm;
                    setting.ImagingAlgorithm = ProtocolProvider.ConvertAdvanceMethod(setting.Name, setting.ReferenceChannel,
                        setting.ImagingAlgorithm.ClassifierName, temp, convertDic);
                    return true;
                }
                setting.ImagingAlgorithm.Add(methVM.Source);
            }
            return false;
        }

        /// <summary>
        /// Baseline captured by MakeMethodGroupToEditing; RollbackToPreEditing and
        /// CheckObjectDetectionSettingChange read it, so editing must have started first.
        /// </summary>
        Model.ImagingAlgorithm editPreviousImagingAlgorithm;
        string editPreviousDescription;

        /// <summary>
        /// Puts the snapshot back into Source and rebuilds the flat list over its items;
        /// MethodGroups is not touched.
        /// </summary>
        public void RollbackToPreEditing()
        {
            Source.ImagingAlgorithm = editPreviousImagingAlgorithm;
            Source.Description = editPreviousDescription;
            ImagingMethodViewModels.Clear();
            var imIndex = 1;
            foreach (var item in source.ImagingAlgorithm)
            {
                var vm = new ImagingMethodViewModel(item, this, GetWork)
                {
                    Index = imIndex,
                    GetGlovalWorkingImages = GetGlovalWorkingImages,
                    GetLocalWorkingImages = GetLocalWorkingImages,
                    GetPreviousItemType = GetPreviousItemType
                };
                // Each restored method drops parameters it does not use from its source before it
                // is listed.
                vm.RemoveNotUsedParameterFromSource();

                ImagingMethodViewModels.Add(vm);
                imIndex++;
            }
            ImagingMethodViewModels.Last().IsLastItem = true;
        }


        /// <summary>
        /// Has a side effect: the preview commit writes the current edits into Source before
        /// comparing. Algorithms are compared by the string forms of GetElement(false), and
        /// descriptions by string equality, so two nulls count as unchanged.
        /// </summary>
        public bool CheckObjectDetectionSettingChange()
        {
            PreviewCommitEditingToSource();

            bool description = Source.Description != editPreviousDescription;
            string current = Source.ImagingAlgorithm.GetElement(false).ToString();
            string previous = editPreviousImagingAlgorithm.GetElement(false).ToString();

            bool algorithm = current != previous;
            return description || algorithm;
        }


        /// <summary>
        /// True when no grouped method reports an error, including when there are no methods at
        /// all.
        /// </summary>
        public bool Verified
        {
            get
            {
                return MethodGroups.All(gr => gr.All(met => !met.IsErrorOccurring));
            }
        }

        internal void CheckOrderInputReference()
        {
            // Materialised once so every method is checked and then validated in a single pass
            // over a fixed list.
            var allMethodsVMs = MethodGroups.SelectMany(grp => grp, (grp, met) => met).ToList();
            foreach (var item in allMethodsVMs)
            {
                item.CheckOrderInputReference();
                item.ValidateInput();
            }
        }

        /// <summary>
        /// Refreshes each method's usable images before notifying the global owner; SetSource must
        /// have supplied the callback.
        /// </summary>
        internal void RaiseUpdateUsableWorkingImages()
        {
            var methods = MethodGroups.SelectMany(grp => grp, (grp, met) => met);
            foreach (var e in methods)
            {
                e.UpdateUsableWorkingImages();
            }
            RaiseUpdateGlovalWorkingImages();
        }


        public string Name
        {
            get { return Source.Name; }
        }

        bool isLinkObject;
        /// <summary>
        /// DoSinglePreview depends on this flag, so its change is raised too.
        /// </summary>
        public bool IsLinkObject
        {
            set
            {
                isLinkObject = value;
                RaisePropertyChanged("IsLinkObject");
                RaisePropertyChanged("DoSinglePreview");
            }
            get
            {
                return isLinkObject;
            }
        }

        bool isIdle;
        /// <summary>
        /// DoSinglePreview also depends on this flag, so its change is raised as well.
        /// </summary>
        public bool IsIdle
        {
            set
            {
                isIdle = value;
                RaisePropertyChanged("IsIdle");
                RaisePropertyChanged("DoSinglePreview");
            }
            get
            {
                return isIdle;
            }
        }

        /// <summary>
        /// Single preview is offered only when the setting is both idle and a link object.
        /// </summary>
        public bool DoSinglePreview
        {
            get { return isIdle && isLinkObject; }
        }


        /// <summary>
        /// Chooses whether GetWork resolves local outputs from MethodGroups (true) or
        /// ImagingMethodViewModels (false).
        /// </summary>
        public bool IsEditingMode { set; get; }

        public System.Windows.Input.ICommand StartSingleObjectAnalysisCommand { get { return null; } }

        public System.Windows.Input.ICommand StopSingleObjectAnalysisCommand { get { return null; } }
    }
}
