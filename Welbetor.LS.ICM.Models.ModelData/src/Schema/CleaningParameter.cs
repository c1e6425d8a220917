/*
 * Holds cleaning settings: a wipe count starting at 3 and a delay starting at 100, whose setters
 * are protected, so only this class or its subclasses can change them.
 */
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Cleaningの設定情報
    /// </summary>
    public class CleaningParameter : ElementsConvertible
    {
        public int CleanWipes { get; protected set; } = 3;

        public int CleanDelay { get; protected set; } = 100;

        /// <summary>初期値を生成する</summary>
        public static CleaningParameter GenDefault()
        {
            return new CleaningParameter();
        }
    }
}
