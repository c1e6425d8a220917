/*
 * Parses command-line arguments into path properties. The constructor fills a table that maps
 * option switches to handler methods. ConvertArgsToParameter then scans every argument and, for
 * each recognized switch, invokes its handler with the whole array and the switch's index. The
 * only registered switch, "-d", takes the next argument as the measurement data file path and
 * derives its directory from it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// コマンドライン引数で設定したいパラメータの情報を保持するクラス
    /// </summary>
    public class ArgsParameter
    {
        private string measurementDataPath;
        /// <summary>
        /// 計測データのファイルパス
        /// </summary>
        public string MeasurementDataPath
        {
            get
            {
                return measurementDataPath;
            }
            set
            {
                measurementDataPath = value;
            }
        }

        private string folderPath;
        /// <summary>
        /// 計測データのディレクトリパス
        /// </summary>
        public string FolderPath
        {
            get
            {
                return folderPath;
            }
            set
            {
                folderPath = value;
            }
        }

        /// <summary>
        /// Keyed by the exact, case-sensitive switch text. Each handler receives the argument array
        /// and the switch position so it can read its own value from the following slot.
        /// </summary>
        private Dictionary<string,Action<string[],int>> convertDic = new Dictionary<string, Action<string[], int>>();

        public ArgsParameter()
        {
            this.MakeConvertDictionary();
        }

        private void MakeConvertDictionary()
        {
            convertDic.Add("-d", GetMeasurementDataPath);
        }

        /// <summary>
        /// コマンドライン引数をパラメータにセットする
        /// </summary>
        /// <param name="args"></param>
        public void ConvertArgsToParameter(string[] args)
        {
            // Unrecognized arguments, including the values that follow switches, are skipped. A
            // repeated switch runs its handler again, so the last occurrence wins.
            for(int i=0; i < args.Length; i++)
            {
                if(convertDic.ContainsKey(args[i]))
                {
                    convertDic[args[i]].Invoke(args, i);
                    
                }
            }
        }

        /// <summary>
        /// 計測データのコマンドライン引数をパラメータにセットする
        /// </summary>
        /// <param name="args"></param>
        /// <param name="i"></param>
        private void GetMeasurementDataPath(string[] args,int i)
        {
            // A trailing "-d" with no following argument leaves both paths unchanged.
            if(i < args.Length-1)
            {
                MeasurementDataPath = args[i+1];
                // Keeps only the directory part of the same argument; for example,
                // "C:\data\run1.xml" gives "C:\data".
                FolderPath = Path.GetDirectoryName(args[i + 1]);
            }
            

        }
    }
}
