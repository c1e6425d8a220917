/*
 * Holds one board type's display name, its rows of BoardList data and the folder of its MOT files.
 * From these it derives the path of a row's program or parameter file, and it resets the results
 * of selected rows before a run. FullPathMotfileName and ClearResult both read Data without a null
 * check, so Data must be assigned before either is called.
 */
using System;
using System.Collections.ObjectModel;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class BoardData
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BoardData()
        {
        }
        /// <summary>
        /// Data stays null after this constructor and after the parameterless one; only the Data
        /// setter fills it.
        /// </summary>
        public BoardData(E_BoardType BoardType, string BoardName)
        {
            this.type = BoardType;
            this.boardTypeName = BoardName;
        }
        /// <summary>
        /// 表示名称
        /// </summary>
        private string boardTypeName = "";
        public string BoardTypeName { get { return boardTypeName; } set { boardTypeName = value; } }

        /// <summary>
        /// Boardタイプ(ChangeOverBoard/ツールBoard/シンクロナイザ)
        /// </summary>
        E_BoardType type = E_BoardType.BDTYPE_NUM;
        /// <summary>
        /// Unless set by a constructor or this setter, the type stays BDTYPE_NUM.
        /// </summary>
        public E_BoardType Type { get { return this.type; } set { type = value; } }

        /// <summary>
        /// 実際時のステータス
        /// </summary>
        private ObservableCollection<BoardList> data;
        public ObservableCollection<BoardList> Data{ get{ return data;}set{ data = value;}}

        /// <summary>
        /// MOTファイルの場所
        /// </summary>
        private string motPath = @".\";
        public string MotPath { get { return motPath; } set { motPath = value; } }

        /// <summary>
        /// MOTファイルフルパス取得(Index)
        /// </summary>
        public string FullPathMotfileName(E_WriteType type,int itemNo,bool wquoute = false)
        {
            string ret;
            // itemNo indexes Data directly. PROGRAM picks the row's program file, and any other
            // write type picks its parameter file.
            string file = (type == E_WriteType.PROGRAM) ? data[itemNo].MotProgramFile : data[itemNo].MotParameterFile;
            if (!wquoute)
            {
                // The parts are joined as they are. For example, the default folder ".\" joined
                // with "a.mot" gives ".\\a.mot".
                ret = MotPath + @"\" + file;
            }
            else
            {
                // Double quotes are trimmed from both ends of the folder and of the file before
                // one pair wraps the whole path, so a part that is already quoted is not quoted
                // twice.
                ret = "\"" + MotPath.Trim(new Char[] { '\"' }) + @"\" + file.Trim(new Char[] { '\"' }) + "\"";
            }
            return ret;
        }
        /// <summary>
        /// 結果クリア
        /// </summary>
        public int ClearResult()
        {
            int retCount = 0;
            for (int itemno = 0; itemno < data.Count; itemno++)
            {
                // Rows with a negative Channel are skipped and keep their results.
                if (0 <= data[itemno].Channel)
                {
                    if (data[itemno].SelectedProgram)
                    {
                        // "-" resets the shown result. The returned count adds one per reset
                        // field, so a row with both program and parameter selected adds 2.
                        data[itemno].ResultProgram = "-";
                        retCount++;
                    }
                    if (data[itemno].SelectedParameter)
                    {
                        data[itemno].ResultParameter = "-";
                        retCount++;
                    }
                }
            }

            return retCount;
        }
    }
}
