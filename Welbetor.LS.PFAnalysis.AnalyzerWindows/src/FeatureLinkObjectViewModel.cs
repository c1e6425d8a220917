/*
 * Edits which features, channels and group functions to output for one detected object. Initialize
 * builds shape, intensity and texture item lists and group-function items, checking each one that
 * matches an entry in the given selected features. It also subscribes every item's ChangeOutput,
 * so any later check change updates the channel warning flags and raises ChangeCheckItem.
 * GetFeatureInfo and GetExpressionFeatureInfo read the checked state back out as feature
 * descriptions, and Dispose unsubscribes those handlers and empties the lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
	public class FeatureLinkObjectViewModel : ViewModelBase, System.IDisposable {
		private string detectName;
		public string DetectName {
			get { return detectName; }
			set {
				detectName = value;
				RaisePropertyChanged("DetectName");
			}
		}

		private string detectCaption;
		public string DetectCaption {
			get { return detectCaption; }
			set {
				detectCaption = value;
				RaisePropertyChanged("DetectCaption");
			}
		}
		/// <summary>
		/// Starts as an empty lambda, so handlers can raise it without a null check even when
		/// nothing is subscribed.
		/// </summary>
		public event System.Action<FeatureLinkObjectViewModel> ChangeCheckItem = (item) => { };

		private List<ITargetNode> linkList;
		public List<ITargetNode> LinkList {
			get { return linkList; }
			set {
				linkList = value;
				RaisePropertyChanged("LinkList");
			}
		}

		/// <summary>
		/// InitializeFeatureList looks groups up by each CalculateFeatureDic key's first item, so
		/// any such key not present here throws KeyNotFoundException.
		/// </summary>
		private Dictionary<string, SelectFeatureViewModel_Shape> featureGroupList = new Dictionary<string, SelectFeatureViewModel_Shape> {
			{ SelectFeatureViewModel_Shape.key, new SelectFeatureViewModel_Shape() },
			{ SelectFeatureViewModel_Intensity.key, new SelectFeatureViewModel_Intensity() },
			{ SelectFeatureViewModel_Texture.key, new SelectFeatureViewModel_Texture() },
		};
		/// <summary>
		/// The three typed accessors read from this dictionary, so replacing it also notifies their
		/// bindings.
		/// </summary>
		public Dictionary<string, SelectFeatureViewModel_Shape> FeatureGroupList {
			get { return featureGroupList; }
			set {
				featureGroupList = value;
				RaisePropertyChanged("FeatureGroupList");

				RaisePropertyChanged("ShapeFeatureList");
				RaisePropertyChanged("IntensityFeatureList");
				RaisePropertyChanged("TextureFeatureList");
			}
		}

		public SelectFeatureViewModel_Shape ShapeFeatureList {
			get { return featureGroupList[SelectFeatureViewModel_Shape.key]; }
		}
		public SelectFeatureViewModel_Intensity IntensityFeatureList {
			// The cast throws if a replaced dictionary holds a different type under this key.
			get { return (SelectFeatureViewModel_Intensity)featureGroupList[SelectFeatureViewModel_Intensity.key]; }
		}
		public SelectFeatureViewModel_Texture TextureFeatureList {
			get { return (SelectFeatureViewModel_Texture)featureGroupList[SelectFeatureViewModel_Texture.key]; }
		}

		private bool isEnableGroupFunction;
		public virtual bool IsEnableGroupFunction {
			get { return isEnableGroupFunction; }
			set {
				isEnableGroupFunction = value;
				RaisePropertyChanged("IsEnableGroupFunction");
			}
		}

		private ObservableCollection<SelectGroupFuncItem> groupFuncAndOutputList = new ObservableCollection<SelectGroupFuncItem>();
		public ObservableCollection<SelectGroupFuncItem> GroupFuncAndOutputList {
			get { return groupFuncAndOutputList; }
			set {
				groupFuncAndOutputList = value;
				RaisePropertyChanged("GroupFuncAndOutputList");
			}
		}

		public class SelectGroupFuncItem : ViewModelBase {
			/// <summary>
			/// Empty default lambda, so IsOutput can raise it before any handler is attached.
			/// </summary>
			public event System.Action<SelectGroupFuncItem> ChangeOutput = (item) => { };

			private GroupFunctionType func;
			public GroupFunctionType Func {
				get { return func; }
				set {
					func = value;
					RaisePropertyChanged("Func");
				}
			}

			private bool isOutput;
			public bool IsOutput {
				get { return isOutput; }
				set {
					isOutput = value;
					RaisePropertyChanged("IsOutput");
					// Raised on every set, even when the value is unchanged; values set in an
					// object initializer fire before the owner subscribes, so they produce no
					// ChangeCheckItem.
					ChangeOutput(this);
				}
			}

			/// <summary>
			/// Starts enabled; UpdateIsEnableOutput turns it off for locked group functions.
			/// </summary>
			private bool isEnableOutput = true;
			public virtual bool IsEnableOutput {
				get { return isEnableOutput; }
				set {
					isEnableOutput = value;
					RaisePropertyChanged("IsEnableOutput");
				}
			}
		}

		/// <summary>
		/// Steps must run in this order, because InitializeChList counts features already checked
		/// by InitializeFeatureList.
		/// </summary>
		public void Initialize(string detectName, string detectCaption, List<ITargetNode> linkList, ChannelSetting chSetting, List<FeatureInfo> selectedFeatureList) {
			this.DetectName = detectName;
			this.DetectCaption = detectCaption;
			// Assigns the field directly, so no LinkList change notification is raised.
			this.linkList = linkList;

			//特徴量リスト選択
			foreach (var list in ProtocolProvider.CalculateFeatureDic) {
				InitializeFeatureList(this.featureGroupList[list.Key.Item1], list, selectedFeatureList);
			}

			//チャンネルリスト選択
			InitializeChList(IntensityFeatureList, chSetting, selectedFeatureList);
			// The texture group goes through the same channel setup, since its type is accepted
			// where the intensity type is expected.
			InitializeChList(TextureFeatureList, chSetting, selectedFeatureList);

			//グループ関数リスト選択
			var isManyNode = linkList.Count > 0 ? linkList.First().Relationship == RelationshipType.OneToMany : false;
			InitializeGroupFuncList(isManyNode, ProtocolProvider.CalculateGroupFunctionOfFeatureList, selectedFeatureList);

			TextureFeatureList.InitializeParameter(selectedFeatureList);
		}
		private void InitializeFeatureList(SelectFeatureViewModel_Shape featureListVM, KeyValuePair<System.Tuple<string, bool>, Dictionary<AnalysisFeatureType, FeatureInfo>> list, List<FeatureInfo> selectedFeatureList) {
			ClearFeatureList(featureListVM);
			foreach (var item in list.Value) {
				// Checked when any selected feature has this item's FeatureType; set before the
				// handler is attached.
				var tmp = new SelectFeatureItemViewModel() {
					Parent = featureListVM,
					TemplateFeatureInfo = item.Value,
					IsOutput = selectedFeatureList.Where(val => (val.FeatureType.HasValue && val.FeatureType.Value == item.Key)).Count() > 0,
				};
				tmp.ChangeOutput += SelectFeatureItemViewModel_ChangeOutput;
				featureListVM.FeatureList.Add(tmp);
			}
		}
		private void ClearFeatureList(SelectFeatureViewModel_Shape featureListVM) {
			foreach (var item in featureListVM.FeatureList) {
				item.ChangeOutput -= SelectFeatureItemViewModel_ChangeOutput;
			}
			featureListVM.FeatureList.Clear();
		}
		private void SelectFeatureItemViewModel_ChangeOutput(SelectFeatureItemViewModel obj) {
			// Texture items also pass this test, because the texture group is itself an intensity
			// group.
			if (obj != null && obj.Parent is SelectFeatureViewModel_Intensity) {
				CheckWarningOfIntensityFeature(obj.Parent as SelectFeatureViewModel_Intensity);
			}

			ChangeCheckItem(this);
		}

		private void InitializeChList(SelectFeatureViewModel_Intensity featureListVM, ChannelSetting chSetting, List<FeatureInfo> selectedFeatureList) {
			ClearChannelList(featureListVM);

			// If no feature in the group is checked, every channel starts unchecked whatever the
			// selection says.
			int outputNum = featureListVM.FeatureList.Count(val => val.IsOutput);
			var containsFLlist = featureListVM.GetContainsFeatureList(selectedFeatureList);

			foreach (var ch in chSetting) {
				var tmp = new SelectFeatureViewModel_Intensity.SelectChItem() {
					Ch = ch.Number,
					IsOutput = outputNum > 0 && containsFLlist.Where(val => (val.TargetChannel.HasValue && val.TargetChannel.Value == ch.Number)).Count() > 0
				};
				tmp.ChangeOutput += SelectChItem_ChangeOutput;
				featureListVM.ChAndOutputList.Add(tmp);
			}
		}
		private void ClearChannelList(SelectFeatureViewModel_Intensity featureListVM) {
			foreach (var item in featureListVM.ChAndOutputList) {
				item.ChangeOutput -= SelectChItem_ChangeOutput;
			}
			featureListVM.ChAndOutputList.Clear();
		}
		private void SelectChItem_ChangeOutput(SelectFeatureViewModel_Intensity.SelectChItem obj) {
			// A channel item does not say which group it belongs to, so both groups are rechecked.
			CheckWarningOfIntensityFeature();

			ChangeCheckItem(this);
		}

		private void CheckWarningOfIntensityFeature() {
			CheckWarningOfIntensityFeature(IntensityFeatureList);
			CheckWarningOfIntensityFeature(TextureFeatureList);
		}
		private void CheckWarningOfIntensityFeature(SelectFeatureViewModel_Intensity target) {
			var outputFLNum = target.FeatureList.Any(item => item.IsOutput);
			var outputNum = target.ChAndOutputList.Any(item => item.IsOutput);
			// A warning means features are checked but no channel is; e.g. one feature checked
			// with zero channels flags every channel, and checking any channel clears it.
			var isWarning = outputFLNum && !outputNum;

			foreach (var ch in target.ChAndOutputList) {
				ch.IsWarning = isWarning;
			}
		}

		private void InitializeGroupFuncList(bool isManyNode, List<GroupFunctionType> funcList, List<FeatureInfo> selectedFeatureList) {
			ClearGroupFuncList();

			// Items are still built when disabled; GetFeatureInfo and ChangeGroupFuncCheck then
			// ignore them.
			IsEnableGroupFunction = isManyNode;
			foreach (var func in funcList) {
				var tmp = new SelectGroupFuncItem() {
					Func = func,
					IsOutput = selectedFeatureList.Where(val => (val.GroupFunction.HasValue && val.GroupFunction.Value == func)).Count() > 0
				};
				tmp.ChangeOutput += SelectGroupFuncItem_ChangeOutput;
				groupFuncAndOutputList.Add(tmp);
			}
		}
		private void ClearGroupFuncList() {
			foreach (var item in groupFuncAndOutputList) {
				item.ChangeOutput -= SelectGroupFuncItem_ChangeOutput;
			}
			GroupFuncAndOutputList.Clear();
		}
		private void SelectGroupFuncItem_ChangeOutput(SelectGroupFuncItem obj) {
			ChangeCheckItem(this);
		}

		public List<FeatureInfo> GetFeatureInfo() {
			var list = new List<FeatureInfo>();

			var funcList = groupFuncAndOutputList.Where(func => func.IsOutput).Select(func => func.Func);
			// When group functions are disabled, an empty list is used, so checked items have no
			// effect.
			var selectedFuncList = this.isEnableGroupFunction ? funcList.ToList() : new List<GroupFunctionType>();

			// Count is emitted once as its own integer feature, not per group.
			if (selectedFuncList.Contains(GroupFunctionType.Count)) {
				var tmp = new FeatureInfo() {
					TargetObjectName = this.DetectName,
					GroupFunction = GroupFunctionType.Count,
					DataType = typeof(int).FullName,
					Caption = null,
				};
				list.Add(tmp);
			}

			foreach (var grouplist in featureGroupList) {
				// Every group gets the same function list and flags, and its results are appended
				// in dictionary order.
				list.AddRange(grouplist.Value.GetFeatureInfo(this.DetectName, selectedFuncList, true, false));
			}
			return list;
		}

		public List<ExpressionFeatureInfo> GetExpressionFeatureInfo(ExpressionFeatureInfo baseInfo) {
			// The first entry is always a plain clone of baseInfo with its GroupFunction
			// unchanged.
			var list = new List<ExpressionFeatureInfo>() { baseInfo.Clone() as ExpressionFeatureInfo };

			// Count is left out here; e.g. with Count, Mean and Max checked and enabled, three
			// entries result: base, Mean, Max.
			var funcList = groupFuncAndOutputList.Where(func => func.IsOutput && func.Func != GroupFunctionType.Count).Select(func => func.Func);
			var selectedFuncList = this.isEnableGroupFunction ? funcList.ToList() : new List<GroupFunctionType>();

			foreach (var func in selectedFuncList) {
				var tmp = baseInfo.Clone() as ExpressionFeatureInfo;
				tmp.GroupFunction = func;
				list.Add(tmp);
			}

			return list;
		}

		//グループ関数は，チェックボックスで１つにしかチェックつかないのでそれ用
		public void ChangeGroupFuncCheck(bool value) {
			if (isEnableGroupFunction) {
				foreach (var func in groupFuncAndOutputList) {
					func.IsOutput = value;
				}
			}
		}

		/// <summary>
		/// Each group disables its own locked features; then a group function is disabled when any
		/// locked feature uses it.
		/// </summary>
		public void UpdateIsEnableOutput(HashSet<FeatureInfo> lockFeatureList) {
			foreach (var group in FeatureGroupList) {
				group.Value.UpdateIsEnableOutput(lockFeatureList);
			}

			var groupSet = new HashSet<GroupFunctionType>();
			foreach (var feature in lockFeatureList) {
				if (feature.GroupFunction.HasValue) {
					groupSet.Add(feature.GroupFunction.Value);
				}
			}
			foreach (var groupFunc in GroupFuncAndOutputList) {
				groupFunc.IsEnableOutput = !groupSet.Contains(groupFunc.Func);
			}
		}

		/// <summary>
		/// Removes this object's handlers from every item and empties the lists; subscribers to
		/// ChangeCheckItem are left in place.
		/// </summary>
		public void Dispose() {
			foreach (var item in featureGroupList) {
				ClearFeatureList(item.Value);
			}
			ClearChannelList(IntensityFeatureList);
			ClearChannelList(TextureFeatureList);
			ClearGroupFuncList();
		}
	}
}
