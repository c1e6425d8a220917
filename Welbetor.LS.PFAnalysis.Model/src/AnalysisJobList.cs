/*
 * Holds a list of AnalysisJob records as a List subclass and serializes it as one XML element
 * whose children are the jobs' own elements. The wrapper name is chosen by the caller, so the same
 * class serves several lists in one document. Clone copies the list job by job through
 * AnalysisJob.Clone.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析進行状況一覧
    /// </summary>
    [Serializable]
    public class AnalysisJobList : List<AnalysisJob>, ICloneable
    {
        /// <summary>
        /// 解析進行状況一覧
        /// </summary>
        public const string Element_Name = "AnalysisJobList";

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>インスタンス</returns>
        public static AnalysisJobList GetInstance(XElement element)
        {
            var instance = new AnalysisJobList();

            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 要素を取得します。
        /// </summary>
        /// <returns>要素</returns>
        public XElement GetElement(string elementName)
        {
            // The name is qualified with the schema namespace; an empty list yields an element
            // with no children.
            var element = new XElement(PFSchemaUtil.NS + elementName);

            foreach (var item in this)
            {
                element.Add(item.GetElement());
            }

            return element;
        }

        /// <summary>
        /// 要素より値を代入します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every child is read as a job whatever its name, so the wrapper must hold only
            // AnalysisJob elements. A job missing a required attribute makes the whole read throw.
            foreach (var item in element.Elements())
            {
                this.Add(AnalysisJob.GetInstance(item));
            }
        }



        /// <summary>
        /// デフォルトインスタンスを生成します
        /// </summary>
        /// <returns>デフォルトインスタンス</returns>
        public static AnalysisJobList GenDefault()
        {
            var instance = new AnalysisJobList();

            return instance;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            var clone = new AnalysisJobList();

            foreach (var item in this)
            {
                // Each job is cloned, so the copy shares no job object with the source.
                clone.Add(item.Clone() as AnalysisJob);
            }

            return clone;
        }
    }
}
