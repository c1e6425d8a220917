// Stand-in written for this project for the Excel primary interop assembly
// (Microsoft.Office.Interop.Excel): only the members that BioInfoDataGrid's sheet import calls.
// Excel is not installed here, so starting it fails as COM does when its class is not
// registered (REGDB_E_CLASSNOTREG); the workbook objects are never reached.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application()
        {
            throw new COMException("Excel is not installed (class not registered).", unchecked((int)0x80040154));
        }

        public Workbooks Workbooks { get; }

        public bool DisplayAlerts { get; set; }

        public void Quit() { }
    }

    public interface Workbooks
    {
        Workbook Open(string Filename);
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }

        bool Saved { get; set; }

        void Close(object SaveChanges);
    }

    public interface Sheets
    {
        object this[object Index] { get; }
    }

    public interface Worksheet
    {
        Range Cells { get; }
    }

    public interface Range
    {
        object this[object RowIndex, object ColumnIndex] { get; }
    }
}
