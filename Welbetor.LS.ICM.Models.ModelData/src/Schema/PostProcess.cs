/*
 * Defines the common base for post-process jobs that run after a measurement. It carries the
 * IsValid and IsSynchronizationWaiting flags and converts them to and from XML attributes.
 * Concrete jobs are found by reflection. GetInstance takes the XML element's local name as a class
 * name in this namespace and calls that class's public static GetInstance. GenDefault calls a
 * given type's static GenDefault in the same way. Both return null and write a trace line when any
 * step fails. CopyValue copies state by serializing the source job and reading the result back
 * into this job.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using System.Reflection;
using System.Diagnostics;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public abstract class PostProcess : ICloneable
    {
        public const string Element_Name = "PostProcess";
        /// <summary>
        /// Starts as true. Only entries with IsValid set are returned by the protocol's
        /// post-process queries.
        /// </summary>
        private bool isValid = true;
        public bool IsValid { get { return isValid; } set { isValid = value; } }

        /// <summary>
        /// true:処理が行われた後に次の処理
        /// </summary>
        private bool isSynchronizationWaiting = true;
        /// <summary>
        /// true:処理が行われた後に次の処理
        /// </summary>
        public bool IsSynchronizationWaiting
        {
            get
            {
                return isSynchronizationWaiting;
            }
            set
            {
                isSynchronizationWaiting = value;
            }
        }

        /// <summary>
        /// 個別処理をOn,Offする
        /// </summary>
        /// <param name="value"></param>
        public virtual void ChangeValidPostProcess(bool value)
        {
            IsValid = value;
        }
        public virtual bool GetIsSynchronizationWaiting()
        {
            return IsSynchronizationWaiting;
        }

        /// <summary>
        /// 計測完了次点でCellPathfinderが結果を取り込んでしまうため、閉じても問題ないかを返却します
        /// </summary>
        /// <returns>CPならtrue</returns>
        public abstract bool IsCloseMeasurementData();

        /// <summary>
        /// ジョブ開始のログメッセージを返却します
        /// </summary>
        /// <returns></returns>
        public abstract string ToJobStartMessage();

        /// <summary>
        /// 過去計測結果からの再開時の情報更新
        /// </summary>
        public abstract void UpdateOfPastMode();

        /// <summary>
        /// XElement出力
        /// </summary>
        /// <returns></returns>
        public abstract XElement GetElement();
        #region ICloneableメンバ
        public abstract object Clone();
        #endregion
        #region XMLシリアライズに関する記述
        /// <summary>
        /// XElementから生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static PostProcess GetInstance(XElement element)
        {
            // An element named after the base class itself is not resolved and gives null.
            if (element.Name.LocalName == Element_Name)
            {
                return null;
            }

            PostProcess resultPostProcess = null;
            try
            {            
                // Type.GetType without an assembly name searches only the calling assembly and the
                // core library, so a job class must sit in that assembly and have the element's
                // exact name. An unknown name makes GetType return null, and the resulting
                // exception is caught below.
                resultPostProcess =
                        (PostProcess)
                            (Type.GetType(typeof(PostProcess).Namespace + "." + element.Name.LocalName))
                            .GetMethod("GetInstance", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { element });
            }
            catch (Exception e)
            {
                Trace.WriteLine("PostProcess load error:" + e.Message);
                resultPostProcess = null;
            }
            return resultPostProcess;
        }
        /// <summary>
        /// 値をコピーする
        /// </summary>
        /// <param name="postprocess"></param>
        /// <returns></returns>
        public virtual void CopyValue(PostProcess postprocess)
        {
            // A null source leaves this job unchanged.
            if (postprocess == null)
            {
                return;
            }

            // The copy goes through XML. This works only if this job's SetValuesFromXElement can
            // read what the source's GetElement writes, and any value not written as XML is not
            // copied.
            var tempElement = postprocess.GetElement();
            this.SetValuesFromXElement(tempElement, Util.ICMSchemaUtil.NS);
        }

        /// <summary>
        /// XElement出力
        /// </summary>
        /// <returns></returns>
        protected virtual void SetValuesToXElement(XElement element, XNamespace ns)
        {
            element.SetAttributeValue(ns + "IsValid", IsValid);
            element.SetAttributeValue(ns + "IsSynchronizationWaiting", IsSynchronizationWaiting);
        }
        /// <summary>
        /// XElementから読み込み
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected virtual void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required here, because the explicit Boolean cast throws when an
            // attribute is missing.
            IsValid = (Boolean)element.Attribute(ns + "IsValid");
            IsSynchronizationWaiting = (Boolean)element.Attribute(ns + "IsSynchronizationWaiting");
        }
        /// <summary>
        /// 値をコピーする
        /// </summary>
        /// <param name="process"></param>
        protected virtual void SetValue(PostProcess process)
        {
            process.IsValid = IsValid;
            process.IsSynchronizationWaiting = IsSynchronizationWaiting;
        }
        #endregion
        /// <summary>
        /// typeのタイプのデフォルト値生成;
        /// 型の指定し方が違うのでジェネリック関数にはしてません
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static PostProcess GenDefault(Type type)
        {
            PostProcess resultPostProcess = null;
            try
            {
                // The type must have a public static GenDefault that Invoke can call with no
                // arguments. A missing method or a wrong return type is caught, and the method
                // returns null.
                resultPostProcess = (PostProcess)(type).GetMethod("GenDefault", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);                
            }
            catch (Exception e)
            {
                Trace.WriteLine("PostProcess load error:" + e.Message);
                resultPostProcess = null;
            }
            return resultPostProcess;
        }
        protected PostProcess()
        {
        }
    }
}
