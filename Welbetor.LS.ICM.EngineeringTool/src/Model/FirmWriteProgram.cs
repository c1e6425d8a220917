/*
 * Finds the external flash-programmer command-line tool and builds the argument string that writes
 * either the program area or the parameter area of the device. The constructor probes installation
 * folders by minor version number, and ProgramFullPath quotes the chosen folder plus the
 * executable name. GetProgramArgument joins the fixed options with the COM port and the address
 * range chosen by E_WriteType. The port and the four address strings are settable and are read
 * only when GetProgramArgument runs, so they must be set before it is called.
 */
using System;
using System.Linq;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    /// <summary>
    /// Firmware化プログラム情報
    /// </summary>
    public class FirmWriteProgram
    {
        public FirmWriteProgram()
        {
            // Field initializers run before this body, so pathNameBase and programName are already
            // set. Suffixes 08 through 29 are tried in order and the first folder holding the
            // executable wins; for example, verno 12 probes the folder ending "V3.12". If none
            // matches, PathName keeps its default, which is the 08 folder.
            for(int verno = 8;verno < 30;verno++)
            {
                if (System.IO.File.Exists(pathNameBase + verno.ToString("00") + @"\" +programName))
                {
                    this.PathName = pathNameBase + verno.ToString("00");
                    break;
                }
            }
        }

        /// <summary>
        /// Programのパス名称
        /// </summary>
        private readonly string pathNameBase = @"C:\Program Files (x86)\Renesas Electronics\Programming Tools\Renesas Flash Programmer V3.";
        private string pathName = @"C:\Program Files (x86)\Renesas Electronics\Programming Tools\Renesas Flash Programmer V3.08";
        public string PathName { get { return pathName; } set { pathName = value; } }

        /// <summary>
        /// Programの名称
        /// </summary>
        private string programName = @"rfp-cli.exe";
        public string ProgramName { get { return programName; } set { programName = value; } }

        /// <summary>
        /// Progaramのフルパス
        /// </summary>
        public string ProgramFullPath
        {
            get
            {
                // Quotes are trimmed from the folder and the name, and the whole path is wrapped
                // in one pair so that spaces in the folder stay within a single command-line
                // token.
                return @"""" + PathName.Trim(new Char[] { '\"' }) + @"\" + ProgramName.Trim(new Char[] { '\"' }) + @"""";
            }
        }

        #region オプションパラメータ
        // Const設定　※連続技コマンド実行時はここの実数値が必要のためハードコードする
        private readonly string optDevice = @"rx65x";               // 書き込みデバイスID
        private readonly string optDTR = @"-dtr-inv";               // DTR信号制御を反転
        private readonly string optAuthorID = @"FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";    // Author ID設定.

        /// <summary>
        /// Default port. OptComPort replaces it before the argument string is built.
        /// </summary>
        private string optComPort = @"COM3";        // [Variable]COM port 設定.
        private readonly string optComInterface = @"uart";          // COM port I/F定義.
        private readonly string optComSpeed = @"115200";            // COM port Speed定義.

        private readonly string optCheckSum  = @"-checksum";        // 全データチェックサム判定スキップ
        private readonly string optOpeMode = @"-a";                 // 自動書込モードで実行
        private string addrSProgram = @"FE7F5D00";               //[Variable] Firmware化Program開始アドレス
        private string addrEProgram = @"FFFFFFFF";               //[Variable] Firmware化Program終了アドレス
        private string addrSParameter = @"100000";               //[Variable] Firmware化Parameter開始アドレス
        private string addrEParameter = @"107FFF";               //[Variable] Firmware化Parameter終了アドレス

        // 結合文字列
        //   共通：-d rx65x -dtr-inv -auth id FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF -port COMn -interface uart -s 115200
        //   オプションプログラム：[共通] -checksum -a -range FE7F5D00,FFFFFFFF
        //   オプションパラメーター：[共通] -checksum -a -range 100000,107FFF

        #endregion

        /// <summary>
        /// 実行用引数を取得する
        /// </summary>
        /// <param name="writeType"></param>
        /// <returns></returns>
        public string GetProgramArgument(E_WriteType writeType)
        {
            // Elements are joined with single spaces, so "-auth id" becomes two tokens. The range
            // is "start,end" with no space. PROGRAM selects the program range and any other write
            // type the parameter range, so with the defaults a PROGRAM call ends in "-range
            // FE7F5D00,FFFFFFFF".
            return String.Join(" ",new string[]{
                "-d", optDevice, optDTR,
                "-auth id",optAuthorID,
                "-port", optComPort,
                "-interface", optComInterface,
                "-s", optComSpeed,
                optCheckSum,
                optOpeMode,
                "-range", ((writeType == E_WriteType.PROGRAM) ? (AddrSProgram + "," + AddrEProgram) : (AddrSParameter + "," + AddrEParameter))
            });
        }
        /// <summary>
        /// invisibleなCOMポート個所
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string OptComPort { get { return optComPort; } set { optComPort = value; } }

        /// <summary>
        /// Addresses are plain strings that are passed to the tool as they are, without any format
        /// check.
        /// </summary>
        public string AddrSProgram { get { return addrSProgram; } set { addrSProgram = value; } }
        public string AddrEProgram { get { return addrEProgram; } set { addrEProgram = value; } }
        public string AddrSParameter { get { return addrSParameter; } set { addrSParameter= value; } }
        public string AddrEParameter { get { return addrEParameter; } set { addrEParameter = value; } }
    }
}
