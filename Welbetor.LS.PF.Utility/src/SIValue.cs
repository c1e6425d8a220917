/*
 * Formats a number as a scaled value string plus an SI prefix letter, returned as a (value, label)
 * tuple. The base-10 exponent is rounded down to a multiple of three, and the value is scaled by
 * it and formatted. The prefix is then looked up by that exponent in a lazily built dictionary.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.PF.Utility;

public class SIValue
{
    public enum Prefix
    {
        /// <summary>
        /// Each member's numeric value is its power-of-ten exponent, which serves as the dictionary
        /// key.
        /// </summary>
        Y = 24,
        Z = 21,
        E = 18,
        P = 15,
        T = 12,
        G = 9,
        M = 6,
        k = 3,
        m = -3,
        u = -6,
        n = -9,
        p = -12,
        f = -15,
        a = -18,
        z = -21,
        y = -24
    }

    /// <summary>
    /// Built on the first read of PrefDic and reused afterwards.
    /// </summary>
    private static Dictionary<int, Prefix> prefDic;
    public static Dictionary<int, Prefix> PrefDic
    {
        get
        {
            // Init
            if (prefDic == null)
            {
                prefDic = new Dictionary<int, Prefix>();
                foreach (Prefix v in Enum.GetValues(typeof(Prefix)))
                {
                    prefDic[(int)v] = v;
                }
            }

            return prefDic;
        }
    }

    public static Tuple<string, string> GetFormedText(double value)
    {
        return GetFormedText(value, "0.##");
    }

    /// <summary>
    /// 入力値をSI接頭詞表時で表現したテキストを得る
    /// </summary>
    /// <param name="value">値</param>
    /// <param name="formater">フォーマッタ</param>
    /// <returns>Value,Label</returns>
    public static Tuple<string, string> GetFormedText(double value, string formater)
    {
        // 0
        if (value == 0)
        {
            // Handled first because Log10(0) is negative infinity.
            return new Tuple<string, string>("0", "");
        }

        // return value
        int index;
        double pow;
        double formatValue;
        string label;

        // シフト量を計算
        double log = Math.Log10(Math.Abs(value));
        if (log >= 0)
        {
            index = (int)(log / 3) * 3;
        }
        else
        {
            // Floor is needed for negative logs: 0.0042 gives log -2.38, and -2.38/3 floors to -1,
            // so index is -3 and the output is "4.2" with "m". Truncation would give 0 instead.
            index = (int)Math.Floor(log / 3) * 3;
        }
        pow = Math.Pow(10, -index);
        formatValue = value * pow;
        string returnValue = formatValue.ToString(formater);

        // Label
        label = "";
        // An exponent of 0 or beyond ±24 has no entry, so the label stays empty. For example,
        // 1500e27 gives index 30 and an empty label.
        if (PrefDic.ContainsKey(index))
        {
            label = prefDic[index].ToString();
        }

        return new Tuple<string, string>(returnValue, label);
    }
}
