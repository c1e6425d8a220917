/*
 * Shows one named table of a DataSet in a grid. The user fills its cells by typing, by pasting
 * tab- and newline-separated text, by dropping a .txt, .csv, .xls or .xlsx file, or by picking
 * values from a context menu. Typed and pasted values are checked against the cell's value type
 * (int, double, string) and, for "Control Type", against ControlTypeRegexDic; file imports are
 * checked by table name instead. Rows and Columns drive the row header labels and the two-color
 * block shading. The host binds a table with UpdateBioInfoDataGrid before calling
 * SetDataGridViewProperty, and learns of import errors and density unit changes through the two
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Excel = Microsoft.Office.Interop.Excel;

namespace Welbetor.LS.PFAnalysis.AnalyzerSubWindows
{
    public partial class BioInfoDataGrid : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Both start at int.MinValue, so until they are set every loop bounded by them runs zero
        /// times and the 32-by-48 checks fail. Shading and column setup index the grid with these
        /// counts, so they must not exceed the bound table's size.
        /// </summary>
        private int colNum = int.MinValue;
        private int rowNum = int.MinValue;

        /// <summary>
        /// Written to every selected cell by delete(); it stays DBNull.Value unless the constructor
        /// or the DefaultValue property sets another value.
        /// </summary>
        private object defaultValue = DBNull.Value;

        /// <summary>
        /// Tables are looked up here by name in UpdateBioInfoDataGrid; the property setter replaces
        /// the set without rebinding the grid.
        /// </summary>
        private DataSet dataSet = new DataSet();

        public string PropertyName { get; set; }

        public int Columns
        {
            set { this.colNum = value; }
            get { return this.colNum; }
        }

        public int Rows
        {
            set { this.rowNum = value; }
            get { return this.rowNum; }
        }

        public Object DefaultValue
        {
            set { this.defaultValue = value; }
            get { return this.defaultValue; }
        }

        public DataSet DataSet
        {
            set { this.dataSet = value; }
            get { return this.dataSet; }
        }

        /// <summary>
        /// Keys are matched against lower-cased input. As initialized here each value is null, so
        /// "test", "positive" or "negative" in any case passes with no pattern check. Any other
        /// word falls back to new Regex("Test"), an unanchored, case-sensitive match: "MyTest"
        /// passes, while "foo" is dropped or reverted.
        /// </summary>
        internal Dictionary<string, Regex> ControlTypeRegexDic = new Dictionary<string, Regex>()
        {
            {"test", null },
            {"negative", null },
            {"positive", null }
        };

        /// <summary>
        /// Kept in step with the combo box: opening the Density Unit submenu selects this text, and
        /// picking an item overwrites it.
        /// </summary>
        private string densityUnit = "";
        public string DensityUnit
        {
            get { return densityUnit; }
            set { densityUnit = value; }
        }

        /// <summary>
        /// Raised only from readExcel's catch block, carrying the log object built for the
        /// drag-and-drop error.
        /// </summary>
        public delegate void BioInfoDataGridErrorNoticeHandler(ILogObject logObj);
        public event BioInfoDataGridErrorNoticeHandler BioInfoDataGridErrorNotice;

        /// <summary>
        /// Raised after the user picks an item in the density unit combo box, carrying that item's
        /// text.
        /// </summary>
        public delegate void BioInfoDataGridDensityUnitNoticeHandler(string densityUnit);
        public event BioInfoDataGridDensityUnitNoticeHandler BioInfoDataGridDensityUnitNotice;

        /// <summary>
        /// Leaves both sizes at int.MinValue and the DataSet empty, so the properties must be set
        /// before a table is bound.
        /// </summary>
        public BioInfoDataGrid()
        {
            InitializeComponent();
        }

        public BioInfoDataGrid(int rowNum, int colNum, object defVal, DataSet dataSet)
        {
            InitializeComponent();

            this.rowNum = rowNum;
            this.colNum = colNum;
            this.defaultValue = defVal;
            this.dataSet = dataSet;

            // CopyボタンはデフォルトがFalse、datagridとの紐づけが必要だから
            string clip = System.Windows.Forms.Clipboard.GetText();
            // Paste starts enabled only if the clipboard already holds text; dgv_Click and the
            // menu's Opening handler refresh it later.
            pasteToolStripMenuItem.Enabled = !string.IsNullOrEmpty(clip);
        }

        /// <summary>
        /// selected is both the table name and the menu switch: "Control Type" shows the Input
        /// submenu, "Dose" shows Density Unit, and the separator appears only with one of them. A
        /// name missing from the DataSet makes the table indexer return null, which leaves the grid
        /// unbound.
        /// </summary>
        public void UpdateBioInfoDataGrid(string selected)
        {
            if (selected == "Control Type" || selected == "Dose")
            {
                toolStripSeparator1.Visible = true;
            }
            else
            {
                toolStripSeparator1.Visible = false;
            }
            inputStripMenuItem.Visible = (selected == "Control Type" ? true : false);
            densityUnitToolStripMenuItem.Visible = (selected == "Dose" ? true : false);

            dgv.DataSource = this.dataSet.Tables[selected];
            dgv.Update();

            // The Copy state follows the selection in the newly bound rows.
            copyToolStripMenuItem.Enabled = (dgv.SelectedCells.Count > 0);

            // Binding a new table recreates the rows, so the shading applied on Load is redone
            // here for grids of at least 32 by 48, in blocks of four (unit 8).
            if (rowNum >= 32 && colNum >= 48)
            {
                cellBackColorSetting(8);
            }

        }

        /// <summary>
        /// Requires a bound table with at least colNum columns, otherwise Columns[i] throws.
        /// Columns that are fixed at 56 pixels, not sortable and not resizable keep the bound row
        /// order and layout on screen.
        /// </summary>
        public void SetDataGridViewProperty()
        {
            for (int i = 0; i < this.colNum; i++)
            {
                this.dgv.Columns[i].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                this.dgv.Columns[i].Width = 56;
                this.dgv.Columns[i].Resizable = System.Windows.Forms.DataGridViewTriState.False;
            }
        }

        /// <summary>
        /// After each row is painted, draws its label into the row header, right-aligned within the
        /// header width less 4 pixels.
        /// </summary>
        private void dgv_RowPostPaint(object sender, System.Windows.Forms.DataGridViewRowPostPaintEventArgs e)
        {
            DataGridView grid = sender as DataGridView;

            Rectangle rectangle = new Rectangle(e.RowBounds.Location.X, e.RowBounds.Location.Y, grid.RowHeadersWidth - 4, e.RowBounds.Height);

            int rowIdx = e.RowIndex;
            string val = "";

            if (this.Rows == 32 && this.Columns == 48)
            {
                // Only for exactly 32 rows by 48 columns do four grid rows share a group. Row
                // index 5 gives group 5/4+1 = 2 and position 5%4+1 = 2, and the two converted
                // parts are joined with a dot, the second lower-cased. All other sizes use the
                // converted 1-based row index.
                int normalRow = rowIdx / 4 + 1;
                int boldRow = rowIdx % 4 + 1;

                val = WellNameConvertor.ConvertRowNormal(normalRow) + "." + WellNameConvertor.ConvertRowNormal(boldRow).ToLower();
            }
            else
            {
                val = WellNameConvertor.ConvertRowNormal(rowIdx + 1);
            }

            TextRenderer.DrawText(e.Graphics, val,
                grid.RowHeadersDefaultCellStyle.Font,
                rectangle,
                grid.RowHeadersDefaultCellStyle.ForeColor,
                TextFormatFlags.Right | TextFormatFlags.VerticalCenter
                );
        }

        private void dgv_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V pastes even when other modifiers are held as well; Delete and Backspace reset
            // the selected cells to defaultValue.
            if ((e.Modifiers & Keys.Control) == Keys.Control
                && e.KeyCode == Keys.V
                )
            {
                paste();
            }
            else if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                delete();
            }
        }

        // 貼り付け
        private void paste()
        {
            // 貼り付け
            string cp = System.Windows.Forms.Clipboard.GetText();

            // The current cell is the paste anchor; without one nothing is written.
            if (dgv.CurrentCell == null) { return; }

            int selectRowIndex = dgv.CurrentCell.RowIndex;
            int selectColIndex = dgv.CurrentCell.ColumnIndex;

            if (string.IsNullOrEmpty(cp)) { return; }
            // Every double quote is removed, including ones inside values. CRLF and lone CR then
            // become LF, and trailing line breaks are cut so the newline at the end of a copied
            // block adds no empty row.
            cp = cp.Replace("\"", "");
            cp = cp.Replace("\r\n", "\n");
            cp = cp.Replace('\r', '\n');
            cp = cp.TrimEnd('\n');

            string[] tempAry = cp.Split('\n');

            // Several lines fill rows downward from the anchor, each line starting at the anchor
            // column.
            if (tempAry.Length > 1)
            {
                foreach (string line in tempAry)
                {
                    string[] vals = line.Split('\t');

                    DataGridViewRow row = dgv.Rows[selectRowIndex];

                    row = setRows(selectColIndex, vals, row);

                    selectRowIndex++;

                    // Stops once the next row would lie past the last row, dropping the remaining
                    // lines. With 3 rows and the anchor on row 1, four lines fill rows 1 and 2
                    // only.
                    if (selectRowIndex + 1 > dgv.Rows.Count) { return; }

                }
            }
            else
            {
                string[] val = tempAry.First().Split('\t');
                DataGridViewRow row = dgv.Rows[selectRowIndex];

                // A single line with tabs fills across the anchor row; a single value goes to
                // every selected cell through setDgv.
                if (val.Length > 1)
                {
                    row = setRows(selectColIndex, val, row);
                }
                else
                {
                    // 貼り付けの場合は上書きだから、選択しているCellに貼り付け
                    setDgv(cp);
                }
            }
        }

        /// <summary>
        /// Writes vals[i] into column insertColIndex + i of row and skips values that would fall
        /// past the last column. Each value must match the pattern for the cell's value type and,
        /// for int and double, must also convert. A rejected value leaves its cell unchanged, and
        /// the same row object is returned.
        /// </summary>
        private DataGridViewRow setRows(int insertColIndex, string[] vals, DataGridViewRow row)
        {
            Regex regex = null;
            bool inputTypeIsDifferent = false;

            for (int i = 0; i < vals.Length; i++)
            {
                inputTypeIsDifferent = false;
                if (i + insertColIndex + 1 <= dgv.ColumnCount)
                {
                    if (row.Cells[i + insertColIndex].ValueType.Equals(typeof(int)))
                    {
                        // "-12" passes, while "12.5" fails the pattern. "99999999999" matches the
                        // pattern but overflows Convert.ToInt32, so it is dropped as well.
                        regex = new Regex(@"^[-+]?[0-9]{1,}$");

                        try
                        {
                            Convert.ToInt32(vals[i]);
                        }
                        catch
                        {
                            inputTypeIsDifferent = true;
                        }
                    }
                    else if (row.Cells[i + insertColIndex].ValueType.Equals(typeof(double)))
                    {
                        // The pattern needs a leading digit, so "3." passes but ".5" is dropped
                        // even though it would convert.
                        regex = new Regex(@"^[-+]?[0-9]+\.?[0-9]{0,}$");

                        try
                        {
                            Convert.ToDouble(vals[i]);
                        }
                        catch
                        {
                            inputTypeIsDifferent = true;
                        }
                    }
                    else if (row.Cells[i + insertColIndex].ValueType.Equals(typeof(string)))
                    {
                        regex = null;
                        // Compares the bound source's string form with "Control Type"; string
                        // columns of other tables take any text.
                        if (dgv.DataSource.ToString() == "Control Type")
                        {
                            regex = ControlTypeRegexDic.ContainsKey(vals[i].ToLower()) ?
                                ControlTypeRegexDic[vals[i].ToLower()] : new Regex("Test");
                        }
                    }

                    if (regex != null)
                    {
                        if (regex.IsMatch(vals[i]) && !inputTypeIsDifferent)
                        {
                            row.Cells[i + insertColIndex].Value = vals[i];
                        }
                    }
                    else
                    {
                        row.Cells[i + insertColIndex].Value = vals[i];
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Applies the same type checks as setRows to the single value cp, once for each selected
        /// cell. A value valid for one cell can therefore be dropped for a selected cell of a
        /// different type.
        /// </summary>
        private void setDgv(string cp)
        {
            Regex regex = null;
            bool inputTypeIsDifferent = false;
            for (int i = 0; i < dgv.SelectedCells.Count; i++)
            {
                inputTypeIsDifferent = false;
                if (dgv.SelectedCells[i].ValueType.Equals(typeof(int)))
                {
                    regex = new Regex(@"^[-+]?[0-9]{1,}$");

                    try
                    {
                        Convert.ToInt32(cp);
                    }
                    catch
                    {
                        inputTypeIsDifferent = true;
                    }
                }
                else if (dgv.SelectedCells[i].ValueType.Equals(typeof(double)))
                {
                    regex = new Regex(@"^[-+]?[0-9]+\.?[0-9]{0,}$");

                    try
                    {
                        Convert.ToDouble(cp);
                    }
                    catch
                    {
                        inputTypeIsDifferent = true;
                    }
                }
                else if (dgv.SelectedCells[i].ValueType.Equals(typeof(string)))
                {
                    regex = null;
                    if (dgv.DataSource.ToString() == "Control Type")
                    {
                        regex = ControlTypeRegexDic.ContainsKey(cp.ToLower()) ?
                            ControlTypeRegexDic[cp.ToLower()] :
                            new Regex("Test");
                    }
                }

                if (regex != null)
                {
                    if (regex.IsMatch(cp) && !inputTypeIsDifferent)
                    {
                        dgv.SelectedCells[i].Value = cp;
                    }
                }
                else
                {
                    dgv.SelectedCells[i].Value = cp;
                }
            }
        }

        // 削除
        private void delete()
        {
            // No checks are made: every selected cell takes defaultValue, whatever its type.
            for (int i = 0; i < dgv.SelectedCells.Count; i++)
            {
                dgv.SelectedCells[i].Value = this.defaultValue;
            }
        }

        private void dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // e.Cancel is never set, so editing always ends; inputValidating handles a bad entry
            // by putting the old value's text back.
            inputValidating(sender);
        }

        private void BioInfoDataGrid_Load(object sender, EventArgs e)
        {
            // Shading at load covers a grid sized by the constructor; UpdateBioInfoDataGrid
            // repeats it after each rebind.
            if (rowNum >= 32 && colNum >= 48)
            {
                cellBackColorSetting(8);
            }
        }

        /// <summary>
        /// Colors rows 0 to rowNum-1 and columns 0 to colNum-1 in a checkerboard of blocks unit/2
        /// cells wide. (row % unit) * 2 &lt; unit tests whether the row lies in the first half of
        /// its unit; with unit 8, rows 0-3 are in the first half and rows 4-7 in the second. A cell
        /// gets the first color when its row and column fall in different halves and the second
        /// color when they fall in the same half. For example, row 0, column 4 gets the first color
        /// and row 0, column 0 the second.
        /// </summary>
        private void cellBackColorSetting(int unit)
        {
            // 行ごとに色付け
            for (int row = 0; row < rowNum; row++)
            {
                for (int col = 0; col < colNum; col++)
                {
                    if (row % unit * 2 < unit
                        && col % unit * 2 > unit - 1)
                    {
                        dgv[col, row].Style.BackColor = Color.FromArgb(255, 245, 235);
                    }
                    else if (row % unit * 2 > unit - 1
                        && col % unit * 2 < unit)
                    {
                        dgv[col, row].Style.BackColor = Color.FromArgb(255, 245, 235);
                    }
                    else
                    {
                        dgv[col, row].Style.BackColor = Color.FromArgb(235, 245, 255);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the grid's own clipboard rendering of the selected cells on the clipboard; the item
        /// is enabled only while cells are selected.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // クリップボードにコピー
            System.Windows.Forms.Clipboard.SetDataObject(dgv.GetClipboardContent());
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            paste();
        }

        private void dgv_Click(object sender, EventArgs e)
        {
            // Clipboard text can change outside this control, so each click refreshes both menu
            // items.
            copyToolStripMenuItem.Enabled = (dgv.SelectedCells.Count > 0);

            string clip = System.Windows.Forms.Clipboard.GetText();
            pasteToolStripMenuItem.Enabled = !string.IsNullOrEmpty(clip);
        }

        private void dgv_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped path is imported; data in other formats is ignored.
            List<string> list = new List<string>();
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                foreach (string filepath in (string[])e.Data.GetData(DataFormats.FileDrop))
                {
                    list.Add(filepath);
                }
                readExcel(list.First());
            }
        }

        private void dgv_DragEnter(object sender, DragEventArgs e)
        {
            // Accepts every drag, so any drop reaches dgv_DragDrop, which does the filtering.
            e.Effect = DragDropEffects.All;
        }

        /// <summary>
        /// Imports the first worksheet of the file through Excel automation, reading sheet cell
        /// (row+1, col+1) for each grid cell. Only the .txt, .csv, .xls and .xlsx extensions, in
        /// any case, get past the check; other files return silently. Empty sheet cells leave their
        /// grid cells unchanged.
        /// </summary>
        private void readExcel(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            Regex csvRegex = new Regex(@"^[.][t][x][t]$", RegexOptions.IgnoreCase);
            Regex impCSVRegex = new Regex(@"^[.][c][s][v]$", RegexOptions.IgnoreCase);
            Regex xlsRegex = new Regex(@"^[.][x][l][s]$", RegexOptions.IgnoreCase);
            Regex xlsxRegex = new Regex(@"^[.][x][l][s][x]$", RegexOptions.IgnoreCase);
            if (!csvRegex.IsMatch(fileInfo.Extension)
                && !impCSVRegex.IsMatch(fileInfo.Extension)
                && !xlsRegex.IsMatch(fileInfo.Extension)
                && !xlsxRegex.IsMatch(fileInfo.Extension)
                )
            {
                return;
            }

            Excel.Application _application = new Excel.Application();
            Excel.Workbooks _workbooks = _application.Workbooks;
            Excel.Workbook _workbook = _workbooks.Open(filePath);
            Excel.Sheets _sheets = _workbook.Worksheets;
            Excel.Worksheet ws = (Excel.Worksheet)_sheets[1];
            object value;

            try
            {
                for (int row = 0; row < dgv.Rows.Count; row++)
                {
                    for (int col = 0; col < dgv.Columns.Count; col++)
                    {
                        Excel.Range _range = ws.Cells;
                        // Excel cells are 1-based, so grid cell (0,0) reads A1.
                        dynamic _cell = _range[row + 1, col + 1];
                        value = _cell.Value2;
                        // Each per-cell COM reference is released inside the loop rather than left
                        // to the garbage collector.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(_cell);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(_range);

                        if (value != null)        //セルが空ならパスしてください
                        {
                            // Checks in this method go by the table name, not by the cell's value
                            // type.
                            string dataName = ((System.Data.DataTable)dgv.DataSource).TableName;
                            // For tables not named below the default allows 1 to 4 digits, so
                            // "123" passes and "12345" or "-1" is skipped.
                            Regex targetRegex = new Regex(@"^[0-9]{1,4}$");
                            if (dataName == "Cell Name" ||
                                dataName == "Compound")
                            {
                                targetRegex = null;
                            }
                            else if (dataName == "Reagent Volume" ||
                                dataName == "Sample Volume" ||
                                dataName == "Dose")
                            {
                                targetRegex = new Regex(@"^[-+]?[0-9]*\.?[0-9]{0,}$");

                                // A value that does not convert throws, which jumps to catch and
                                // ends the whole import; cells already written keep their new
                                // values.
                                Convert.ToDouble(value);
                            }
                            else if (dataName == "Graph Series No.")
                            {
                                targetRegex = new Regex(@"^[-+]?[0-9]{0,}$");

                                // A sheet number such as 2.5 converts by rounding without
                                // throwing, but its text "2.5" fails the pattern and is skipped.
                                Convert.ToInt32(value);
                            }
                            else if (dataName == "Control Type")
                            {
                                targetRegex = ControlTypeRegexDic.ContainsKey(value.ToString().ToLower()) ?
                                    ControlTypeRegexDic[value.ToString().ToLower()] : new Regex("Test");
                            }

                            if (targetRegex != null)
                            {
                                if (targetRegex.IsMatch(value.ToString()))
                                {
                                    dgv.Rows[row].Cells[col].Value = value.ToString();
                                }
                            }
                            else
                            {
                                dgv.Rows[row].Cells[col].Value = value.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // logの出力
                if (BioInfoDataGridErrorNotice != null)
                {
                    // Reported only when the host has subscribed; otherwise the error is silently
                    // swallowed.
                    BioInfoDataGridErrorNotice(AlarmInfoDictionary.GetLogObject(LogDefineEnum.EXPERIMENTINFO_DRAG_AND_DROP_ERROR, ex));
                }
            }
            finally
            {
                // With alerts off and the workbook marked saved, Close(false) and Quit discard it
                // without prompting. Each COM reference is then released and its variable cleared.
                _application.DisplayAlerts = false;
                _workbook.Saved = true;
                _workbook.Close(false);
                _application.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_sheets);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ws);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_workbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_workbooks);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_application);
                value = null;
                _sheets = null;
                ws = null;
                _workbook = null;
                _workbooks = null;
                _application = null;
            }
        }

        /// <summary>
        /// Data cells show their value as tooltip text. Header cells (index -1) instead show which
        /// input the bound table accepts, chosen by table name.
        /// </summary>
        private void dgv_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (e.RowIndex > -1 && e.ColumnIndex > -1)
            {
                e.ToolTipText = dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
            }
            else
            {
                string dataName = ((System.Data.DataTable)dgv.DataSource).TableName;
                string tmp = "Inputable Character: " + Environment.NewLine;
                if (dataName == "Cell Name" ||
                    dataName == "Compound")
                {
                    tmp += "Almost anything.";
                }
                else if (dataName == "Control Type")
                {
                    tmp += "Positive, Negative or Test.";
                }
                else if (dataName == "Reagent Volume" ||
                    dataName == "Sample Volume" || 
                    dataName == "Dose")
                {
                    tmp += "Real Number.";
                }
                else if (dataName == "Graph Series No.")
                {
                    tmp += "Integer, 0... .";
                }
                else
                {
                    tmp += "???";
                }

                e.ToolTipText = "- " + dataName + " -" + Environment.NewLine + tmp;
            }
        }

        // 記入中、カーソルを動かしてもvalidateされないのを対応
        private void dgv_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Validation runs first, so EndEdit commits the text as possibly reverted by
            // inputValidating.
            if (dgv.IsCurrentCellInEditMode)
            {
                inputValidating(sender);
                // エディットモードを終了させる
                dgv.EndEdit();
            }
        }

        /// <summary>
        /// When the edit text fails the check for the current cell's type, replaces it with the
        /// cell's stored value; otherwise the text is left as typed. The 1-4 digit pattern set here
        /// applies only to cells whose value type is none of int, double or string.
        /// </summary>
        private void inputValidating(object sender)
        {
            Regex regex = new Regex(@"^[-+]?[0-9]{1,4}$");
            if (((DataGridView)sender).EditingControl != null)
            {
                // 編集中ValueとCellのValueTypeが合うかみたらいい
                bool inputTypeIsDifferent = false;
                string inputValue = ((DataGridView)sender).EditingControl.Text;

                if (dgv.CurrentCell.ValueType.Equals(typeof(int)))
                {
                    // The pattern lets "" through, but Convert.ToInt32("") throws, so an emptied
                    // int cell is reverted.
                    regex = new Regex(@"^[-+]?[0-9]{0,}$");

                    try
                    {
                        Convert.ToInt32(inputValue);
                    }
                    catch
                    {
                        inputTypeIsDifferent = true;
                    }
                }
                else if (dgv.CurrentCell.ValueType.Equals(typeof(double)))
                {
                    regex = new Regex(@"^[-+]?[0-9]*\.?[0-9]{0,}$");

                    try
                    {
                        Convert.ToDouble(inputValue);
                    }
                    catch
                    {
                        inputTypeIsDifferent = true;
                    }
                }
                else if (dgv.CurrentCell.ValueType.Equals(typeof(string)))
                {
                    regex = null;
                    if (dgv.DataSource.ToString() == "Control Type")
                    {
                        regex = ControlTypeRegexDic.ContainsKey(dgv.CurrentCell.EditedFormattedValue.ToString().ToLower()) ?
                            ControlTypeRegexDic[dgv.CurrentCell.EditedFormattedValue.ToString().ToLower()] : new Regex("Test");
                    }
                }

                if ((regex != null && !regex.IsMatch(inputValue)) || inputTypeIsDifferent)
                {
                    ((DataGridView)sender).EditingControl.Text = dgv.CurrentCell.Value.ToString();
                }
            }
        }

        private void inputNoneStripMenuItem_Click(object sender, EventArgs e)
        {
            // The three Input items share this path; the text written is the clicked item's own
            // Text, "Test", "Positive" or "Negative".
            inputToolStripMenuItem(sender);
        }

        private void inputPositiveStripMenuItem_Click(object sender, EventArgs e)
        {
            inputToolStripMenuItem(sender);
        }

        private void inputNegavieStripMenuItem_Click(object sender, EventArgs e)
        {
            inputToolStripMenuItem(sender);
        }

        private void inputToolStripMenuItem(object sender)
        {
            for (int i = 0; i < dgv.SelectedCells.Count; i++)
            {
                // The menu text goes straight into every selected cell with no validation.
                dgv[dgv.SelectedCells[i].ColumnIndex, dgv.SelectedCells[i].RowIndex].Value = ((ToolStripMenuItem)sender).Text;
            }
        }

        private void densityUnitToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picked unit is stored before any subscriber is told of it.
            this.DensityUnit = densityUnitToolStripComboBox.SelectedItem.ToString();
            BioInfoDataGridDensityUnitNotice?.Invoke(this.DensityUnit);
        }

        private void densityUnitToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // If this changes the combo's selection, SelectedIndexChanged fires and the notice is
            // raised again with the same unit.
            densityUnitToolStripComboBox.SelectedItem = DensityUnit;
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // With every cell selected it returns early, so select-all survives and the Paste
            // state is left as it was.
            if (dgv.SelectedCells.Count == dgv.ColumnCount * dgv.RowCount)
            {
                return;
            }
            string clip = System.Windows.Forms.Clipboard.GetText();
            pasteToolStripMenuItem.Enabled = !string.IsNullOrEmpty(clip);

            int posX = System.Windows.Forms.Cursor.Position.X;
            int posY = System.Windows.Forms.Cursor.Position.Y;
            // Cursor.Position is in screen coordinates, so the point converted to grid client
            // coordinates replaces it for HitTest.
            Point pos = dgv.PointToClient(System.Windows.Forms.Cursor.Position);
            posX = pos.X;
            posY = pos.Y;

            // A right-click on a header or on empty area keeps the current cell.
            if (dgv.HitTest(posX, posY).ColumnIndex < 0 ||
                dgv.HitTest(posX, posY).RowIndex < 0)
            {
                return;
            }

            // Moves the current cell under the cursor, so a paste from this menu anchors where the
            // user right-clicked.
            dgv.CurrentCell = dgv[dgv.HitTest(posX, posY).ColumnIndex, dgv.HitTest(posX, posY).RowIndex];
        }
    }
}
