namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Collects the conditions and detection settings that refer to a method, plus parameters found
    /// to be invalid.
    /// </summary>
    public class ObjectDetectReference
    {
        /// <summary>
        /// The reference list Item1 Condition index and Item2 Setting.</br>
        /// To Referring methods</br>
        /// The Setting is ObjectDetectSetting, PCAMethodSetting, AIMethodSettingBase .etc.
        /// </summary>
        public HashSet<Tuple<int, ObjectDetectSetting>> ReferenceList { get => referenceList; set => referenceList = value; }
        /// <summary>
        /// Invalid method parameter
        /// </summary>
        public List<Tuple<ImagingMethod, IValueData>> InvalidMethodParameter { get => invalidMethodParameter; set => invalidMethodParameter = value; }

        // こちらはReferenceが抽出対象工程か,抽出対象外かを省いて取りまとめたもの
        private HashSet<Tuple<int, ObjectDetectSetting>> referenceList = new HashSet<Tuple<int, ObjectDetectSetting>>();

        /// <summary>
        /// Invalid method parameters
        /// </summary>
        private List<Tuple<ImagingMethod, IValueData>> invalidMethodParameter = new List<Tuple<ImagingMethod, IValueData>>();
    }
}
