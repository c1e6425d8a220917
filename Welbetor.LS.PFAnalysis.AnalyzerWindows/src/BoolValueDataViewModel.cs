/*
 * Wraps one ValueData<bool> and its BoolValueInfo as a bindable view model. Name and Value read
 * and write the wrapped data, while Default, Caption and Description come from the info object.
 * Writing Value raises its change notification and then calls DisplayVisibilityParameter(false) on
 * the ImagingMethodViewModel im, so a bool setting can show or hide other parameters.
 * ControlVisibility is a separate flag with its own notification, and Clone gives a shallow copy.
 */
using System;
using GalaSoft.MvvmLight;
using Welbetor.LS.PFAnalysis.Model;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// bool型の値のViewModelです。
    /// </summary>
    public class BoolValueDataViewModel : ViewModelBase, ICloneable, IValueData, IValueObject, IControlVisibility
    {
        ValueData<bool> val;

        BoolValueInfo _inf;

        public ISettingItemBase inf
        {
            get { return _inf; }
            // The cast throws InvalidCastException for any ISettingItemBase that is not a
            // BoolValueInfo; null passes through and is stored.
            set { this._inf = (BoolValueInfo)value; }
        }

        /// <summary>
        /// デフォルトコンストラクタです。
        /// </summary>
        public BoolValueDataViewModel()
        {
            // Placeholder data lets Name, Caption and Description be read before real data exists;
            // im stays null with this constructor.
            val = new ValueData<bool>();
            val.Name = "NoName";
            this._inf = new BoolValueInfo();
            this._inf.Attribute = new ItemAttr() { Caption = "NoName", Description = "N/A", Unit = "N/A"};
            
        }

        ImagingMethodViewModel im;
        public BoolValueDataViewModel(ValueData<bool> val, BoolValueInfo inf, ImagingMethodViewModel im)
        {
            this.val = new ValueData<bool>();
            this.val.Name = "NoName";
            this._inf = new BoolValueInfo();
            this._inf.Attribute = new ItemAttr() { Caption = "NoName", Description = "N/A", Unit = "N/A"};
            // The arguments replace the placeholders just built, as given, so a null val or inf is
            // stored as null; im is only ever set here.
            this.val = val;
            this._inf = inf;
            this.im = im;
        }
        /// <summary>
        /// ビューモデルのプロパティ名です。
        /// </summary>
        public string Name { get { return this.val.Name; } }
        /// <summary>
        /// bool値です。
        /// </summary>
        public bool Value
        {
            get { return this.val.Value; }
            set
            {
                // This needs im from the three-argument constructor; the property change is raised
                // before visibility is reapplied.
                this.val.Value = value;
                RaisePropertyChanged("Value");
                // 可視情報の再適用
                this.im.DisplayVisibilityParameter(false);
            }
        }
        /// <summary>
        /// bool値のデフォルト値です。
        /// </summary>
        public bool? Default { get { return this._inf.Default; } }

        /// <summary>
        /// ビューモデルのキャプション名です。
        /// </summary>
        public string Caption { get { return _inf.Attribute.Caption; } }
        /// <summary>
        /// ビューモデルの説明文です。
        /// </summary>
        public string Description { get { return _inf.Attribute.Description; } }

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
        /// ICloneインターフェイス実装のためのメソッドです。
        /// </summary>
        /// <returns>このオブジェクトの浅いコピーです。</returns>
        public object Clone()
        {
            // MemberwiseClone shares val, _inf and im with the original, so writing Value on the
            // copy changes the same ValueData<bool>.
            return this.MemberwiseClone() as BoolValueDataViewModel;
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
            get { return typeof(bool); }
        }

        /// <summary>
        /// 値を返します。
        /// </summary>
        public object ValueObj
        {
            // Boxes the current bool as an object for IValueData callers.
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
    }
}
