/*
 * Wraps a ValueData<string> and a StringValueInfo (atz) as a bindable view model. Name and Value
 * go to the wrapped data, while Default, Caption, Description, Constraint and ConstraintText come
 * from atz. Both constructors start from placeholder data, and the parameterised one replaces each
 * part only when its argument is non-null. atz is protected so a subclass such as
 * AnalysisObjectValueInfoViewModel can set its Attribute from its own info and keep Caption and
 * Description working. The errors dictionary backs the IDataErrorInfo members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;
using Welbetor.LS.PFAnalysis.Model;
using System.ComponentModel;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 文字型の値のViewModelです。
    /// </summary>
    public class StringValueDataViewModel: ViewModelBase, IDataErrorInfo, ICloneable, IValueData, IValueObject, IControlVisibility
    {
        /// <summary>
        /// Protected so subclasses can replace the wrapped data and info.
        /// </summary>
        protected ValueData<string> val;
        protected StringValueInfo atz;
        /// <summary>
        /// デフォルトコンストラクタです。
        /// </summary>
        public StringValueDataViewModel()
        {
            // Placeholders keep Name, Caption and Description readable before any real data is
            // given.
            this.val = new ValueData<string>();
            val.Name = "NoName";
            this.atz = new StringValueInfo();
            this.atz.Attribute = new ItemAttr() { Caption = "NoName", Description = "N/A", Unit = "N/A" };
            this.errors = new Dictionary<string, string>();
        }

        public StringValueDataViewModel(ValueData<string> val, StringValueInfo inf)
        {
            this.val = new ValueData<string>();
            this.val.Name = "NoName";
            this.atz = new StringValueInfo();
            this.atz.Attribute = new ItemAttr() { Caption = "NoName", Description = "N/A", Unit = "N/A" };
            this.errors = new Dictionary<string, string>();
            // A null val or inf keeps the matching placeholder instead of being stored.
            if(val!=null)
            {
                this.val = val;
            }

            if (inf != null)
            {
                this.atz = inf;
            }
        }

        #region IValueData メンバー
        /// <summary>
        /// 設置情報です。
        /// </summary>
        public virtual  ISettingItemBase inf
        {
            // Virtual, but AnalysisObjectValueInfoViewModel hides it with new rather than
            // overriding it, so a caller holding the base type reaches this getter and gets atz.
            get { return atz; }
            // The cast throws InvalidCastException for any other ISettingItemBase; a null value
            // passes and leaves atz null.
            set { this.atz = (StringValueInfo)value; }
        }
        /// <summary>
        /// ビューモデルのプロパティ名です。
        /// </summary>
        public string Name { get { return this.val.Name; } }
        /// <summary>
        /// string値です。
        /// </summary>
        public string Value
        {
            get { return this.val.Value; }
            set
            {
                // No check against Constraint is made here; the value is stored and the change
                // raised as given.
                this.val.Value = value;
                RaisePropertyChanged("Value");
            }
        }
        /// <summary>
        /// string値のデフォルト値です。
        /// </summary>
        public string Default { get { return atz.Default; } }

        /// <summary>
        /// キャプション名です。
        /// </summary>
        public string Caption { get { return atz.Attribute.Caption; } }

        /// <summary>
        /// ビューモデルの説明文です。
        /// </summary>
        public string Description { get { return atz.Attribute.Description; } }

        bool controlVisibility;
        /// <summary>
        /// コントロールの可視性です。
        /// </summary>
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
        /// 数値が条件を満たすかを判定する関数を取得します。
        /// </summary>
        public Func<decimal, bool> Constraint { get { return this.atz.Constraint; } }
        
        /// <summary>
        /// 数値の制約の説明文を取得します。
        /// </summary>
        public string ConstraintText { get { return this.atz.ConstraintText; } }


        #endregion


        //---errors----
        Dictionary<string, string> errors;

        /// <summary>
        /// エラーの起きているプロパティがあるかを判定します。
        /// </summary>
        public bool IsErrorOccuring
        {
            // True when at least one stored message is non-null.
            get { return this.errors.Values.Where(v => v != null).Count() > 0; }
        }

        public string Error
        {
            get
            {
                // Each non-null message is followed by one space, so "a" and "b" give "a b "; with
                // no such message the result is null, not an empty string.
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
                string errorMessage = null;
                // A column with no entry leaves errorMessage null, meaning no error for that
                // column.
                this.errors.TryGetValue(columnName, out errorMessage);
                return errorMessage;
            }
        }

        #region IValueData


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
            get { return typeof(string); }
        }

        /// <summary>
        /// 値を返します。
        /// </summary>
        public object ValueObj
        {
            // Returns the current string, which may be null.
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
            // The shallow copy shares val, atz and errors with the original, so changing Value on
            // either one changes the same ValueData<string>.
            return this.MemberwiseClone() as StringValueDataViewModel;
        }
    }
}
