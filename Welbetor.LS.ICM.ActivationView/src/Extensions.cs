using System;

namespace Welbetor.LS.ICM.ActivationView
{
    internal static class Extensions
    {
        /// <summary>
        /// 指定した位置から長さ分をコピーした新しい配列を作る
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            // Returns a copy; index plus length beyond the source end makes Array.Copy throw.
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
