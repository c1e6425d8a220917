/*
 * Backs an expression editor: it edits one ExpressionFeatureInfo by choosing a target table and
 * its features and writing an expression, then validates the caption and the expression.
 * Initialize must run first; it builds the parameter slots and table view models, selects the
 * table matching the source, and only then sets isResetExpression so that later edits clear the
 * expression and restart the delayed compile. Edits reach RunCompilerTimer through InputExpression
 * or ChangeValueParameter, and the timer later calls CheckExpression, whose results combine with
 * the caption check into IsOK. ExpressionTableViewModel gives, for one table, the usable features
 * (target table first, then root table), the same list headed by a shared dummy entry, and a menu
 * tree grouped by table and link node caption.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using System.Windows.Threading;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.DBManager;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Provider.YLogPFAnalysis;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ExpressionEditorWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Button mode edits caption text that is turned into an expression at check time; Combobox
        /// mode edits the raw expression and fills per-slot feature pickers.
        /// </summary>
        public enum FeatureSelectMode
        {
            Combobox,
            Button,
        }

        FeatureSelectMode mode = FeatureSelectMode.Button;
        /// <summary>
        /// Read-only; only Initialize changes the backing field, and it defaults to Button.
        /// </summary>
        public FeatureSelectMode Mode
        {
            get { return mode; }
        }

        /// <summary>
        /// False while Initialize loads an existing expression, so setting SelectedTable or
        /// InputExpression then neither clears the loaded expression nor starts a compile;
        /// Initialize sets it to true at its end.
        /// </summary>
        bool isResetExpression = false;

        /// <summary>
        /// Built from the link setting in Initialize; used to turn a raw expression back into
        /// caption text in Combobox mode.
        /// </summary>
        Dictionary<string, string> nameToCaptionDic;
        DispatcherTimer timer = null;
        /// <summary>
        /// Shared with timer_Tick under compileLockObject: each edit sets it to false, and a tick
        /// compiles only if no edit arrived since the previous tick.
        /// </summary>
        bool doCompile = false;
        object compileLockObject = new object();

        #region - DisplayProperties -

        ExpressionFeatureInfo source;
        /// <summary>
        /// Must be set before any binding reads Caption, TargetObjectName, InputExpression or
        /// ExpressionCaption, since those getters dereference source directly.
        /// </summary>
        public ExpressionFeatureInfo Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged(nameof(Source));
                RaisePropertyChanged(nameof(Caption));
                RaisePropertyChanged(nameof(TargetObjectName));
                RaisePropertyChanged(nameof(InputExpression));
                RaisePropertyChanged(nameof(ExpressionCaption));
            }
        }

        public string Caption
        {
            get { return source.Caption; }
            // Only leading whitespace is removed while typing; UpdateSource does the full trim.
            // Each set re-runs the caption validation.
            set
            {
                source.Caption = value.TrimStart();
                RaisePropertyChanged(nameof(Caption));
                ValideteCaption();
            }
        }

        public string TargetObjectName
        {
            get { return source.TargetObjectName; }
            set
            {
                source.TargetObjectName = value;
                RaisePropertyChanged(nameof(TargetObjectName));
            }
        }

        public string InputExpression
        {
            // In Button mode the editable text is the caption form, not source.Expression.
            get
            {
                if(Mode == FeatureSelectMode.Button)
                    return ExpressionCaption;
                else
                    return source.Expression;
            }
            set
            {
                // Button mode keeps the typed text as ExpressionCaption and, once initialized,
                // blanks source.Expression; UpdateSource_ButtonMode rebuilds it during
                // CheckExpression. Combobox mode stores the raw expression and regenerates the
                // caption form from it.
                if (Mode == FeatureSelectMode.Button)
                {
                    ExpressionCaption = value;
                    if (isResetExpression)
                        source.Expression = "";
                }
                else
                {
                    source.Expression = value;
                    if (isResetExpression)
                        ExpressionCaption = ProtocolProvider.GetExpressionCaptionFromUserExpression(source, nameToCaptionDic);
                }
            
                if (isResetExpression)
                    RunCompilerTimer();
                RaisePropertyChanged(nameof(InputExpression));
            }
        }

        public string ExpressionCaption
        {
            get { return source.ExpressionCaption; }
            set
            {
                source.ExpressionCaption = value;
                RaisePropertyChanged(nameof(ExpressionCaption));
            }
        }

        ObjectLinkSetting linkSetting;
        public ObjectLinkSetting LinkSetting
        {
            get { return linkSetting; }
            set
            {
                linkSetting = value;
                RaisePropertyChanged(nameof(LinkSetting));
            }
        }

        /// <summary>
        /// True only after a check has run since the last edit and neither the caption nor the
        /// expression is in error.
        /// </summary>
        public bool IsOK
        {
            get { return !isCaptionError && !IsExpressionError && IsCheckedExpression; }
        }

        #endregion

        #region - TableProperties -
        /// <summary>
        /// Minimum number of parameter slots Initialize creates.
        /// </summary>
        int maxVariableParameterCount = 10;

        ObservableCollection<ExpressionTableViewModel> tableList = new ObservableCollection<ExpressionTableViewModel>();
        public ObservableCollection<ExpressionTableViewModel> TableList
        {
            get { return tableList; }
            set
            {
                tableList = value;
                RaisePropertyChanged(nameof(TableList));
            }
        }

        ExpressionTableViewModel selectedTable;
        public ExpressionTableViewModel SelectedTable
        {
            get { return selectedTable; }
            set
            {
                selectedTable = value;
                RaisePropertyChanged(nameof(SelectedTable));
                // During Initialize this runs with isResetExpression false, so the slots are
                // filled from the existing features; later table changes run with true and clear
                // the expression.
                ChangeTargetTable(isResetExpression);
            }
        }
        #endregion

        #region - ParameterProperties -
        ObservableCollection<ExpressionVariableParameterViewModel> parameterList = new ObservableCollection<ExpressionVariableParameterViewModel>();
        public ObservableCollection<ExpressionVariableParameterViewModel> ParameterList
        {
            get { return parameterList; }
            set
            {
                parameterList = value;
                RaisePropertyChanged(nameof(ParameterList));
            }
        }
        #endregion

        #region - CaptionErrorProperties -

        bool isCaptionError;
        public bool IsCaptionError
        {
            get { return isCaptionError; }
            set
            {
                isCaptionError = value;
                RaisePropertyChanged(nameof(IsCaptionError));
                RaisePropertyChanged(nameof(IsOK));
            }
        }

        string captionErrorMessage = "";
        public string CaptionErrorMessage
        {
            get { return captionErrorMessage; }
            set
            {
                captionErrorMessage = value;
                RaisePropertyChanged(nameof(CaptionErrorMessage));
            }
        }

        #endregion

        #region - ExpressionErrorProperties -

        /// <summary>
        /// Returns Item1 true when the caption is valid, and Item2 as the message shown in
        /// CaptionErrorMessage.
        /// </summary>
        Func<ExpressionFeatureInfo, Tuple<bool, string>> validateUserExpressionCaptionFunc = null;
        public Func<ExpressionFeatureInfo, Tuple<bool, string>> ValidateUserExpressionCaptionFunc
        {
            get { return validateUserExpressionCaptionFunc; }
            set
            {
                validateUserExpressionCaptionFunc = value;
                RaisePropertyChanged(nameof(ValidateUserExpressionCaptionFunc));
            }
        }

        bool isCheckedExpression = false;
        public bool IsCheckedExpression
        {
            get { return isCheckedExpression; }
            set
            {
                isCheckedExpression = value;
                RaisePropertyChanged(nameof(IsCheckedExpression));
                RaisePropertyChanged(nameof(IsOK));
            }
        }

        bool isExpressionError;
        public bool IsExpressionError
        {
            get { return isExpressionError; }
            set
            {
                isExpressionError = value;
                RaisePropertyChanged(nameof(IsExpressionError));
                RaisePropertyChanged(nameof(IsOK));
            }
        }


        string expressionErrorMessage = "";
        public string ExpressionErrorMessage
        {
            get { return expressionErrorMessage; }
            set
            {
                expressionErrorMessage = value;
                RaisePropertyChanged(nameof(ExpressionErrorMessage));
            }
        }
        #endregion

        #region - Method -

        /// <summary>
        /// Order matters: the mode is stored before Source is set so the InputExpression getter
        /// reads the right field, and isResetExpression stays false until the table is selected.
        /// </summary>
        public void Initialize(ExpressionFeatureInfo source,
                               ObjectLinkSetting linkSetting,
                               ObservableCollection<PreviewFeatureTableViewModel> resultTableList,
                               Func<ExpressionFeatureInfo, Tuple<bool, string>> validateUserExpressionCaptionFunc,
                               bool startIsCheckedExpression,
                               FeatureSelectMode mode = FeatureSelectMode.Button)
        {
            this.mode = mode;
            isResetExpression = false;
            ValidateUserExpressionCaptionFunc = validateUserExpressionCaptionFunc;
            Source = source;
            nameToCaptionDic = ProtocolProvider.GetNameToCaptionDicForExpression(linkSetting);

            // At least maxVariableParameterCount slots, or one per existing feature if there are
            // more: 3 features give 10 slots, 12 features give 12.
            int maxCount = maxVariableParameterCount > source.FeatureInfoList.Count ? maxVariableParameterCount : source.FeatureInfoList.Count;

            for (int i = 0; i < maxCount; ++i)
            {
                var param = new ExpressionVariableParameterViewModel();
                ParameterList.Add(param);
            }

            foreach (var table in resultTableList)
            {
                var expression = new ExpressionTableViewModel();
                expression.Initialize(table.Table.SourceName, linkSetting, resultTableList);
                TableList.Add(expression);
            }

            // Single throws unless exactly one built table has the source's TargetObjectName.
            SelectedTable = TableList.Single(item => item.TargetObjectName == source.TargetObjectName);
            isResetExpression = true;
            // Set after the reset flag so an already valid expression can open as checked without
            // a compile.
            IsCheckedExpression = startIsCheckedExpression;
        }

        private void ChangeTargetTable(bool isReset)
        {
            if (selectedTable == null)
                return;

            TargetObjectName = selectedTable.TargetObjectName;

            // Each slot gets its 1-based number, the existing feature at that position (none when
            // resetting or past the end), the table's list including the dummy entry, and
            // ChangeValueParameter as its change callback.
            if(Mode == FeatureSelectMode.Combobox)
            {
                for (int i = 0; i < parameterList.Count; ++i)
                {
                    FeatureInfo feature = null;
                    if (!isReset && source.FeatureInfoList.Count > i)
                        feature = source.FeatureInfoList[i];

                    parameterList[i].Initialize(i + 1, feature, selectedTable.UsingFeatureList, ChangeValueParameter);
                }
            }
            
            // Assigning through InputExpression, not the field, so clearing also starts the
            // compile timer.
            if (isReset)
                InputExpression = "";
        }

        /// <summary>
        /// Updates both IsCaptionError, which refreshes IsOK, and the message from the validator's
        /// result.
        /// </summary>
        public void ValideteCaption()
        {
            var result = ValidateUserExpressionCaptionFunc(source);
            IsCaptionError = !result.Item1;
            CaptionErrorMessage = result.Item2;
        }

        public void UpdateSource()
        {
            // Going through the Caption setter re-runs the caption validation on the trimmed text.
            Caption = Caption.Trim();
        }

        /// <summary>
        /// Replaces the selection with insertStr and returns the caret position after it; "a+b"
        /// with index 2, length 1 and "c*d" gives "a+c*d" and returns 5.
        /// </summary>
        public int InsertExpression(int index, int selectionLength, string insertStr)
        {
            var oldText = selectionLength > 0 ? InputExpression.Remove(index, selectionLength) : InputExpression;
            InputExpression = oldText.Insert(index, insertStr);
            return index + insertStr.Length;
        }

        public void CheckExpression()
        {
            // In Button mode the caption text is first converted into source.Expression and
            // source.FeatureInfoList, so the validator sees current data.
            if (mode == FeatureSelectMode.Button)
                UpdateSource_ButtonMode();

            Exception e;
            bool ret = ProtocolProvider.ValidateUserExpression(source, out e);
            IsExpressionError = !ret;
            // The message is set only when the validator reports an exception; a false result
            // without one leaves the message null while IsExpressionError is still true.
            ExpressionErrorMessage = (e != null ? "Expression is incorrect." : null);
            // Marks the check as done whatever the result; IsOK then depends on IsExpressionError.
            IsCheckedExpression = true;
        }

        void ChangeValueParameter()
        {
            // Parameter slot callback; ignored while Initialize is filling the slots.
            if (isResetExpression)
            {
                UpdateSource_ComboboxMode();
                ExpressionCaption = ProtocolProvider.GetExpressionCaptionFromUserExpression(source, nameToCaptionDic);
                RunCompilerTimer();
            }
        }

        /// <summary>
        /// Debounce: the first edit creates and starts a 400 ms timer with doCompile true; later
        /// edits only reset doCompile. Edits at 0 and 300 ms give a tick at 400 that just sets
        /// doCompile and a compile at 800 ms.
        /// </summary>
        void RunCompilerTimer()
        {
            lock (compileLockObject)
            {
                // Any edit invalidates the previous check, so IsOK turns false until the compile
                // finishes.
                IsCheckedExpression = false;
                doCompile = false;
                if (timer == null)
                {
                    timer = new DispatcherTimer(DispatcherPriority.Normal);
                    timer.Interval = TimeSpan.FromMilliseconds(400);
                    timer.Tick += timer_Tick;
                    doCompile = true;
                    timer.Start();
                }
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            lock (compileLockObject)
            {
                if (doCompile)
                {
                    // The timer is stopped, unhooked and dropped before compiling so the next edit
                    // starts a fresh one.
                    timer.Stop();
                    timer.Tick -= timer_Tick;
                    timer = null;
                    CheckExpression();
                }
                else
                {
                    doCompile = true;
                }
            }
        }

        private void UpdateSource_ComboboxMode()
        {
            // Finds the last selected slot; every slot up to it is copied, so with slots 0 and 2
            // selected three features are stored, and with none selected the list stays empty.
            int selectedIndex = -1;
            for (int i = 0; i < parameterList.Count; i++)
            {
                if (parameterList[i].IsSelected)
                    selectedIndex = i;
            }

            source.FeatureInfoList.Clear();
            for (int i = 0; i <= selectedIndex; i++)
            {
                // Each stored feature is a clone obtained through ICloneable, with its
                // ParameterList cleared before it is added to the source.
                var copyFeature = ((ICloneable)parameterList[i].SelectedFeature.Info).Clone() as FeatureInfo;
                copyFeature.ParameterList.Clear();
                source.FeatureInfoList.Add(copyFeature);
            }
        }

        private void UpdateSource_ButtonMode()
        {
            // Pairs each usable feature's caption with its FeatureInfo, skipping the dummy and any
            // entry whose Info is not a FeatureInfo, so the provider can map captions in the text
            // back to features.
            var featureCaptionList = SelectedTable.UsingFeatureListWithoutDummy
                                    .Where(feature => feature.Info is FeatureInfo)
                                    .Select(feature => new Tuple<string, FeatureInfo>(feature.Caption, feature.Info as FeatureInfo));

            var retValue = ProtocolProvider.GetExpressionAndParameterFromCaption(source, featureCaptionList.ToList());
            source.Expression = retValue.Item1;
            source.FeatureInfoList = retValue.Item2;
        }

        #endregion

    }


    public class ExpressionTableViewModel : ViewModelBase
    {
        /// <summary>
        /// A menu node; Children is typed as ViewModelBase so it can hold both sub-nodes and
        /// feature rows as leaves.
        /// </summary>
        public class MenuViewModel : ViewModelBase
        {
            string caption;
            public string Caption
            {
                get { return caption; }
                set
                {
                    caption = value;
                    RaisePropertyChanged(nameof(Caption));
                }
            }

            ObservableCollection<ViewModelBase> children = new ObservableCollection<ViewModelBase>();
            public ObservableCollection<ViewModelBase> Children
            {
                get { return children; }
                set
                {
                    children = value;
                    RaisePropertyChanged(nameof(Children));
                }
            }
        }

        #region - DisplayProperties -
        TableInfo source;
        public TableInfo Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged(nameof(Source));
            }
        }

        string targetObjectName;
        public string TargetObjectName
        {
            get { return targetObjectName; }
            set
            {
                targetObjectName = value;
                RaisePropertyChanged(nameof(TargetObjectName));
            }
        }

        string tableCaption;
        public string TableCaption
        {
            get { return tableCaption; }
            set
            {
                tableCaption = value;
                RaisePropertyChanged(nameof(TableCaption));
            }
        }

        /// <summary>
        /// One shared instance placed first in every table's UsingFeatureList so pickers can show
        /// "----" as a choice.
        /// </summary>
        internal static PreviewFeatureRowViewModel dummyFeature = new PreviewFeatureRowViewModel()
        {
            Caption = "----",
            Info = FeatureInfo.dummyFeature,
        };

        List<PreviewFeatureRowViewModel> usingFeatureList;
        /// <summary> 利用可能な特徴量のリスト(ダミー含む) </summary>
        public List<PreviewFeatureRowViewModel> UsingFeatureList
        {
            get { return usingFeatureList; }
            set
            {
                usingFeatureList = value;
                RaisePropertyChanged(nameof(UsingFeatureList));
            }
        }

        List<PreviewFeatureRowViewModel> usingFeatureListWithoutDummy;
        /// <summary> 利用可能な特徴量のリスト(ダミーなし) </summary>
        public List<PreviewFeatureRowViewModel> UsingFeatureListWithoutDummy
        {
            get { return usingFeatureListWithoutDummy; }
            set
            {
                usingFeatureListWithoutDummy = value;
                RaisePropertyChanged(nameof(UsingFeatureListWithoutDummy));
            }
        }

        ObservableCollection<MenuViewModel> menuList;
        public ObservableCollection<MenuViewModel> MenuList
        {
            get { return menuList; }
            set
            {
                menuList = value;
                RaisePropertyChanged(nameof(MenuList));
            }
        }
        #endregion

        #region - Method -
        /// <summary>
        /// The root table is the one named by linkSetting.Name. When targetTableObject names the
        /// root, or no result table matches it, the root table is used and TargetObjectName comes
        /// from the root link setting instead. SingleOrDefault throws if a name matches more than
        /// one table.
        /// </summary>
        public void Initialize(string targetTableObject,
                               ObjectLinkSetting linkSetting,
                               ObservableCollection<PreviewFeatureTableViewModel> resultTableList)
        {
            var rootTable = resultTableList.SingleOrDefault(item => item.Table.SourceName == linkSetting.Name);
            var targetTable = targetTableObject == linkSetting.Name ? null : resultTableList.SingleOrDefault(item=>item.Table.SourceName == targetTableObject);

            if (targetTable == null)
            {
                Source = rootTable.Table;
                TargetObjectName = linkSetting.RootLinkSetting.TrgetNode;
                TableCaption = rootTable.Table.Caption;
            }
            else
            {
                Source = targetTable.Table;
                TargetObjectName = targetTableObject;
                TableCaption = targetTable.Table.Caption;
            }
            

            InitializeFeatureList(rootTable, targetTable);
        }


        private void InitializeFeatureList(PreviewFeatureTableViewModel rootTable, PreviewFeatureTableViewModel targetTable)
        {
            var featureList = new List<PreviewFeatureRowViewModel>();
            // Target table features come before root table features; with no separate target only
            // the root's features are listed.
            if(targetTable != null)
                featureList.AddRange(targetTable.GetFeatureInfoListWithoutExpression());
            featureList.AddRange(rootTable.GetFeatureInfoListWithoutExpression());

            // The dummy-headed list and the plain list share the same feature rows; only the plain
            // list feeds the menu.
            var newFeatureList = new List<PreviewFeatureRowViewModel> { dummyFeature };
            newFeatureList.AddRange(featureList);
            UsingFeatureList = newFeatureList;
            UsingFeatureListWithoutDummy = featureList;

            InitializeMenuGroup(featureList);
        }

        void InitializeMenuGroup(List<PreviewFeatureRowViewModel> featureList)
        {
            var itemList = new ObservableCollection<MenuViewModel>();

            // GroupBy keeps first-appearance order. Rows A (T1, no link), B (T1, L1) and C (T2, no
            // link) give T1 with A and an L1 node holding B, then T2 with C.
            foreach(var tableGroup in featureList.GroupBy(feature=>feature.TableCaption))
            {
                var tableItem = new MenuViewModel() { Caption = tableGroup.Key };

                foreach(var linkGroup in tableGroup.GroupBy(feature=>feature.LinkNodeCaption))
                {
                    var parentItem = tableItem;
                    // Rows without a link node caption go straight under the table node; others
                    // get an intermediate node named by the link caption.
                    if (linkGroup.Key != null)
                    {
                        var linkItem = new MenuViewModel() { Caption = linkGroup.Key };
                        tableItem.Children.Add(linkItem);
                        parentItem = linkItem;
                    }

                    foreach(var featureItem in linkGroup)
                    {
                        parentItem.Children.Add(featureItem);
                    }
                }

                itemList.Add(tableItem);
            }

            MenuList = itemList;
        }
        #endregion

    }
}
