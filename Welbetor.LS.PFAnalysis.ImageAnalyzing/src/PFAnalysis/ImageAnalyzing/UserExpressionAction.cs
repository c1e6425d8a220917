/*
 * Computes one user-defined feature from existing feature arrays. Execution clones each input
 * array named in InputFeatureKey. It passes the object count, taken from the array under UIDKey,
 * and the clones to the calculator instance. The returned double array is stored under
 * OutputFeatureKey, replacing any earlier value.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class UserExpressionAction : IUpdateObjectDicAction, IDisposable
    {
        ExpressionFeatureCalculator calculator;

        public ExpressionFeatureCalculator Calculator
        {
            get { return calculator; }
            set { calculator = value; }
        }

        string uidKey;

        public string UIDKey
        {
            get { return uidKey; }
            set { uidKey = value; }
        }

        string[] inputFeatureKey;

        public string[] InputFeatureKey
        {
            get { return inputFeatureKey; }
            set { inputFeatureKey = value; }
        }

        string outputFeatureKey;

        public string OutputFeatureKey
        {
            get { return outputFeatureKey; }
            set { outputFeatureKey = value; }
        }

        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            object[] inputFeature = new object[inputFeatureKey.Length];
            for (int i = 0; i < this.inputFeatureKey.Length; i++)
            {
                Array array  = (Array)objectDic[inputFeatureKey[i]];
                // Clone makes a shallow copy, so the expression can modify its inputs without
                // altering the arrays that other actions read.
                inputFeature[i] = array.Clone();
            }
            Array uid = (Array)objectDic[uidKey];
            // The count comes from the UID array, not from the inputs, so 50 UIDs means Exec is
            // told 50 whatever the input lengths are.
            double[] outFeature = this.calculator.Instance.Exec(uid.Length, inputFeature);

            objectDic[outputFeatureKey] = outFeature;
        }

        public override string ToString()
        {
            return "UserExpressionAction Target:" + uidKey + ", Key:" + outputFeatureKey;
        }


        public void Dispose()
        {
            // A calculator that was never set is skipped instead of throwing.
            if (calculator != null) calculator.Dispose();
        }
    }
}
