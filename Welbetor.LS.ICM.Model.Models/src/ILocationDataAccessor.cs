/*
 * Internal contract for opening well data by path, reading it per well and checking it.
 * GetWellRowColumn hands back the row and column ranges as MinMax pairs through out parameters.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.Model.Models
{
    internal interface ILocationDataAccessor
    {
        void OpenData(string path);
        void CloseData();
        AbstractWellData GetWellData(int wellRow, int wellColumn, bool IsLargeObjects);
        void GetWellRowColumn(out MinMax<int> row, out MinMax<int> column);
        void CheckData(AnalyzedAreaParameter analyzedAreaParameter);
    }
}
