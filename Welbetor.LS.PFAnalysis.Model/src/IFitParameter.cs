/*
 * Contract for a fitted curve. Implementers evaluate y at a given x and report the fit parameters
 * as text or as a name-value dictionary. They also produce curve points between two x bounds, with
 * an optional totalBin count that defaults to 500.
 */
using System.Collections.Generic;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// フィットパラメータインタフェース。
    /// PFAnalysisでしか扱わないモノでもその型を知っている。
    /// </summary>
    /// <remarks>新しいフィットパラメータを追加することは多分無い。
    /// 今の所、セットで動いているのでこの型を知るモノは余り意味が無い。
    /// 　形式だけ統一しておく　位の役割。ひょっとすると必要ないかも・・・</remarks>
    public interface IFitParameter
    {
        string GetParameterString(bool isLogX, bool isLogY);

        Dictionary<string, string> GetParameterDictionary();

        double GetValue(double x);

        List<Point> GetFitLineData(double xMin, double xMax, bool isLogX, bool isLogY, int totalBin = 500);
    }
}
