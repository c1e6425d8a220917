/*
 * Builds the default command catalogue that the engineering tool offers for the gas mixer, plus
 * general commands for clearing, camera capture, waiting and timestamp output. A single static
 * method returns a CommandList filled by nested collection initialisers. Each ICMCommand pairs a
 * command name with a Japanese title and a list of ICMCommandDetail entries that describe the
 * argument forms it accepts. The detail strings are templates, not live values: "?" marks a read
 * form, and angle-bracketed tokens such as <ag1>, <ch> or <index> mark values the user supplies.
 * No state is kept between calls, and nothing here sends commands or checks arguments; the data is
 * only declared.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public partial class MakeCommandManager
    {
        /// <summary>
        /// Takes no input and builds eighteen commands: fourteen with the GM_ prefix, then CLEAR,
        /// CAMERA_SNAP_SAVE, WAIT and TIMESTANP. The collection initialiser passes them to
        /// CommandList's Add in the order written, so any ordering the list keeps follows this
        /// source order.
        /// </summary>
        public static CommandList GetDefalutGM()
        {
            // Every call builds a new list and new command objects, so a caller that edits the
            // returned catalogue does not change what later calls return. The initialiser syntax
            // needs CommandList to expose an Add method that accepts ICMCommand, and each Details
            // list is populated the same way.
            return new CommandList()
            {
                new ICMCommand
                {
                    // Read-only commands such as this one carry a single detail whose argument is
                    // the fixed value "1". Commands that can also be written list two details:
                    // "1,?" to query, and "1,<ag1>" to set ("1,<ag1>,<ag2>" for GM_CO2, which
                    // takes a concentration and a flow). On those set forms, Comment_JP notes that
                    // the channel stays fixed at 1 and gives the meaning and unit of each
                    // argument. GM_STATUS instead takes <ch>, and its comment lists three
                    // selectable channels. Title_EN is left unset on the GM_ entries and is filled
                    // only on the last four commands.
                    Name = "GM_VER",Title_JP="ファームウェアバージョン読み出し",
                    Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1",Function_JP ="バージョン読み出し" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_BUILDTIME",Title_JP="ファームウェア ビルド日時読み出し",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1",Function_JP ="ビルド日時読み出し" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_BDREV",Title_JP="基板レビジョン読み出し",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1",Function_JP ="基板レビジョン読み出し" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_ERRID",Title_JP="最後に出力したエラーIDを取得",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1",Function_JP ="最後に出力したエラーIDを取得" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_ALM",Title_JP="警報状態を取得",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1",Function_JP ="警報状態を取得" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_LOADINIT",Title_JP ="ガスミキサー操作 デフォルト設定読み出し",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1",Function_JP ="デフォルト設定読み出し" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_LOADMEM",Title_JP="ガスミキサー操作 メモリーから設定を読み込む",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1",Function_JP ="メモリーから起動時の設定を読み込む" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_SAVEMEM",Title_JP ="ガスミキサー操作\u3000設定保存",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1",Function_JP ="メモリーに設定を保存する" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_CO2PUMP",Title_JP="ガスミキサー操作 ON/OFF設定",
                    Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1,?",Function_JP ="ON/OFF設定を取得" },
                        new ICMCommandDetail{Detail="1,<ag1>",Function_JP ="ON/OFF状態を設定",Comment_JP="Ch:1固定\u3000ag1 0:OFF 1:ON" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_CO2",Title_JP="CO2濃度",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1,?",Function_JP ="CO2濃度を取得す" },
                        new ICMCommandDetail{Detail="1,<ag1>,<ag2>",Function_JP ="流量からCO2濃度を設定する",Comment_JP="ch:1固定\u3000ag1: CO2濃度[%]\u3000 ag: 流量[ml]" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_FLOW",Title_JP="流量",
                    Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1,?",Function_JP ="流量を取得する" },
                        new ICMCommandDetail{Detail="1,<ag1>",Function_JP ="流量を設定する",Comment_JP="ch:1固定\u3000ag1: 流量[ml]" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_FIXEDNUMA",Title_JP="補正パラメータ（傾き）",
                     Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1,?",Function_JP ="補正パラメータ（傾き）を取得する" },
                        new ICMCommandDetail{Detail="1,<ag1>",Function_JP ="補正パラメータ（傾き）を設定する",Comment_JP="ch:1固定\u3000ag1: 小数値" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_FIXEDNUMB",Title_JP="補正パラメータ（切片）",
                    Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="1,?",Function_JP ="補正パラメータ（切片）を取得する" },
                        new ICMCommandDetail{Detail="1,<ag1>",Function_JP ="補正パラメータ（切片）を設定する",Comment_JP="ch:1固定\u3000ag1: 小数値" },
                    }
                },
                new ICMCommand
                {
                    Name = "GM_STATUS",Title_JP="混合器流量コントローラ状態を取得する",
                      Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{Detail="<ch>,?",Function_JP ="混合器流量コントローラ状態を取得する",Comment_JP="1: 大気\u30002: CO2\u30003: 混合気" },
                    }
                },

                new ICMCommand
                {
                    Name = "CLEAR",
                    Title_EN="Clear command",
                    Title_JP="クリアーコマンド",
                    Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{ Detail="0", Function_JP ="送信、受信コマンドをクリアーします" },
                    }
                },
                new ICMCommand
                {
                    Name = "CAMERA_SNAP_SAVE",
                    Title_EN="Camera command",
                    Title_JP="カメラコマンド",
                    Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{ Detail="<index>", Function_JP ="カメラ撮影をします" ,Comment_JP="<index> W1やC1R1など自由なindex"},
                    }
                },
                new ICMCommand
                {
                    Name = "WAIT",
                    Title_EN="Wait command",
                    Title_JP="待機コマンド",
                    Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{ Detail="<ag1>", Function_JP ="待機させます",Comment_JP="ag1の単位\u3000ミリセカンド" },
                    }
                },
                new ICMCommand
                {
                    Name ="TIMESTANP",
                    Title_EN="Wait command",
                    Title_JP="待機コマンド",
                    Details = new List<ICMCommandDetail>()
                    {
                        new ICMCommandDetail{ Detail="1", Function_JP ="タイムスタンプを出力します",Comment_JP="フォーマットは\u3000yyyy/MM/dd/ tt hh:mm:ss.fff" },
                    }
                },
            };
        }
    }
}
