/*
 * Exposes a ValueData<KeyDataList> for binding as a selectable key name plus a list of numeric
 * offset parameters. Value reads and writes the KeyName. Writing it looks up the key's
 * description, discards the current Param entries and NumericVMList, and rebuilds both from the
 * StringSelectValueInfo's OffsetDic entry for the new key, so each NumericValueDataViewModel wraps
 * the matching Param item. After the rebuild it reads the method name from the
 * ImagingMethodViewModel's tuning parameters, asks it to set that method, reapply visibility
 * according to IsSetSource, and run its limit check. The errors dictionary backs IDataErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.PFAnalysis.Model;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Welbetor.LS.PFAnalysis.Provider;
using System.Xml.Linq;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// キーデータリスト型の値のViewModelです。
    /// </summary>
    public class KeyDataListValueDataViewModel : ViewModelBase, IDataErrorInfo, ICloneable, IValueData, IValueObject, IControlVisibility
    {
        /// <summary>
        /// デフォルトコンストラクタです。
        /// </summary>
        public KeyDataListValueDataViewModel()
        {
            // Placeholders keep Name, Caption and Description readable, but descriptionDic and im
            // stay null here, so setting Value needs the other constructor.
            this.val = new ValueData<KeyDataList>();
            val.Name = "NoName";
            this._inf = new StringSelectValueInfo();
            this._inf.Attribute = new ItemAttr() { Caption = "NoName", Description = "N/A", Unit = "N/A" };
            if (this.numericVMList == null)
            {
                this.numericVMList = new ObservableCollection<NumericValueDataViewModel>();
            }
            this.errors = new Dictionary<string, string>();
        }

        ImagingMethodViewModel im;
        /// <summary>
        /// 初期化も行うコンストラクタです。
        /// </summary>
        /// <param name="val">対応するValueDataクラスです。</param>
        /// <param name="inf">対応する情報オブジェクトです。</param>
        public KeyDataListValueDataViewModel(ValueData<KeyDataList> val, StringSelectValueInfo inf, ImagingMethodViewModel im)
        {
            // Starts from the same placeholders as the default constructor; each argument that is
            // not null then replaces its part.
            this.val = new ValueData<KeyDataList>();
            this.val.Name = "NoName";
            this._inf = new StringSelectValueInfo();
            this._inf.Attribute = new ItemAttr() { Caption = "NoName", Description = "N/A", Unit = "N/A" };
            if (this.numericVMList == null)
            {
                this.numericVMList = new ObservableCollection<NumericValueDataViewModel>();
            }
            this.errors = new Dictionary<string, string>();
            if (val != null)
            {
                this.val = val;

                this.NumericVMList.Clear();
                //一旦リストを空にする
                int n = val.Value.Param.Count;
                // Builds one NumericValueDataViewModel per existing Param entry, in order, with
                // OffsetDic[KeyName][i] as its info, so that list needs at least as many entries
                // as Param.
                for (int i = 0; i < n; i++)
                {
                    Type t = val.Value.Param[i].ValueType;
                    if (t == typeof(double))
                    {
                        //valueのi番目はあってる前提のキャスト
                        this.NumericVMList.Add(new NumericValueDataViewModel(val.Value.Param[i] as ValueData<double>, inf.OffsetDic[val.Value.KeyName][i]));
                    }
                    else if (t == typeof(int))
                    {
                        this.NumericVMList.Add(new NumericValueDataViewModel(val.Value.Param[i] as ValueData<int>, inf.OffsetDic[val.Value.KeyName][i]));
                    }
                    else
                    {
                        // Any parameter whose ValueType is neither double nor int stops
                        // construction here.
                        throw new NotImplementedException("未対応のtypeです。");
                    }
                }
            }
            if (inf != null)
            {
                this._inf = inf;
                // Keeps the info's description map. Both the KeyDataDescription setter and the
                // Value setter index it by key name, and a key missing from it throws
                // KeyNotFoundException.
                this.descriptionDic = inf.Attribute.FinderDescriptionInfoDic;
                // The description is looked up only when val was given.
                if (val != null)
                {
                    // The KeyDataDescription setter ignores this right-hand value and reads
                    // descriptionDic by the current Value, which is the same key here.
                    this.KeyDataDescription = descriptionDic[val.Value.KeyName];
                }
            }

            if (im != null)
            {
                // im is kept only when given; the Value setter calls into it, so it needs a
                // non-null im.
                this.im = im;
            }
        }

        /// <summary>
        /// Holds the selectable keys, offset definitions and attributes; inf reads and writes it
        /// through a cast to StringSelectValueInfo.
        /// </summary>
        StringSelectValueInfo _inf;

        #region IValueData メンバー
        public ISettingItemBase inf
        {
            get { return _inf; }
            set { this._inf = (StringSelectValueInfo)value; }
        }

        /// <summary>
        /// The view sees only its KeyName, as Value; its Param list is the data that NumericVMList
        /// wraps.
        /// </summary>
        protected ValueData<KeyDataList> val;
        /// <summary>
        /// ビューモデルのプロパティ名です。
        /// </summary>
        public string Name { get { return this.val.Name; } }
        /// <summary>
        /// string値です。
        /// </summary>
        public string Value
        {
            get
            {
                return this.val.Value.KeyName;
            }
            set
            {
                // The key is written first, since the description and OffsetDic lookups below read
                // it back from val.
                this.val.Value.KeyName = value;
                // That setter does not use the assigned value; it reads descriptionDic by the new
                // key and throws KeyNotFoundException if the key has no description.
                this.KeyDataDescription = descriptionDic[val.Value.KeyName];
                RaisePropertyChanged("Value");

                // 値によってオフセットの個数を変更する。
                this.NumericVMList.Clear();
                // Both lists are emptied together, so after the loop Param index i and
                // NumericVMList index i describe the same parameter.
                val.Value.Param.Clear();
                // The offset definitions for the new key. A key absent from OffsetDic throws
                // KeyNotFoundException here, after the key and description have already changed.
                var list = _inf.OffsetDic[this.val.Value.KeyName];
                // Stays empty when no method parameter is found, and SetCurrentMethodName then
                // receives that empty name.
                string method="";
                // Searches im's TuningParameters for the KeyDataListValueDataViewModel named by
                // METHOD_PARAMETER_NAME. SingleOrDefault returns null when none matches and throws
                // InvalidOperationException when several do.
                var parameterName = im.TuningParameters.Where(item => item.GetType() == typeof(KeyDataListValueDataViewModel)).SingleOrDefault(item => ((KeyDataListValueDataViewModel)item).Name == ProtocolProvider.METHOD_PARAMETER_NAME);
                
                if (parameterName != null) { method = ((KeyDataListValueDataViewModel)parameterName).Value; }
                parameterName = im.MoreParameters.Where(item => item.GetType() == typeof(KeyDataListValueDataViewModel)).SingleOrDefault(item => ((KeyDataListValueDataViewModel)item).Name == ProtocolProvider.DIVISIONMODE_PARAMETER_NAME);
                string divmode;
                if (parameterName!=null) { divmode = ((KeyDataListValueDataViewModel)parameterName).Value; }
                // Example: if the new key's list holds two entries with DecimalPlaces 0 and 2,
                // Param becomes a ValueData<int> then a ValueData<double>, each named and filled
                // from its entry's attribute name and default. NumericVMList then gets two view
                // models wrapping those same objects.
                for (int i = 0; i < list.Count; i++)
                {
                    // コントロールがリストを見ているので、新たな要素を作成する必要がある。
                    var numericinf = list[i];
                    // DecimalPlaces 0 selects an int parameter and a positive count a double one;
                    // a negative count throws.
                    if (numericinf.DecimalPlaces == 0)
                    {
                        val.Value.Param.Add(new ValueData<int>()
                        {
                            Name = numericinf.Attribute.Name,
                            Value = (int)numericinf.Default.Value
                        });
                        this.NumericVMList.Add(new NumericValueDataViewModel(this.val.Value.Param[i] as ValueData<int>, numericinf));
                    }
                    else if (numericinf.DecimalPlaces > 0)
                    {
                        val.Value.Param.Add(new ValueData<double>()
                        {
                            Name = numericinf.Attribute.Name,
                            Value = (double)numericinf.Default.Value
                        });
                        this.NumericVMList.Add(new NumericValueDataViewModel(this.val.Value.Param[i] as ValueData<double>, numericinf));
                    }
                    else
                    {
                        throw new NotImplementedException("Unsupported types are included.");
                    }
                }

                // These calls come after the rebuild, so anything im reads from this entry already
                // reflects the new key and its fresh defaults.
                im.SetCurrentMethodName(method);
                // ソース設定タブからハードコードに切り替えたします。
                im.DisplayVisibilityParameter(!this.isSetSource);
                // 限度値チェックを行います。
                im.DeepParameterCheckForBasic();
            }
        }
        /// <summary>
        /// ビューモデルのキャプション名です。
        /// </summary>
        public string Caption { get { return this.inf.Attribute.Caption; } }
        /// <summary>
        /// ビューモデルの説明文です。
        /// </summary>
        public string Description { get { return this.inf.Attribute.Description; } }
        /// <summary>
        /// キーデータ情報最終取得値です。
        /// </summary>
        string keyDataDescription;
        /// <summary>
        /// キーデータ情報文字列です。
        /// </summary>
        public string KeyDataDescription
        {
            get { return this.keyDataDescription; }
            set
            {
                // Whatever is assigned, the stored text becomes descriptionDic[Value], so any
                // assignment just refreshes it from the current key and raises the change.
                this.keyDataDescription = this.descriptionDic[this.Value];
                RaisePropertyChanged("KeyDataDescription");
            }
        }
        Dictionary<string, string> descriptionDic;
        /// <summary>
        /// コントロールの可視性です。
        /// </summary>
        bool controlVisibility;
        public bool ControlVisibility
        {
            get { return this.controlVisibility; }
            set
            {
                this.controlVisibility = value;
                RaisePropertyChanged("ControlVisibility");
            }
        }

        /// <summary>
        /// The Value setter clears and refills this same collection rather than replacing it, so
        /// bindings keep the same instance.
        /// </summary>
        ObservableCollection<NumericValueDataViewModel> numericVMList;
        public ObservableCollection<NumericValueDataViewModel> NumericVMList
        {
            get { return this.numericVMList; }
            set
            {
                this.numericVMList = value;
                RaisePropertyChanged("NumericVMList");
            }
        }

        /// <summary>
        /// The choices offered for Value come straight from the info object.
        /// </summary>
        public List<string> SelectableList { get { return this._inf.SelectableList; } }
        #endregion

        /// <summary>
        /// The Value setter passes the negation of this flag to DisplayVisibilityParameter.
        /// </summary>
        bool isSetSource;
        public bool IsSetSource
        {
            get { return this.isSetSource; }
            set
            {
                this.isSetSource = value;
                RaisePropertyChanged("IsSetSource");
            }
        }
        //----IDataErrorInfoの実装----

        Dictionary<string, string> errors;

        /// <summary>
        /// エラーの起きているプロパティがあるかを判定します。
        /// </summary>
        public bool IsErrorOccuring
        {
            // True when at least one stored message is non-null; null messages count as no error.
            get { return this.errors.Values.Where(v => v != null).Count() > 0; }
        }

        public string Error
        {
            get
            {
                // Joins the non-null messages in dictionary order, each followed by one space, so
                // "a" and "b" give "a b ". With none, it returns null rather than an empty string.
                StringBuilder message = new StringBuilder();
                var messages = this.errors.Values.Where(val => val != null);
                foreach (var m in messages)
                {
                    message.Append(m + " ");
                }
                if (messages.Count() <= 0) return null;
                else return message.ToString();
            }
        }
        public string this[string columnName]
        {
            get
            {
                // TryGetValue leaves null in errorMessage when the column has no entry, which
                // IDataErrorInfo reads as no error.
                string errorMessage = null;
                this.errors.TryGetValue(columnName, out errorMessage);
                return errorMessage;
            }
        }


        #region IValueData 実装

        string IValueData.Name
        {
            get { return Name; }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// 値の型を取得します。
        /// </summary>
        public Type ValueType
        {
            // Reports string because Value and ValueObj expose the key name, not the KeyDataList.
            get { return typeof(string); }
        }

        /// <summary>
        /// 値を返します。
        /// </summary>
        public object ValueObj
        {
            get { return this.Value; }
        }
        
        public XElement GetElement()
        {
            throw new NotImplementedException();
        }

        public XElement GetElement(string elementName)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// ICloneインターフェイス実装のためのメソッドです。
        /// </summary>
        /// <returns>このオブジェクトの浅いコピーです。</returns>
        public object Clone()
        {
            // The shallow copy shares val, _inf, im, descriptionDic, errors and the same
            // NumericVMList collection with the original.
            return this.MemberwiseClone() as KeyDataListValueDataViewModel;
        }
    }
}
