using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM;

public class SIValue
{
    /// <summary>
    /// Each member's value is the power of ten it stands for, so casting it to int gives its
    /// exponent.
    /// </summary>
    public enum Prefix
    {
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
        y = -24,
    }

    #region プロパティ
    /// <summary>
    /// Built on the first read of PrefDic, then reused.
    /// </summary>
    private static Dictionary<int, Prefix> prefDic;
    public static Dictionary<int, Prefix> PrefDic
    {
        get
        {
            if (prefDic == null)
            {
                prefDic = new Dictionary<int, Prefix>();
                foreach (Prefix item in Enum.GetValues(typeof(Prefix)))
                {
                    prefDic[(int)item] = item;
                }
            }

            return prefDic;
        }
    }
    #endregion

    #region Public関数
    public static Tuple<string, string> GetFormedText(double value)
    {
        return GetFormedText(value, "0.##");
    }

    public static Tuple<string, string> GetFormedText(double value, string formater)
    {
        // Zero is returned early because Math.Log10(0) is negative infinity.
        if (value == 0)
        {
            return new Tuple<string, string>("0", "");
        }

        var val_i = Math.Log10(Math.Abs(value));

        int exponent;
        if (val_i >= 0)
        {
            // For non-negative logs, truncation equals floor: 12345 gives log 4.09, exponent 3 and
            // scaled value 12.345, returned as ("12.35", "k").
            exponent = ((int)(val_i / 3)) * 3;
        }
        else
        {
            // Negative logs need Floor to round down: 0.00042 gives -3.38 / 3 = -1.13, floored to
            // -2, so the exponent is -6 and the result is ("420", "u").
            exponent = ((int)Math.Floor(val_i / 3)) * 3;
        }

        var multi = Math.Pow(10, -exponent);
        var _val = value * multi;

        var val_s = _val.ToString(formater);

        var pre = "";
        // Exponent 0, or one beyond ±24, has no enum member, so the prefix stays empty.
        if (PrefDic.ContainsKey(exponent))
        {
            pre = prefDic[exponent].ToString();
        }
        return new Tuple<string, string>(val_s, pre);
    }

    #endregion
}
