/*
 * Builds the default catalogue of device commands as plain data. One static method creates a
 * CommandList, appends one ICMCommand per command name, and returns the list. Each command has a
 * name, a Japanese title, often an English title, and a list of ICMCommandDetail rows. Each row's
 * Detail text is an argument pattern: a leading channel number or <ch>, then "?" for a query or
 * angle-bracket placeholders for values. The rows' function and comment texts give ranges and
 * codes. Commands are grouped by name prefix, and every call builds new objects, so no state is
 * shared.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public partial class MakeCommandManager
    {
        /// <summary>
        /// Takes no input and only creates objects, so it can be called any number of times. Each
        /// call returns an independent list whose entries a caller can edit without changing what
        /// the next call returns.
        /// </summary>
        public static CommandList GetDefalutICM()
        {

            // Collects every entry below. Each Add call appends in source order, so the XY stage
            // commands come first and the timestamp entry comes last.
            CommandList command = new CommandList();

            // XY stage preset positions. The first field of each Detail is the channel: per the
            // Japanese comment, 0 moves x and y together, 1 moves x only and 2 moves y only. "0,1"
            // is a concrete row that moves both axes to preset 1, the centre position. Presets 0
            // to 10 cover origin return, centre, plate-out and attachment identification
            // positions. A query answers -1 when the stage is not at a preset or before origin
            // return.
            command.Add(new ICMCommand
            {
                Name = "ST_POS",
                Title_JP = "XYステージ操作　既定位置",
                Title_EN = "XYStage Opeartion   DafaltPosition",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0,?",Function_JP="既定位置を取得する",Function_EN=$"Get defalt Position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="0,1",Function_JP="既定位置へ移動する",Function_EN=$"Move defalt Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
  "\r\n"+"ag1=0:原点復帰, 1:センター位置 ,2:プレート出し位置"+"\r\n"+"ag1=3,4:アッタチメント識別位置1,2"+"\r\n"+"ag1=5,6,7,8,9,10:追加アッタチメント識別位置1,2,3,4,5,6"+"\r\n"+"既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す",Comment_EN=""}
                }
            }); ;
           

            // Absolute pulse moves for the XY stage. With channel 0 the pattern takes two values,
            // ag1 for the x pulse position and ag2 for the y pulse position. The comment states
            // that ERROR comes back if origin return has not been done first.
            command.Add(new ICMCommand
            {
                Name = "ST_MOVE",
                Title_JP = "XYステージ操作　パルス位置",
                Title_EN = "XYStage Opeartion  　Pulse Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0,?",Function_JP="現在のパルス位置を取得する",Function_EN=$"Get paluse Position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="0,<ag1>,<ag2>",Function_JP="パルス指定位置へ移動する",Function_EN=$"Move defalt Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
   "\r\n"+"ag1=xのパルス位置, ag2:yのパルス位置 "+"\r\n"+" 原点復帰前はERRORを返す",Comment_EN=""}
                }
            });

            // Relative counterpart of ST_MOVE, with the same two-value pattern for channel 0. Here
            // the values are offsets from the current pulse position, not targets. It has only a
            // move row and no "?" query row.
            command.Add(new ICMCommand
            {
                Name = "ST_MOVE+",
                Title_JP = "XYステージ操作　パルス位置",
                Title_EN = "XYStage Opeartion  　Pulse Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0,<ag1>,<ag2>",Function_JP="相対パルスへ移動する",Function_EN=$"Move relative　paluse",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
   "\r\n"+"ag1=xのパルス位置, ag2:yのパルス位置 "+"\r\n"+" 原点復帰前はERRORを返す",Comment_EN=""}
                }
            });
            // Speed is a level from 0 (slow) to 3 (fast). The three set rows show how the channel
            // changes the number of values. "0,<ag1>,<ag2>" sets x and y in one command, while
            // "1,<ag1>" and "2,<ag1>" set only x or only y with a single value.
            command.Add(new ICMCommand
            {
                Name = "ST_SPEED",
                Title_JP = "XYステージ操作　移動速度",
                Title_EN = "XYStage Opeartion  　Speed",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0,?",Function_JP="現在の速度を取得する",Function_EN=$"Get XY stage speed",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="0,<ag1>,<ag2>",Function_JP="移動速度を設定する",Function_EN=$"Move defalt Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
  "\r\n"+"ag1,ag2= 速度0(低速)-3(高速)",Comment_EN=""},
                  new ICMCommandDetail{Detail="1,<ag1>",Function_JP="移動速度を設定する",Function_EN=$"Move defalt Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
  "\r\n"+"ag1,ag2= 速度0(低速)-3(高速)",Comment_EN=""},
                   new ICMCommandDetail{Detail="2,<ag1>",Function_JP="移動速度を設定する",Function_EN=$"Move defalt Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
  "\r\n"+"ag1,ag2= 速度0(低速)-3(高速)",Comment_EN=""}
                }
            });
            // Teaching rows follow the same channel split as ST_SPEED: two values on channel 0,
            // one value on channel 1 or 2. Per the comment, ag1 selects which stored position is
            // taught: 0 origin return, 1 centre, 2 plate-out.
            command.Add(new ICMCommand
            {
                Name = "ST_TEACHPOS",
                Title_JP = "XYステージ操作　ティーチング",
                Title_EN = "XYStage Opeartion  　Teaching",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0,?",Function_JP="ティーチング位置設定値を取得する",Function_EN="Get teaching position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="0,<ag1>,<ag2>",Function_JP="ティーチング位置を設定する",Function_EN=$"Set teaching Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
  "\r\n"+"ag1=0:原点復帰, 1:センター位置 ,2:プレート出し位置",Comment_EN=""},
                      new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ティーチング位置を設定する",Function_EN=$"Set teaching Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
  "\r\n"+"ag1=0:原点復帰, 1:センター位置 ,2:プレート出し位置",Comment_EN=""},
                        new ICMCommandDetail{Detail="2,<ag1>",Function_JP="ティーチング位置を設定する",Function_EN=$"Set teaching Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+
  "\r\n"+"ag1=0:原点復帰, 1:センター位置 ,2:プレート出し位置",Comment_EN=""}
                }
            });
 

            // Sensor reads only, one "?" row for each channel 0, 1 and 2, with no values and no
            // set form.
            command.Add(new ICMCommand
            {
                Name = "ST_SENSOR",
                Title_JP = "XYステージ操作　センサー",
                Title_EN = "XYStage Opeartion  　SENSOR",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0,?",Function_JP="センサ状態を読み出す",Function_EN="Get Sensor status",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,?",Function_JP="センサ状態を読み出す",Function_EN="Get Sensor status",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="2,?",Function_JP="センサ状態を読み出す",Function_EN="Get Sensor status",Comment_JP="",Comment_EN=""}
                }
            });
            // Excitation state: three query rows and three set rows, one per channel 0 to 2. Note
            // that ag1 0 means ON and 1 means OFF in this code, as the comment states.
            command.Add(new ICMCommand
            {
                Name = "ST_COFF",
                Title_JP = "XYステージ操作　励磁",
                Title_EN = "XYStage Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0,?",Function_JP="励磁の状態を取得する",Function_EN="Get excitation status",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁の状態を取得する",Function_EN="Get excitation status",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="2,?",Function_JP="励磁の状態を取得する",Function_EN="Get excitation status",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="0,<ag1>,<ag2>",Function_JP="励磁をON,OFFする",Function_EN=$"Set Excitation status",Comment_JP="ag1=0:ON, 1:OFF",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN=$"Set Excitation status",Comment_JP="ag1=0:ON, 1:OFF",Comment_EN=""},
                    new ICMCommandDetail{Detail="2,<ag1>",Function_JP="励磁をON,OFFする",Function_EN=$"Set Excitation status",Comment_JP="ag1=0:ON, 1:OFF",Comment_EN=""}

                }
            });
            // Version query for each stage channel. Only Detail and Function_JP are assigned, so
            // the English and comment fields keep whatever defaults ICMCommandDetail defines.
            command.Add(new ICMCommand
            {
                Name = "ST_VER",
                Title_JP = "XYステージ操作　バージョン",
                Title_EN = "XYStage Opeartion 　Version",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0,?",Function_JP="バージョン問い合わせ"},
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョン問い合わせ"},
                    new ICMCommandDetail{Detail="2,?",Function_JP="バージョン問い合わせ"}                                        
                }
            });
            // Z motor presets use channel 1 alone. ag1 selects 0 origin return, 1 revolver
            // rotation position, 2 end-of-run retreat, 3 factory revolver adjustment, 4
            // observation retreat or 5 observation start. A query returns -1 when the motor is
            // off-preset or before origin return.
            command.Add(new ICMCommand
            {
                Name = "ZM_POS",
                Title_JP = "Zモータ操作　既定位置",
                Title_EN = "Z-Moter Opeartion   DafaltPosition",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="既定位置を取得する",Function_EN=$"Get defalt Position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="既定位置へ移動する",Function_EN=$"Move defalt Position",Comment_JP="ag1=0:原点復帰,1:レボルバ回転位置,2:終了時退避位置,3:Factoryレボルバ位置調整用,4:観察時退避位置,5:観察初期位置"+
  "\r\n"+"既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す",Comment_EN=""}
                }
            });
            // Absolute Z pulse read and move on channel 1. The comment caps the target at 300,000
            // pulses, so a value such as 350000 lies outside the documented limit.
            command.Add(new ICMCommand
            {
                Name = "ZM_MOVE",
                Title_JP = "Zモータ操作　パルス移動",
                Title_EN = "Z-Moter Opeartion   Pulse Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="現在のパルス位置を取得する",Function_EN=$"Get Pulse Position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する",Function_EN=$"Move Pulse Position",Comment_JP="リミットは30万パルス",Comment_EN=""}
                }
            });
            // Relative Z move: one offset value on channel 1 and no query row, mirroring ST_MOVE+
            // for a single axis.
            command.Add(new ICMCommand
            {
                Name = "ZM_MOVE+",
                Title_JP = "Zモータ操作　相対パルス移動",
                Title_EN = "Z-Moter Opeartion   Pulse Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="相対パルスへ移動する",Function_EN=$"Move relative Pulse Position",Comment_JP="",Comment_EN=""}
                }
            });
            // Z motor speed on channel 1, read back with "?" or set to a level from 0 (slow) to 3
            // (fast).
            command.Add(new ICMCommand
            {
                Name = "ZM_SPEED",
                Title_JP = "Zモータ操作　移動速度",
                Title_EN = "Z-Moter Opeartion  　Speed",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="現在の速度を取得する",Function_EN=$"Get Z-Moter speed",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="速度を設定する",Function_EN=$"Move defalt Position",Comment_JP="ag1= 速度0(低速)-3(高速)",Comment_EN=""}
                }
            });
            // Z teaching on channel 1. ag1 uses the same six position codes as ZM_POS, so code 4
            // means the observation retreat position in both commands.
            command.Add(new ICMCommand
            {
                Name = "ZM_TEACHPOS",
                Title_JP = "Zモータ操作　ティーチング",
                Title_EN = "Z-Moter Opeartion  　Teaching",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ティーチング位置設定値を取得する",Function_EN="Get teaching position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ティーチング位置を設定する",Function_EN=$"Set teaching Position",Comment_JP="ag1=0:原点復帰,1:レボルバ回転位置,2:終了時退避位置,3:Factoryレボルバ位置調整用,4:観察時退避位置,5:観察初期位置",Comment_EN=""}
                }
            });

            // Single sensor query on channel 1, the only channel the Z motor rows use.
            command.Add(new ICMCommand
            {
                Name = "ZM_SENSOR",
                Title_JP = "Zモータ操作　センサー",
                Title_EN = "Z-Moter Opeartion  　SENSOR",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="センサ状態を読み出す",Function_EN="Get Sensor status",Comment_JP="",Comment_EN=""}                  
                }
            });
            // Z excitation read and set on channel 1. ag1 0 is ON and 1 is OFF, the same coding as
            // the stage.
            command.Add(new ICMCommand
            {
                Name = "ZM_COFF",
                Title_JP = "Zモータ操作　励磁",
                Title_EN = "Z-Moter Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁の状態を取得する",Function_EN="Get excitation status",Comment_JP="",Comment_EN=""},                   
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN=$"Set Excitation status",Comment_JP="ag1=0:ON, 1:OFF",Comment_EN=""}

                }
            });
            // Excitation strength while stopped. The comment gives 0 to 100 percent in 10 percent
            // steps, so the valid values are 0, 10, 20 and so on up to 100, eleven in all.
            command.Add(new ICMCommand
            {
                Name = "ZM_CPOWERDS",
                Title_JP = "Zモータ操作　停止中励磁強度",
                Title_EN = "Z-Moter Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="停止中励磁強度を取得する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="停止中励磁強度を設定する",Function_EN=$"Set Excitation status",Comment_JP="0-100 [%] 10%単位",Comment_EN=""}

                }
            });
            // Excitation strength while moving, with the same 0 to 100 percent range in 10 percent
            // steps as ZM_CPOWERDS.
            command.Add(new ICMCommand
            {
                Name = "ZM_CPOWERDM",
                Title_JP = "Zモータ操作　動作中励磁強度",
                Title_EN = "Z-Moter Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="動作中励磁強度を取得する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="動作中励磁強度を設定する",Function_EN=$"Set Excitation status",Comment_JP="0-100 [%] 10%単位",Comment_EN=""}

                }
            });
            // Z motor version query; only the Japanese function text is set.
            command.Add(new ICMCommand
            {
                Name = "ZM_VER",
                Title_JP = "Zモーター操作　バージョン",
                Title_EN = "Z-Moter Opeartion 　Version",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョン問い合わせ"}
                }
            }); 
            // Lens changer presets. ag1 0 is origin return and 1 to 6 are the six lens positions.
            // Queries return -1 off-preset or before origin return. The English titles call this
            // unit the revolver.
            command.Add(new ICMCommand
            {
                Name = "LC_POS",
                Title_JP = "レンズチェンジャー操作　既定位置",
                Title_EN = "Revolbar Opeartion   DafaltPosition",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="既定位置を取得する",Function_EN=$"Get defalt Position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="既定位置へ移動する",Function_EN=$"Move defalt Position",Comment_JP="ag1=0:原点復帰,1～6レンズチェンジャー位置"+
  "\r\n"+"既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す",Comment_EN=""}
                }
            });
            // Absolute pulse read and move for the lens changer on channel 1. No range is given in
            // the comment text.
            command.Add(new ICMCommand
            {
                Name = "LC_MOVE",
                Title_JP = "レンズチェンジャー操作　パルス移動",
                Title_EN = "Revolbar Opeartion   Pulse Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="現在のパルス位置を取得する",Function_EN=$"Get Pulse Position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する",Function_EN=$"Move Pulse Position",Comment_JP="",Comment_EN=""}
                }
            });
            // Relative pulse move for the lens changer; it has a move row only.
            command.Add(new ICMCommand
            {
                Name = "LC_MOVE+",
                Title_JP = "レンズチェンジャー操作　相対パルス移動",
                Title_EN = "Revolbar Opeartion   Pulse Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="相対パルスへ移動する",Function_EN=$"Move relative Pulse Position",Comment_JP="",Comment_EN=""}
                }
            });
            // Lens changer speed on channel 1, a level from 0 (slow) to 3 (fast).
            command.Add(new ICMCommand
            {
                Name = "LC_SPEED",
                Title_JP = "レンズチェンジャー操作　移動速度",
                Title_EN = "Revolbar Opeartion  　Speed",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="現在の速度を取得する",Function_EN=$"Get Revolbar speed",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="速度を設定する",Function_EN=$"Move defalt Position",Comment_JP="ag1= 速度0(低速)-3(高速)",Comment_EN=""}
                }
            });
            // Teaching for origin (0) or lens positions 1 to 6. The comment says saving is done by
            // the system save command, so a taught value is kept only after that save is also
            // sent.
            command.Add(new ICMCommand
            {
                Name = "LC_TEACHPOS",
                Title_JP = "レンズチェンジャー操作　ティーチング",
                Title_EN = "Revolbar Opeartion  　Teaching",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ティーチング位置設定値を取得する",Function_EN="Get teaching position",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ティーチング位置を設定する",Function_EN=$"Set teaching Position",Comment_JP="ag1=0:原点復帰,1～6レボルバ位置 保存実行はSYS_SAVEME",Comment_EN=""}
                }
            });

            // Single sensor query on channel 1 for the lens changer.
            command.Add(new ICMCommand
            {
                Name = "LC_SENSOR",
                Title_JP = "レンズチェンジャー操作　センサー",
                Title_EN = "Revolbar Opeartion  　SENSOR",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="センサ状態を読み出す",Function_EN="Get Sensor status",Comment_JP="",Comment_EN=""}
                }
            });
            // Lens changer excitation on channel 1, where 0 is ON and 1 is OFF.
            command.Add(new ICMCommand
            {
                Name = "LC_COFF",
                Title_JP = "レンズチェンジャー操作　励磁",
                Title_EN = "Revolbar Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁の状態を取得する",Function_EN="Get excitation status",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN=$"Set Excitation status",Comment_JP="ag1=0:ON, 1:OFF",Comment_EN=""}
                }
            });
            // Lens changer excitation strength while stopped. The argument row's comment gives a
            // value range of 0 to 100 percent in 10 percent steps.
            command.Add(new ICMCommand
            {
                Name = "LC_CPOWERDS",
                Title_JP = "レンズチェンジャー操作　停止中励磁強度",
                Title_EN = "Revolbar Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="停止中励磁強度を設定する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="停止中励磁強度を取得する",Function_EN="",Comment_JP="返値：0-100 [%] 10%単位",Comment_EN=""}
                }
            });

            // Lens changer excitation strength while moving. The argument row's comment gives the
            // same 0 to 100 percent range in 10 percent steps.
            command.Add(new ICMCommand
            {
                Name = "LC_CPOWERDM",
                Title_JP = "レンズチェンジャー操作　動作中励磁強度",
                Title_EN = "Revolbar Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁の状態を取得する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN="",Comment_JP="返値：0-100 [%] 10%単位",Comment_EN=""}

                }
            });
            // Lens changer version query; only the Japanese function text is set.
            command.Add(new ICMCommand
            {
                Name = "LC_VER",
                Title_JP = "レンズチェンジャー操作　バージョン",
                Title_EN = "Revolbar Opeartion 　Version",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョン問い合わせ"}
                }
            });
            // Top heater positioning. These entries set only Detail, Function_JP and Comment_JP.
            // ag1 0 is origin return and 1 to 10 are preset positions. Per the query comment, -1
            // comes back off-preset or before origin return.
            command.Add(new ICMCommand
            {
                Name = "TSH_POS",
                Title_JP = "トップヒーター操作　移動",
                Title_EN = "Top Stage Heater Opeartion  Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="既定位置を取得する",Comment_JP="ag1：0　原点復帰1～10　FW位置 既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="既定位置へ移動する",Comment_JP="ag1：0　原点復帰1～10 "}
                }
            });
            // Top heater speed read and set on channel 1, a level from 0 (slow) to 3 (fast).
            command.Add(new ICMCommand
            {
                Name = "TSH_SPEED",
                Title_JP = "トップヒーター操作　スピード",
                Title_EN = "Top Stage Heater Opeartion  SPEED",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="移動速度を取得する",Comment_JP="ag1:速度0(低速)-3(高速)"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="移動速度を設定する",Comment_JP="ag1:速度0(低速)-3(高速)"}
                }
            });
            // Absolute pulse read and move for the top heater. No comment text is attached to
            // either row.
            command.Add(new ICMCommand
            {
                Name = "TSH_MOVE",
                Title_JP = "トップヒーター操作　パルス移動",
                Title_EN = "Top Stage Heater Opeartion  MOVE",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="現在のパルス位置を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する"}
                }
            });

            // Top heater relative pulse move; it has a move row only. The trailing comma after the
            // single row is legal in a C# collection initializer.
            command.Add(new ICMCommand
            {
                Name = "TSH_MOVE+",
                Title_JP = "トップヒーター操作　相対パルス移動",
                Title_EN = "Top Stage Heater Opeartion 　Relative MOVE",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="相対パルス指定位置へ移動する"},
                }
            });
            // Teaching has only a set row. Its comment leaves ag1 to be described later and says
            // persistence goes through SYS_SAVEMEM.
            command.Add(new ICMCommand
            {
                Name = "TSH_TEACHPOS",
                Title_JP = "トップヒーター操作　ティーチング",
                Title_EN = "Top Stage Heater Opeartion 　Teaching",
                Details = new List<ICMCommandDetail>
                {                    
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="現在位置をティーチング",Comment_JP="ag1は後日記述　保存実行はSYS_SAVEMEM"}
                }
            });

            // Sensor read written with an argument placeholder rather than "?". The reply format
            // in the comment is "OR:X,S:X", where each X is a sensor state of 1 or 0.
            command.Add(new ICMCommand
            {
                Name = "TSH_SENSOR",
                Title_JP = "トップヒーター操作　センサー",
                Title_EN = "Top Stage Heater Opeartion 　Sensor",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="センサ状態を読み出す",Comment_JP="返値：「OR:X,S:X」X:　各センサ状態(1/0)　Y:　アドレス値"}
                }
            });
            // Top heater excitation read and set on channel 1. ag1 0 turns excitation on and 1
            // turns it off.
            command.Add(new ICMCommand
            {
                Name = "TSH_COFF",
                Title_JP = "トップヒーター操作　励磁",
                Title_EN = "Top Stage Heater Opeartion 　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁を状態を読み出す",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をONOFFする",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                }
            });


            // Top heater excitation strength while stopped. The argument row's comment gives 0 to
            // 100 percent in 10 percent steps.
            command.Add(new ICMCommand
            {
                Name = "TSH_CPOWERDS",
                Title_JP = "トップヒーター操作　停止中励磁強度",
                Title_EN = "Top Stage Heater Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="停止中励磁強度を設定する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="停止中励磁強度を取得する",Function_EN="",Comment_JP="返値：0-100 [%] 10%単位",Comment_EN=""}
                }
            });
            // Top heater excitation strength while moving, with the same documented 0 to 100
            // percent range in 10 percent steps.
            command.Add(new ICMCommand
            {
                Name = "TSH_CPOWERDM",
                Title_JP = "トップヒーター操作　動作中励磁強度",
                Title_EN = "Top Stage Heater Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁の状態を取得する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN="",Comment_JP="返値：0-100 [%] 10%単位",Comment_EN=""}
                }
            });
            // Top heater version query, Japanese function text only.
            command.Add(new ICMCommand
            {
                Name = "TSH_VER",
                Title_JP = "トップヒーター操作　バージョン",
                Title_EN = "Top Stage Heater Opeartion 　Version",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョン問い合わせ"}
                }
            });
            // Filter wheel positioning mirrors TSH_POS. ag1 0 is origin return and 1 to 10 are
            // wheel positions. -1 comes back off-preset or before origin return.
            command.Add(new ICMCommand
            {
                Name = "FW_POS",
                Title_JP = "フィルタホイール操作　移動",
                Title_EN = "Filter Wheel Opeartion  Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="既定位置を取得する",Comment_JP="ag1：0　原点復帰1～10　FW位置 既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="既定位置へ移動する",Comment_JP="ag1：0　原点復帰1～10 "}
                }
            });
            // Filter wheel speed on channel 1, a level from 0 (slow) to 3 (fast).
            command.Add(new ICMCommand
            {
                Name = "FW_SPEED",
                Title_JP = "フィルタホイール操作　スピード",
                Title_EN = "Filter Wheel Opeartion  SPEED",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="移動速度を取得する",Comment_JP="ag1:速度0(低速)-3(高速)"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="移動速度を設定する",Comment_JP="ag1:速度0(低速)-3(高速)"}
                }
            });
            // Absolute pulse read and move for the filter wheel on channel 1.
            command.Add(new ICMCommand
            {
                Name = "FW_MOVE",
                Title_JP = "フィルタホイール操作　パルス移動",
                Title_EN = "Filter Wheel Opeartion  MOVE",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="現在のパルス位置を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する"}
                }
            });

            // Relative pulse move for the filter wheel; it has no query row.
            command.Add(new ICMCommand
            {
                Name = "FW_MOVE+",
                Title_JP = "フィルタホイール操作　相対パルス移動",
                Title_EN = "Filter Wheel Opeartion 　Relative MOVE",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="相対パルス指定位置へ移動する"},
                }
            });
            // Teaching row whose comment lists the ag1 codes: 0 origin, 1 disk 1 position, 2
            // bright-field light path, 3 disk 2 position. Saving goes through SYS_SAVEMEM.
            command.Add(new ICMCommand
            {
                Name = "FW_TEACHPOS",
                Title_JP = "フィルタホイール操作　ティーチング",
                Title_EN = "Filter Wheel Opeartion 　Teaching",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="現在位置をティーチング",Comment_JP="ag1：0　原点  1ディスク１位置 2ＢＦ光路位置 3ディスク2位置   保存実行はSYS_SAVEMEM"}
                }
            });

            // Filter wheel sensor read, using the same "OR:X,S:X" reply format as TSH_SENSOR.
            command.Add(new ICMCommand
            {
                Name = "FW_SENSOR",
                Title_JP = "フィルタホイール操作　センサー",
                Title_EN = "Filter Wheel Opeartion 　Sensor",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="センサ状態を読み出す",Comment_JP="返値：「OR:X,S:X」X:　各センサ状態(1/0)　Y:　アドレス値"}
                }
            });
            // Filter wheel excitation read and set, where 0 is ON and 1 is OFF.
            command.Add(new ICMCommand
            {
                Name = "FW_COFF",
                Title_JP = "フィルタホイール操作　励磁",
                Title_EN = "Filter Wheel Opeartion 　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁を状態を読み出す",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をONOFFする",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                }
            });
            // Filter wheel excitation strength while stopped, 0 to 100 percent in 10 percent
            // steps.
            command.Add(new ICMCommand
            {
                Name = "FW_CPOWERDS",
                Title_JP = "フィルタホイール操作　停止中励磁強度",
                Title_EN = "Filter Wheel Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="停止中励磁強度を設定する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="停止中励磁強度を取得する",Function_EN="",Comment_JP="返値：0-100 [%] 10%単位",Comment_EN=""}
                }
            });
            // Filter wheel excitation strength while moving, with the same documented range.
            command.Add(new ICMCommand
            {
                Name = "FW_CPOWERDM",
                Title_JP = "フィルタホイール操作　動作中励磁強度",
                Title_EN = "Filter Wheel Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁の状態を取得する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN="",Comment_JP="返値：0-100 [%] 10%単位",Comment_EN=""}
                }
            });
            // Filter wheel version query.
            command.Add(new ICMCommand
            {
                Name = "FW_VER",
                Title_JP = "フィルタホイール操作　バージョン",
                Title_EN = "Filter Wheel Opeartion 　Version",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョン問い合わせ"}
                }
            });

            // The cover door has fewer presets than the wheels: ag1 0 is origin return and only 1
            // or 2 are door positions. -1 comes back when the door is off-preset or before origin
            // return.
            command.Add(new ICMCommand
            {
                Name = "CD_POS",
                Title_JP = "カバードア操作　移動",
                Title_EN = "Cover Door Opeartion  Position",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="既定位置を取得する",Comment_JP="ag1：0　原点復帰1 or 2　FW位置 既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="既定位置へ移動する",Comment_JP="ag1：0　原点復帰1 or 2 "}
                }
            });
            // Cover door speed on channel 1, a level from 0 (slow) to 3 (fast).
            command.Add(new ICMCommand
            {
                Name = "CD_SPEED",
                Title_JP = "カバードア操作　スピード",
                Title_EN = "Cover Door Opeartion  SPEED",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="移動速度を取得する",Comment_JP="ag1:速度0(低速)-3(高速)"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="移動速度を設定する",Comment_JP="ag1:速度0(低速)-3(高速)"}
                }
            });
            // Absolute pulse read and move for the cover door.
            command.Add(new ICMCommand
            {
                Name = "CD_MOVE",
                Title_JP = "カバードア操作　パルス移動",
                Title_EN = "Cover Door Opeartion  MOVE",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="現在のパルス位置を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する"}
                }
            });

            // Relative pulse move for the cover door; it has a move row only.
            command.Add(new ICMCommand
            {
                Name = "CD_MOVE+",
                Title_JP = "カバードア操作　相対パルス移動",
                Title_EN = "Cover Door Opeartion 　Relative MOVE",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="相対パルス指定位置へ移動する"},
                }
            });
            // Cover door teaching. The comment leaves ag1 undescribed, and saving goes through
            // SYS_SAVEMEM.
            command.Add(new ICMCommand
            {
                Name = "CD_TEACHPOS",
                Title_JP = "カバードア操作　ティーチング",
                Title_EN = "Cover Door Opeartion 　Teaching",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="現在位置をティーチング",Comment_JP="ag1は後日記述　保存実行はSYS_SAVEMEM"}
                }
            });

            // Cover door sensor read, with the "OR:X,S:X" reply holding 1 or 0 per sensor.
            command.Add(new ICMCommand
            {
                Name = "CD_SENSOR",
                Title_JP = "カバードア操作　センサー",
                Title_EN = "Cover Door Opeartion 　Sensor",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="センサ状態を読み出す",Comment_JP="返値：「OR:X,S:X」X:　各センサ状態(1/0)　Y:　アドレス値"}
                }
            });
            // Cover door excitation read and set, where 0 is ON and 1 is OFF.
            command.Add(new ICMCommand
            {
                Name = "CD_COFF",
                Title_JP = "カバードア操作　励磁",
                Title_EN = "Cover Door Opeartion 　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁を状態を読み出す",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をONOFFする",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                }
            });
            // Cover door excitation strength while stopped, 0 to 100 percent in 10 percent steps.
            command.Add(new ICMCommand
            {
                Name = "CD_CPOWERDS",
                Title_JP = "カバードア操作　停止中励磁強度",
                Title_EN = "Cover Door Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="停止中励磁強度を設定する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="停止中励磁強度を取得する",Function_EN="",Comment_JP="返値：0-100 [%] 10%単位",Comment_EN=""}
                }
            });
            // Cover door excitation strength while moving, with the same documented range.
            command.Add(new ICMCommand
            {
                Name = "CD_CPOWERDM",
                Title_JP = "カバードア操作　動作中励磁強度",
                Title_EN = "Cover Door Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="励磁の状態を取得する",Function_EN="",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN="",Comment_JP="返値：0-100 [%] 10%単位",Comment_EN=""}
                }
            });
            // Cover door version query. The Z motor, lens changer, top heater, filter wheel and
            // cover door groups each have POS, SPEED, MOVE, MOVE+, TEACHPOS, SENSOR, COFF,
            // CPOWERDS, CPOWERDM and VER, so a further motor group would follow the same ten-entry
            // shape.
            command.Add(new ICMCommand
            {
                Name = "CD_VER",
                Title_JP = "カバードア操作　バージョン",
                Title_EN = "Cover Door Opeartion 　Version",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョン問い合わせ"}
                }
            });
            // Main cooling fan duty cycle on channel 1. The "?" row reads it and the set row takes
            // 0 to 100 percent.
            command.Add(new ICMCommand
            {
                Name = "TC_CFDUTY",
                Title_JP = "ファン操作　デューティ",
                Title_EN = "Cooling Fan Opeartion  Rotation Number",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="デューティを取得する",Comment_JP="返値: 0 - 100%" },
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="デューティを設定する",Comment_JP="ag1: 0 - 100%" }
                }
            }) ;
            // Fan speed is read-only. The comment gives roughly 2000 to 5000 rpm as the reply.
            command.Add(new ICMCommand
            {
                Name = "TC_CF",
                Title_JP = "ファン操作 回転数",
                Title_EN = "Cooling Fan Opeartion  Rotation Number",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="回転数を取得する",Comment_JP="返値: 約2000 - 5000rpm" }
                }
            }) ;
            // Fan start takes an argument placeholder, while TC_CFOFF uses the bare "1". The
            // comment gives no meaning for ag1.
            command.Add(new ICMCommand
            {
                Name = "TC_CFON",
                Title_JP = "ファン操作　開始",
                Title_EN = "Cooling Fan Opeartion Start",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ファンの回転を開始する" ,Comment_JP=""}
                }
            });
            // Fan stop is the bare channel "1", with no value and no query.
            command.Add(new ICMCommand
            {
                Name = "TC_CFOFF",
                Title_JP = "ファン操作　停止",
                Title_EN = "Cooling Fan Opeartion  STOP",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="ファンの回転を停止する" ,Comment_JP=""}
                }
            });

            // Camera fans are addressed by channel 1 or 2. Each channel has its own duty read and
            // a set row taking 0 to 100 percent.
            command.Add(new ICMCommand
            {
                Name = "TC_CAMCFDUTY",
                Title_JP = "カメラファン操作　デューティ",
                Title_EN = "Cooling Fan Opeartion  Rotation Number",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="デューティを取得する",Comment_JP="" },
                    new ICMCommandDetail{Detail="2,?",Function_JP="デューティを取得する",Comment_JP=""  },
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ファンのデューティを設定する",Comment_JP="ag1: 0 - 100%"  },
                    new ICMCommandDetail{Detail="2,<ag1>",Function_JP="ファンのデューティを設定する",Comment_JP="ag1: 0 - 100%" }
                }
            });
            // Camera fan speed read on channel 1 only, about 2000 to 5000 rpm per the comment.
            command.Add(new ICMCommand
            {
                Name = "TC_CAMCF",
                Title_JP = "カメラファン操作 回転数",
                Title_EN = "Cooling Fan Opeartion  Rotation Number",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="回転数を取得する",Comment_JP="返値: 約2000 - 5000rpm" }
                }
            });
            // Fan status by channel: 1 is the main body fan, and 2 and 3 are camera fans 1 and 2.
            // The status reply has no format given.
            command.Add(new ICMCommand
            {
                Name = "TC_CFSTATUS",
                Title_JP = "ファンの状態を取得する",
                Title_EN = "Cooling Fan Opeartion  STOP",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="本体ファンの状態を取得する",Comment_JP=""  },
                    new ICMCommandDetail{Detail="2,?",Function_JP="カメラファン1の状態を取得する",Comment_JP="" },
                    new ICMCommandDetail{Detail="3,?",Function_JP="カメラファン2の状態を取得する",Comment_JP=""  },
                }
            });



            // Spinning-disk spindle speed read and set, where ag1 is in rpm from 1500 to 4000.
            command.Add(new ICMCommand
            {
                Name = "CSU_MS",
                Title_JP = "CSUスピンドルモータ操作　回転数",
                Title_EN = "CSU Motor Opeartion  Rotation Number",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ディスク回転数を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ディスク回転数を設定する",Comment_JP="ag1: 1500-4000rpm" }
                }
            });
            // Spindle speed set by a relative value, per its text. It reuses the title of CSU_MS
            // and has no query row.
            command.Add(new ICMCommand
            {
                Name = "CSU_MS+",
                Title_JP = "CSUスピンドルモータ操作　回転数",
                Title_EN = "CSU Motor Opeartion  Rotation Number",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ディスク回転数を相対値で設定する" },
                }
            });
            // Starts disk rotation with the bare channel "1" and no values.
            command.Add(new ICMCommand
            {
                Name = "CSU_MSRUN",
                Title_JP = "CSUスピンドルモータ操作　開始",
                Title_EN = "CSU Motor Opeartion  Start",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="ディスクの回転を開始する" }
                }
            });
            // Stops disk rotation with the bare channel "1".
            command.Add(new ICMCommand
            {
                Name = "CSU_MSSTOP",
                Title_JP = "CSUスピンドルモータ操作　停止",
                Title_EN = "CSU Motor Opeartion  STOP",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="ディスクの回転を停止する" }
                }
            });
            // The temperature commands from here use a <ch> placeholder instead of a fixed
            // channel, because one command serves six heater zones: 1 lens changer, 2 to 4 top
            // heaters 1 to 3, 5 and 6 middle stage heaters 1 and 2. ag1 is 0 for off or 1 for on.
            // No Title_EN is set for these entries.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRCTRLON",
                Title_JP = "温調操作　SSR温度制御のON/OFF",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="温度制御のON/OFFを取得する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"+"\r\n"+"ag1： 0 OFF,1 ON"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="温度制御のON/OFFを設定する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"+"\r\n"+"ag1： 0 OFF,1 ON"}
                }
            });
            // Target temperature per zone, settable from 0.0 to 50.0, using the same six-zone
            // channel list as TC_SSRCTRLON.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRTRGTTEMP",
                Title_JP = "ターゲット温度",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="ターゲット温度設定値を取得する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="ターゲット温度を設定する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"+"\r\n"+"ag1： 0.0-50.0"}
                }
            });

            // PID proportional term per zone. Unlike most entries, the channel list sits in
            // Function_JP after a CRLF rather than in Comment_JP. No value range is given.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRPARAMP",
                Title_JP = "PID制御P",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="SSR PID制御Pパラメータを取得する"+"\r\n"+"ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="SSR PID制御Pパラメータを設定する"+"\r\n"+"ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"}
                }
            });
            // PID integral term per zone, with the channel list placed in Function_JP as for the P
            // term.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRPARAMI",
                Title_JP = "PID制御I",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="SSR PID制御Iパラメータを取得する"+"\r\n"+"ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="SSR PID制御Iパラメータを設定する"+"\r\n"+"ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"}
                }
            });
            // PID derivative term per zone. Together with TC_SSRPARAMP and TC_SSRPARAMI it gives
            // the three controller gains for each of the six zones.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRPARAMD",
                Title_JP = "PID制御D",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="SSR PID制御Dパラメータを取得する"+"\r\n"+"ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="SSR PID制御Dパラメータを設定する"+"\r\n"+"ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"}
                }
            });


            // Current control rate read per <CH>. The channel list extends to 0 Nothing, 7 and 8
            // inside the unit, and 9 SHT7. The comment also describes a second returned value:
            // thermometer state 0 OK, 1 burnout, 2 underscale, 3 overscale, 4 alarm temperature.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRCTRLRATE",
                Title_JP = "現在制御率",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<CH>,?",Function_JP="現在制御率を取得する",Comment_JP="ch:0:Nothing,1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2,7-機内1,8-機内2,9-SHT7"
                +"\r\n"+"返値：0.0 – 50.0 [℃]  "+"\r\n"+"第2戻り値は、温度計状態 0:OK, 1:バーンアウト, 2:アンダースケール, 3: オーバースケール, 4: 警報温度"}
                }
            });

            // Fan-based temperature control switched on or off on channel 1 only, where 0 is off
            // and 1 is on.
            command.Add(new ICMCommand
            {
                Name = "TC_CFCTRLON",
                Title_JP = "温調操作　ファン温度制御のON/OFF",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="温度制御のON/OFFを取得する",Comment_JP="返値： 0 OFF,1 ON"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="温度制御のON/OFFを設定する",Comment_JP="ag1： 0 OFF,1 ON"}
                }
            });

            // Current temperature per channel 0 to 9, replying 0.0 to 50.0 °C plus the same
            // thermometer state code as TC_SSRCTRLRATE. For example, a reading with state 1
            // reports a burnout.
            command.Add(new ICMCommand
            {
                Name = "TC_CURRTEMP",
                Title_JP = "現在の温度",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<CH>,?",Function_JP="現在の温度を取得する",Comment_JP="ch:0:Nothing,1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2,7-機内1,8-機内2,9-SHT7"
                +"\r\n"+"返値：0.0 – 50.0 [℃]  "+"\r\n"+"第2戻り値は、温度計状態 0:OK, 1:バーンアウト, 2:アンダースケール, 3: オーバースケール, 4: 警報温度"}
                }
            });

            // Alarm temperature for channels 1 to 9, from 0.0 to 99.0 °C. The comment adds that
            // the overscale condition is ignored at 90 °C and above, so a setting such as 95.0
            // falls in that band.
            command.Add(new ICMCommand
            {
                Name = "TC_ALMTEMP",
                Title_JP = "アラーム温度",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<CH>,?",Function_JP="アラーム温度を取得する",Comment_JP="ch1-9 ag1, 返値：0.0 – 99.0 [℃]90℃以上でオーバースケール無視"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="アラーム温度を設定する",Comment_JP="ch1-9,ag1 0.0 – 99.0 [℃]90℃以上でオーバースケール無視"}
                }
            });
            // Temperature controller version query.
            command.Add(new ICMCommand
            {
                Name = "TC_VER",
                Title_JP = "バージョン問い合わせ",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョン問い合わせ"}
                }
            });

            // SSR on/off per zone, with the channel list and the 0/1 code joined by spaces rather
            // than CRLF. A second Add, for TC_SSRBIT, begins on this entry's closing line and
            // carries identical title and row text.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRON",
                Title_JP = "SSR温度制御のON/OFF",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="SSR温度制御のON/OFFを取得する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"+"    返値： 0 OFF,1 ON"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="SSR温度制御のON/OFFを設定する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"+"    ag1： 0 OFF,1 ON"}
                }
            });   command.Add(new ICMCommand
            {
                Name = "TC_SSRBIT",
                Title_JP = "SSR温度制御のON/OFF",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="SSR温度制御のON/OFFを取得する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"+"    返値： 0 OFF,1 ON"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="SSR温度制御のON/OFFを設定する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2"+"    ag1： 0 OFF,1 ON"}
                }
            });
            // Calibrates the internal reference resistance on channel 1, used for the optional
            // high-precision temperature measurement. ag1 is the value of an external reference
            // resistor.
            command.Add(new ICMCommand
            {
                Name = "TC_RPROOF",
                Title_JP = "内部基準抵抗の値を校正する(オプション用高精度温度測定に用いる)",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="内部基準抵抗の値を校正する",Comment_JP="ch:1    ag1:外部基準抵抗値"}
                }
            });
            // Reads the internal reference resistance. The comment calls it the calibrated value,
            // so it reflects the last TC_RPROOF.
            command.Add(new ICMCommand
            {
                Name = "TC_INTSTDR",
                Title_JP = "内部基準抵抗の値を取得する",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="内部基準抵抗の値を取得する",Comment_JP="ch:1    返値：内部基準抵抗値(校正後)"}
                }
            });
            // Offset temperature on channel 1, read or set from 0.0 to 99.0 °C.
            command.Add(new ICMCommand
            {
                Name = "TC_OFFSETTEMP",
                Title_JP = "オフセット温度",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="オフセット温度を取得する",Comment_JP="返値：0.0 – 99.0 [℃]"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="オフセット温度を設定する",Comment_JP="ch:1    ag1：0.0 – 99.0 [℃]"}
                }
            });
            // Coefficient A used to calculate a target temperature for each of the six zones. The
            // upper bound is left as "?.?" in the comment.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRTTCOEFA",
                Title_JP = "ターゲット温度を算出するための係数A",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="ターゲット温度を算出するための係数Aを取得する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2 返値：0.0 - ?.?"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="ターゲット温度を算出するための係数Aを設定する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2 ag1：0.0 - ?.?"}
                }
            });
            // Coefficient B, with the same zones and the same open upper bound as coefficient A.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRTTCOEFB",
                Title_JP = "ターゲット温度を算出するための係数B",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="ターゲット温度を算出するための係数Bを取得する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2 返値：0.0 - ?.?"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="ターゲット温度を算出するための係数Bを設定する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2 ag1：0.0 - ?.?"}
                }
            });
            // Read-only actual SSR target temperature per zone. It sits next to the coefficients
            // above that are used to calculate a target.
            command.Add(new ICMCommand
            {
                Name = "TC_SSRTTONCTRL",
                Title_JP = "SSRの実際のターゲット温度",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="SSRの実際のターゲット温度を取得する",Comment_JP="ch:1-Lens Changer, 2-TopHeater1, 3-TopHeater2, 4-TopHeater3, 5-MiddleStageHeater1, 6-MiddleStageHeater2 返値：0.0 - ?.?"}
                }
            });
            // Laser power monitor values, where the channel selects the wavelength: 1 is 405 nm, 2
            // is 488 nm, 3 is 561 nm and 4 is 640 nm. There are query rows only.
            command.Add(new ICMCommand
            {
                Name = "LS_POWER",
                Title_JP = "レーザーパワーモニタ操作　値",
                Title_EN = "Laser Power Monitor Opeartion Value",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="パワーモニタ値を取得する(405nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="2,?",Function_JP="パワーモニタ値を取得する(488nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="3,?",Function_JP="パワーモニタ値を取得する(561nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="4,?",Function_JP="パワーモニタ値を取得する(640nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""}
                }
            });
            // Slope of the power monitor for each wavelength channel. Four query rows come first,
            // then four set rows in the same 1 to 4 order.
            command.Add(new ICMCommand
            {
                Name = "LS_FIXEDNUMA",
                Title_JP = "パワーモニタの傾き操作　傾き",
                Title_EN = "Laser Power Monitor Opeartion Value",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="パワーモニタの傾きを取得する(405nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="2,?",Function_JP="パワーモニタの傾きを取得する(488nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="3,?",Function_JP="パワーモニタの傾きを取得する(561nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="4,?",Function_JP="パワーモニタの傾きを取得する(640nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="パワーモニタの傾きを設定する(405nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="2,<ag1>",Function_JP="パワーモニタの傾きを設定する(488nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="3,<ag1>",Function_JP="パワーモニタの傾きを設定する(561nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="4,<ag1>",Function_JP="パワーモニタの傾きを設定する(640nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""}
                }
            });
            // Intercept of the power monitor for each wavelength channel, laid out like
            // LS_FIXEDNUMA. For example, "2,..." in either command addresses the 488 nm monitor.
            // The trailing comma after the last row is legal.
            command.Add(new ICMCommand
            {
                Name = "LS_FIXEDNUMB",
                Title_JP = "パワーモニタの切片操作　切片",
                Title_EN = "Laser Power Monitor Opeartion Value",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="パワーモニタの切片を取得する(405nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="2,?",Function_JP="パワーモニタの切片を取得する(488nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="3,?",Function_JP="パワーモニタの切片を取得する(561nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="4,?",Function_JP="パワーモニタの切片を取得する(640nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="パワーモニタの切片を設定する(405nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="2,<ag1>",Function_JP="パワーモニタの切片を設定する(488nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="3,<ag1>",Function_JP="パワーモニタの切片を設定する(561nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="4,<ag1>",Function_JP="パワーモニタの切片を設定する(640nm)",Function_EN="Get Power Value",Comment_JP="",Comment_EN=""},

                }
            });
            // Bright-field illumination power on channel 1, where ag1 0 is ON and 1 is OFF.
            command.Add(new ICMCommand
            {
                Name = "BF_POWER",
                Title_JP = "明視野照明操作　電源",
                Title_EN = "Bright Field Opeartion  　POWER",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="電源の状態を取得する",Function_EN="Get Power Status",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="電源をON,OFFする",Function_EN=$"Set Power status",Comment_JP="ag1=0:ON, 1:OFF",Comment_EN=""}

                }
            });
            // Bright-field intensity from 0 to 100 percent in 1 percent steps, which gives 101
            // possible values compared with eleven for the excitation strengths.
            command.Add(new ICMCommand
            {
                Name = "BF_INTENSITY",
                Title_JP = "明視野照明操作　パワー",
                Title_EN = "Bright Field Opeartion  　POWER Balance",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="パワー設定を取得する",Function_EN="Get Power Balance",Comment_JP="",Comment_EN=""},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="パワーを設定する",Function_EN="Set Power Balance",Comment_JP="ag1, 返値：0～100 [%] 1%単位",Comment_EN=""}
                }
            });
            // Utility box automatic temperature control, where 0 is OFF and 1 is ON. Per the
            // comment, setting ON starts control on a fixed cycle.
            command.Add(new ICMCommand
            {
                Name = "UB_CFCTRLON",
                Title_JP = "ユーティリティーボックス操作 温調自動制御のON/OFF",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="温調自動制御のON/OFFを取得",Comment_JP="ag1 0:OFF 1:ON"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="温調自動制御のON/OFFを設定",Comment_JP="ag1 0:OFF 1:ON ONを設定すると定周期での制御を開始する"}
                }
            });
            // Utility box target temperature, from 0.0 to 50.0 °C for both the setting and the
            // reply.
            command.Add(new ICMCommand
            {
                Name = "UB_CFTRGTTEMP",
                Title_JP = "ユーティリティーボックス操作 ターゲット温度",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ターゲット温度を取得",Comment_JP="返値：0.0 – 50.0 [℃]"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ターゲット温度を設定",Comment_JP="ag1, 返値：0.0 – 50.0 [℃]"}
                }
            });
            // Utility box fan PID proportional term. The upper bound is left open as "??".
            command.Add(new ICMCommand
            {
                Name = "UB_CFPARAMP",
                Title_JP = "ユーティリティーボックス操作 CF PID制御Pパラメータ",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="CF PID制御Pパラメータを取得",Comment_JP="返値：0.0 – ??"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="CF PID制御Pパラメータを設定",Comment_JP="ag1, 返値：0.0 – ??"}
                }
            });
            // Utility box fan PID integral term, with the same open range.
            command.Add(new ICMCommand
            {
                Name = "UB_CFPARAMI",
                Title_JP = "ユーティリティーボックス操作 CF PID制御Iパラメータ",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="CF PID制御Iパラメータを取得",Comment_JP="返値：0.0 – ??"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="CF PID制御Iパラメータを設定",Comment_JP="ag1, 返値：0.0 – ??"}
                }
            });
            // Utility box fan PID derivative term, completing the three gains for the fan loop.
            command.Add(new ICMCommand
            {
                Name = "UB_CFPARAMD",
                Title_JP = "ユーティリティーボックス操作 CF PID制御Dパラメータ",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="CF PID制御Dパラメータを取得",Comment_JP="返値：0.0 – ??"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="CF PID制御Dパラメータを設定",Comment_JP="ag1, 返値：0.0 – ??"}
                }
            });
            // Current temperature read on channel 1. The reply is a value in degrees plus a
            // thermometer state: 0 OK, 1 burnout, 2 underscale, 3 overscale, with "-" for alarm
            // temperature.
            command.Add(new ICMCommand
            {
                Name = "UB_CURRTEMP",
                Title_JP = "ユーティリティーボックス操作 現在の温度",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ターゲット温度を取得",Comment_JP="返値：数値[度]　第2戻り値は、温度計状態0:OK, 1:バーンアウト, 2:アンダースケール, 3: オーバースケール,- : 警報温度"}
                }
            });
            // High-side alarm temperature, from 0.0 to 99.0 °C, with overscale ignored at 90 °C
            // and above.
            command.Add(new ICMCommand
            {
                Name = "UB_ALMTEMP",
                Title_JP = "ユーティリティーボックス操作 高温側アラーム温度",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="高温側アラーム温度を取得",Comment_JP="返値：0.0 – 99.0 [℃] 90℃以上でオーバースケール無視"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="高温側アラーム温度を設定",Comment_JP="ag1：0.0 – 99.0 [℃] 90℃以上でオーバースケール無視"}
                }
            });
            // Utility box cooling fan speed for channel 1 or 2, replying 1500 to 5000.
            command.Add(new ICMCommand
            {
                Name = "UB_CF",
                Title_JP = "ユーティリティーボックス操作 Cooling Fan回転数",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="Cooling Fan回転数を取得",Comment_JP="Ch:1-2 返値:1500-5000" }
                }
            });
            // Cooling fan start, written as "1,?", with a comment giving channels 1 to 2.
            command.Add(new ICMCommand
            {
                Name = "UB_CFON",
                Title_JP = "ユーティリティーボックス操作 Cooling Fan回転開始",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="Cooling Fanの回転を開始する" ,Comment_JP="Ch:1-2 "}
                }
            });
            // Cooling fan stop, with the same pattern and channel note as UB_CFON.
            command.Add(new ICMCommand
            {
                Name = "UB_CFOFF",
                Title_JP = "ユーティリティーボックス操作 Cooling Fan回転停止",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="Cooling Fanの回転を停止する" ,Comment_JP="Ch:1-2 "}
                }
            });
            // Cooling fan duty from 0 to 100. The pattern fixes channel 1, while the comment gives
            // channels 1 to 2.
            command.Add(new ICMCommand
            {
                Name = "UB_CFDUTY",
                Title_JP = "ユーティリティーボックス操作 Cooling Fan回転数",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="Cooling Fanデューティを取得",Comment_JP="Ch:1-2 返値:0-100" },
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="Cooling Fanデューティを設定",Comment_JP="Ch:1-2 返値:0-100" }
                }
            });
            // Cooling fan error state per channel 1 or 2, replying 0 or 1.
            command.Add(new ICMCommand
            {
                Name = "UB_CFSTATUS",
                Title_JP = "ユーティリティーボックス操作 エラー状態",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="Cooling Fanエラー状態を取得",Comment_JP="Ch:1-2 返値:0 or 1"}
                }
            });
            // Runs the utility box self-test. ag1 ranges from 0 to 63, 64 possible values.
            command.Add(new ICMCommand
            {
                Name = "UB_TEST",
                Title_JP = "ユーティリティーボックス操作 自己診断機能",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="自己診断機能を実行",Comment_JP="ag1:0 - 63"}
                }
            });
            // Safe mode start flag for the utility box, read or set as 0 or 1.
            command.Add(new ICMCommand
            {
                Name = "UB_SAFEMODE",
                Title_JP = "ユーティリティーボックス操作 SafeMode起動",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="SafeMode起動を取得",Comment_JP="返値:0 or 1"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="SafeMode起動を設定",Comment_JP="ag1:0 or 1"}
                }
            });
            // Utility box serial number, read and set as text of at most 15 characters. A
            // 16-character value is therefore outside the documented limit.
            command.Add(new ICMCommand
            {
                Name = "UB_SN",
                Title_JP = "ユーティリティーボックス操作 S/N",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="S/Nを取得",Comment_JP="返値:文字列15文字以内"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="S/Nを設定",Comment_JP="ag1:文字列15文字以内"}
                }
            });
            // Utility box product ID, read and set as text of at most 15 characters, like UB_SN.
            command.Add(new ICMCommand
            {
                Name = "UB_PRODUCTID",
                Title_JP = "ユーティリティーボックス操作 Product ID",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="Product IDを取得",Comment_JP="返値:文字列15文字以内"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="Product IDを設定",Comment_JP="ag1:文字列15文字以内"}
                }
            });
            // Writes utility box settings to its memory, using the bare channel "1".
            command.Add(new ICMCommand
            {
                Name = "UB_SAVEMEM",
                Title_JP = "ユーティリティーボックス操作　設定保存",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="メモリーに設定を保存する"}
                }
            });
            // Loads the startup settings from memory, the counterpart of UB_SAVEMEM.
            command.Add(new ICMCommand
            {
                Name = "UB_LOADMEM",
                Title_JP = "ユーティリティーボックス操作 設定読み込み",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="メモリーから起動時の設定を読み込む"}
                }
            });
            // Reads the utility box default settings.
            command.Add(new ICMCommand
            {
                Name = "UB_LOADINIT",
                Title_JP = "ユーティリティーボックス操作 デフォルト設定",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="デフォルト設定読み出し"}
                }
            });
            // Utility box version read on channel 1.
            command.Add(new ICMCommand
            {
                Name = "UB_VER",
                Title_JP = "ユーティリティーボックス操作 バージョン",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョン読み出し"}
                }
            });
            // Build date and time read. The Detail is a bare "?" with no channel, the only such
            // pattern in the list.
            command.Add(new ICMCommand
            {
                Name = "UB_BUILDTIME",
                Title_JP = "ユーティリティーボックス操作 ビルド日時",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="?",Function_JP="ビルド日時読み出し"}
                }
            });
            // Laser shutters per channel: 1 is 405, 2 is 488, 3 is 561, 4 is 640. ag1 0 closes and
            // 1 opens, so 1 means open here while it means OFF in the excitation commands.
            command.Add(new ICMCommand
            {
                Name = "BC_SH",
                Title_JP = "レーザー操作　シャッター",
                Title_EN = "Beam　Opeartion  　Excitation",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="シャッタの状態を取得する",Comment_JP="ch：レーザーCH 1:405,2:488,3:561,4:640"+"  ,ag1：0-CLOSE,1-OPEN"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="シャッタを開く閉じる",Comment_JP="ch：LaserCH 1:405,2:488,3:561,4:640  ,ag1：0-CLOSE,1-OPEN"}
                }
            });

            // Laser power supply on channel 1. A read returns 0 off, 1 ready or 2 on and usable,
            // while a set accepts only 0 or 2, so the ready state is reported but never sent.
            command.Add(new ICMCommand
            {
                Name = "BC_POWER",
                Title_JP = "レーザー操作　電源",
                Title_EN = "Beam　Opeartion  　Power",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="レザー電源状態を取得する",Comment_JP="ag1：0‥電源 OFF,1‥READY中,2‥電源ON使用可能"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="レーザー電源をON/OFFする",Comment_JP="ag1：0‥電源 OFF,2‥電源ON"}
                }
            });
            // Laser output per channel 1 to 4, from 0 to 100 percent in 1 percent steps.
            command.Add(new ICMCommand
            {
                Name = "BC_INTENSITY",
                Title_JP = "レーザー操作　レーザーPower",
                Title_EN = "Beam　Opeartion 　PowerBalance",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="レザーパワーを取得する",Comment_JP="ch：1 - 4"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="レーザーパワーを設定する",Comment_JP="ch：1 - 4  ,ag1：0～100% 1%単位"}
                }
            });
            // Alarm and stable signals per laser channel. The reply "ALARM:X,STABLE:Y" has X 1 for
            // an alarm and Y 1 for stable output.
            command.Add(new ICMCommand
            {
                Name = "BC_CHECK",
                Title_JP = "レーザー操作　アラーム",
                Title_EN = "Beam　Opeartion  　Alarm",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="Alarm, Stable信号を取得する",Comment_JP="ch：LaserCH 1,2,3,4  ,返値：「ALARM:X,STABLE:Y」X: 1=アラーム状態,Y: 1=ステーブル"}
                }
            });
            // Laser interlock on channel 1, where 0 is free and 1 is locked, for both the read and
            // the set.
            command.Add(new ICMCommand
            {
                Name = "BC_INTERLOCK",
                Title_JP = "レーザー操作　インターロック",
                Title_EN = "Beam　Opeartion 　LaserInterLock",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="インターロック状態を取得する",Comment_JP="返値：0..フリー状態　1..ロック状態"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="インターロック状態を設定する",Comment_JP="ag1：0..フリー状態　1..ロック状態"}
                }
            });

            // Laser type per channel. Code 0 means no laser and codes 1 to 4 are the four
            // wavelength types. Per the comment, the value is saved only by SYS_SAVEMEM.
            command.Add(new ICMCommand
            {
                Name = "BC_LASERTYPE",
                Title_JP = "レーザー操作　レーザータイプ",
                Title_EN = "Beam　Opeartion  　LaserType",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="レーザータイプを取得する",Comment_JP="ch：1 - 4　laserNone = 0, L405rev0 = 1, L488rev0 = 2, L561rev0 = 3, L640rev0 = 4,(保存実行はSYS_SAVEMEM)"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="レーザータイプを設定する",Comment_JP="ch：1 - 4　laserNone = 0, L405rev0 = 1, L488rev0 = 2, L561rev0 = 3, L640rev0 = 4,(保存実行はSYS_SAVEMEM)"}
                }
            });
            // Laser serial number per channel, text of at most 15 characters.
            command.Add(new ICMCommand
            {
                Name = "BC_LASERSN",
                Title_JP = "レーザー操作　レーザーS/N",
                Title_EN = "Beam　Opeartion  　LaserS/N",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="レーザーS/Nを取得する",Comment_JP="返値：文字列15文字以内"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="レーザーS/Nを設定する",Comment_JP="ag1:文字列15文字以内"}
                }
            });
            // Upper threshold for the laser power setting, from 0 to 4095 per channel 1 to 4.
            command.Add(new ICMCommand
            {
                Name = "BC_LASERTHRESHH",
                Title_JP = "レーザー操作　レーザーパワー設定上閾値",
                Title_EN = "Beam　Opeartion  　LaserS/N",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="レーザーパワー設定上閾値を取得する",Comment_JP="ch:1 - 4, ag1:0-4095"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="レーザーパワー設定上閾値を設定する",Comment_JP="ch:1 - 4, ag1:0-4095"}
                }
            });
            // Lower threshold for the laser power setting, with the same 0 to 4095 range. The set
            // row notes that saving goes through SYS_SAVEMEM.
            command.Add(new ICMCommand
            {
                Name = "BC_LASERTHRESHL",
                Title_JP = "レーザー操作　レーザーパワー設定下閾値",
                Title_EN = "Beam　Opeartion  　LaserS/N",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="レーザーパワー設定下閾値を取得する",Comment_JP="ch:1-4, ag1:0-4095"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="レーザーパワー設定下閾値を設定する",Comment_JP="ch:1 - 4, ag1:0-4095 (保存実行はSYS_SAVEMEM)"}
                }
            });
            // Read-only power output voltage obtained from a terminal voltage, per laser channel 1
            // to 4.
            command.Add(new ICMCommand
            {
                Name = "BC_LEVEL",
                Title_JP = "レーザー操作　パワー出力電圧",
                Title_EN = "Beam　Opeartion  　LaserS/N",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="端子電圧からパワー出力電圧を取得する",Comment_JP="ch:1 - 4"},
                }
            }) ;
            // Read-only base plate temperature obtained from a terminal voltage, per laser
            // channel.
            command.Add(new ICMCommand
            {
                Name = "BC_BPTEMP",
                Title_JP = "レーザー操作　ベースプレート温度",
                Title_EN = "Beam　Opeartion  　LaserS/N",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="端子電圧からベースプレート温度を取得する",Comment_JP="ch:1 - 4"},
                }
            }) ;
            // Laser use time per channel 1 to 4, read-only.
            command.Add(new ICMCommand
            {
                Name = "BC_LASERHOURS",
                Title_JP = "レーザー操作　レーザー使用時間",
                Title_EN = "Beam　Opeartion  　LaserS/N",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="レーザー使用時間を取得する",Comment_JP="ch:1-4"},
                }
            }) ;
            // Laser alarm state per channel 1 to 4.
            command.Add(new ICMCommand
            {
                Name = "BC_ALM",
                Title_JP = "レーザー警報状態" ,
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="レーザー警報状態を取得する",Comment_JP="ch:1-4"},
                }
            });
            // Laser enhance mode on channel 1, where 0 is normal mode and 1 is enhance mode.
            command.Add(new ICMCommand
            {
                Name = "BC_ENHANCELASER",
                Title_JP = "レーザーエンハンスモード" ,
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="レーザーをエンハンスモードを取得する",Comment_JP="返値 0:通常モード 1:エンハンスモード"},
                     new ICMCommandDetail{Detail="1,<ag1>",Function_JP="レーザーをエンハンスモードを設定する",Comment_JP="ag1:0:通常モード 1:エンハンスモード"},
                }
            });
            // Autofocus run on channel 1. Per the comment, ag1 is the upper limit of the search
            // range.
            command.Add(new ICMCommand
            {
                Name = "AF_EXECMODE2",
                Title_JP = "AF操作　実行" ,
                Details = new List<ICMCommandDetail>
                {
                     new ICMCommandDetail{Detail="1,<ag1>",Function_JP="信号の大きさを取得する",Comment_JP="ag1:サーチ範囲　上限"},
                }
            });
            // Autofocus result read. <ch> picks a peak from 0 to 10 and the reply is that peak's Z
            // motor position in pulses, so "3,?" asks for peak 3.
            command.Add(new ICMCommand
            {
                Name = "AF_GETRESULT",
                Title_JP = "AF操作" ,
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="ch番目のピークのZモーターをパルス値として取得する",Comment_JP="ch:0-10"},
                }
            });
            // Takes the same peak index from 0 to 10 but returns signal strength. Sending the same
            // index to AF_GETRESULT and AF_GETRESULTI gives the position and strength of one peak.
            command.Add(new ICMCommand
            {
                Name = "AF_GETRESULTI",
                Title_JP = "AF操作" ,
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="ch番目のピークの信号の大きさを取得する",Comment_JP="ch:0-10"},
                }
            });
            // Takes two fields before "?": channel 1 and a peak number, so "1,2,?" reads the
            // result for peak 2. This row spells its placeholder "<arg1>" rather than "<ag1>".
            command.Add(new ICMCommand
            {
                Name = "AF_GETPEAK",
                Title_JP = "AF操作" ,
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,<arg1>,?",Function_JP="ch番目のarg1のピーク番号のAF結果を取得する",Comment_JP="ch:1,arg1:PEAKNUM"},
                }
            });
            // Autofocus gain read and set on channel 1; no range is given.
            command.Add(new ICMCommand
            {
                Name = "AF_GAIN",
                Title_JP = "AF操作　ゲイン" ,
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ゲインを取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ゲインを設定する"}
                }
            });
            // Autofocus recording length read and set.
            command.Add(new ICMCommand
            {
                Name = "AF_RECLEN",
                Title_JP = "AF操作　記録領域",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="記録領域を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="記録領域を設定する"}
                }
            });
            // Autofocus detection threshold read and set.
            command.Add(new ICMCommand
            {
                Name = "AF_RECTHRESH",
                Title_JP = "AF操作　閾値設定",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="閾値を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="閾値を設定する"}
                }
            });
            // Autofocus peak detection setting read and set.
            command.Add(new ICMCommand
            {
                Name = "AF_PEAKNUM",
                Title_JP = "AF操作　ピーク検出",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ピーク検出を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ピーク検出を設定する"}
                }
            });
            // First autofocus averaging parameter, read and set.
            command.Add(new ICMCommand
            {
                Name = "AF_AVRGNUM1",
                Title_JP = "AF操作　平均化パラメーター1",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="平均化パラメーター1を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="平均化パラメーター1を設定する"}
                }
            });
            // Second autofocus averaging parameter, read and set.
            command.Add(new ICMCommand
            {
                Name = "AF_AVRGNUM2",
                Title_JP = "AF操作　平均化パラメーター2",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="平均化パラメーター2を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="平均化パラメーター2を設定する"}
                }
            });
            // Autofocus offset read and set.
            command.Add(new ICMCommand
            {
                Name = "AF_OBSOFFSET",
                Title_JP = "AF操作　オフセット",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="オフセットを取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="オフセットを設定する"}
                }
            });
            // Autofocus shutter, where 0 is closed and 1 is open.
            command.Add(new ICMCommand
            {
                Name = "AF_SH",
                Title_JP = "AF操作　シャッター",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="シャッターの状態を取得する",Comment_JP="返値 0:閉じる　1:開く"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="シャッターの状態を設定する",Comment_JP="ag1 0:閉じる　1:開く"}
                }
            });
            // Autofocus revision read.
            command.Add(new ICMCommand
            {
                Name = "AF_REV",
                Title_JP = "AF操作　レビジョン",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョンを取得する"},
                }
            });
            // Level for the autofocus laser diode, an integer from 0 to 7 for both read and set.
            command.Add(new ICMCommand
            {
                Name = "AF_LDVOL",
                Title_JP = "AFのLDのボリュームを設定",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="AFのLDのボリュームを取得する",Comment_JP="返値:0-7の整数値"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="AFのLDのボリュームを設定する",Comment_JP="ag1 :0-7の整数値"}
                }
            });
            // Gas mixer CO2 concentration control, with the channel fixed at 1. Setting ON starts
            // control on a fixed cycle.
            command.Add(new ICMCommand
            {
                Name = "GM_CO2CTRLON",
                Title_JP = "ガスミキサー操作 CO2濃度制御",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="CO2濃度制御のON/OFFを取得",Comment_JP="Ch:1固定　ag1 0:OFF 1:ON"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="CO2濃度制御のON/OFFを設定",Comment_JP="Ch:1固定　ag1 0:OFF 1:ON ONを設定すると定周期での制御を開始する"}
                }
            });
            // Gas mixer N2 concentration control, with the same fixed channel and the same
            // behaviour on ON as the CO2 command.
            command.Add(new ICMCommand
            {
                Name = "GM_N2CTRLON",
                Title_JP = "ガスミキサー操作 N2濃度制御",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="N2濃度制御のON/OFFを取得",Comment_JP="Ch:1固定　ag1 0:OFF 1:ON"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="N2濃度制御のON/OFFを設定",Comment_JP="Ch:1固定　ag1 0:OFF 1:ON ONを設定すると定周期での制御を開始する"}
                }
            });
            // Gas mixer O2 concentration control, the third of the three gas control switches.
            command.Add(new ICMCommand
            {
                Name = "GM_O2CTRLON",
                Title_JP = "ガスミキサー操作 O2濃度制御",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="O2濃度制御のON/OFFを取得",Comment_JP="Ch:1固定　ag1 0:OFF 1:ON"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="O2濃度制御のON/OFFを設定",Comment_JP="Ch:1固定　ag1 0:OFF 1:ON ONを設定すると定周期での制御を開始する"}
                }
            });


            // Gas flow target per gas channel: 1 CO2, 2 N2, 3 O2 (air), from 0 to 500 ml/min. The
            // query row uses "<ch1>" while the set row fixes channel 1.
            command.Add(new ICMCommand
            {
                Name = "GM_MFCTRGT",
                Title_JP = "ガスミキサー操作 ガス流量",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch1>,?",Function_JP="ガス流量設定値を取得する",Comment_JP="ch:1-3 1‥CO2 2‥N2 3‥O2(空気) ag1, 返値：0 –500 [ml/min]" },
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ガス流量を設定する",Comment_JP="ch:1-3 1‥CO2 2‥N2 3‥O2(空気) ag1, 返値：0 –500 [ml/min]"}
                }
            });
            // Pump on or off with the channel fixed at 1, where 0 is OFF and 1 is ON.
            command.Add(		new ICMCommand
            {
                Name = "GM_PUMPON",
                Title_JP = "ガスミキサー操作 ポンプONOFF",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ポンプのON/OFFを取得する",Comment_JP="ch:1固定　ag1: 0:OFF, 1:ON"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="ポンプのON/OFFを設定する",Comment_JP="ch:1固定　ag1: 0:OFF, 1:ON"}
                }
            });
            // DAC value per channel 1 or 2, in the range 0 to 0xFFF, which is 4095 in decimal.
            command.Add(new ICMCommand
            {
                Name = "GM_DAC",
                Title_JP = "ガスミキサー操作 DAC",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="DAＣの設定値を取得する",Comment_JP="ch:1-2　ag1:0-0xFFF"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="DAＣの値を設定する",Comment_JP="ch:1-2　ag1:0-0xFFF"}
                }
            });
            // The same DAC expressed in millivolts, 0 to 4095 per the query comment.
            command.Add(new ICMCommand
            {
                Name = "GM_VOLT",
                Title_JP = "ガスミキサー操作 VOLT",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="DAＣの設定値を[mv]で取得する",Comment_JP="ch:1-2　ag1:0-4095"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="DAＣの値を[mv]で設定する",Comment_JP="ch:1-2　ag1:4095"}
                }
            });

            // Saves gas mixer settings to memory. The spelling SAVE_MEM differs from UB_SAVEMEM
            // and SYS_SAVEMEM, so the three are distinct names.
            command.Add(new ICMCommand
            {
                Name = "GM_SAVE_MEM",
                Title_JP = "ガスミキサー操作　設定保存",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="メモリーに設定を保存する"}
                }
            });
            // Loads the gas mixer startup settings from memory.
            command.Add(new ICMCommand
            {
                Name = "GM_LOAD_MEM",
                Title_JP = "ガスミキサー操作 メモリーから設定を読み込む",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="メモリーから起動時の設定を読み込む"}
                }
            });
            // Reads the gas mixer default settings.
            command.Add(new ICMCommand
            {
                Name = "GM_LOAD_INIT",
                Title_JP = "ガスミキサー操作 デフォルト設定読み出し",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="デフォルト設定読み出し"}
                }
            });
            // Gas mixer version read, written as the bare "1" with no "?".
            command.Add(new ICMCommand
            {
                Name = "GM_VER",
                Title_JP = "ガスミキサー操作 バージョン読み出し",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="バージョン読み出し"}
                }
            });
            // Gas mixer build date and time read, bare "1".
            command.Add(new ICMCommand
            {
                Name = "GM_BUILDTIME",
                Title_JP = "ガスミキサー操作 ビルド日時読み出し",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="ビルド日時読み出し"}
                }
            });
            // Attachment type per channel: 1 is the attachment, 2 the additional attachment, 3
            // whether a plate is present.
            command.Add(new ICMCommand
            {
                Name = "AT_TYPE",
                Title_JP = "アタッチメント操作 タイプ",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="アタッチメントタイプを取得する",Comment_JP="Ch:1 - 3 1:アタッチメント, 2:追加アタッチメント, 3:プレートの有無"}
                }
            });
            // Attachment sensor states, replied as "OR:X,S:X" with each X 1 or 0.
            command.Add(new ICMCommand
            {
                Name = "AT_SENSOR",
                Title_JP = "アッタチメント操作 センサ状態",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="センサ状態を返す",Comment_JP="返値：「OR:X,S:X」X：各センサ状態(1/0)"}
                }
            });


            // Loads the system default settings.
            command.Add(new ICMCommand
            {
                Name = "SYS_LOADINIT",
                Title_JP = "システム設定 デフォルト設定",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="デフォルト設定を読み込む"}
                }
            });
            // Loads the system settings from memory.
            command.Add(new ICMCommand
            {
                Name = "SYS_LOADMEM",
                Title_JP = "システム設定 メモリーから設定読込",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="メモリーから設定を読み込む"}
                }
            });
            // Saves the system settings to memory. This is the command that the "save via
            // SYS_SAVEMEM" notes on the set rows above refer to.
            command.Add(new ICMCommand
            {
                Name = "SYS_SAVEMEM",
                Title_JP = "システム設定 メモリーに設定保存",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="メモリーに設定を保存する"}
                }
            });
            // Unit serial number, set as text of at most 15 characters and saved via SYS_SAVEMEM.
            command.Add(new ICMCommand
            {
                Name = "SYS_SN",
                Title_JP = "システム設定 本体S/N",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="本体S/Nを取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="本体S/Nを設定する",Comment_JP="ag1：文字列15文字以内 保存実行はSYS_SAVEMEM"}
                }
            });
            // Unit product ID, with the same 15-character limit and save rule as SYS_SN.
            command.Add(new ICMCommand
            {
                Name = "SYS_PRODUCTID",
                Title_JP = "システム設定 本体ProductID",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="本体ProductIDを取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="本体ProductIDを設定する",Comment_JP="ag1：文字列15文字以内 保存実行はSYS_SAVEMEM"}
                }
            });
            // Main board revision read.
            command.Add(new ICMCommand
            {
                Name = "SYS_BDREV",
                Title_JP = "システム設定 メイン基板リビジョン",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="メイン基板リビジョンを取得する"}
                }
            });
            // Spindle speed at startup, saved via SYS_SAVEMEM. CSU_MS documents 1500 to 4000 rpm
            // for the running speed.
            command.Add(new ICMCommand
            {
                Name = "SYS_INITMS",
                Title_JP = "システム設定 起動時スピンドル回転数",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="起動時スピンドル回転数を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="起動時スピンドル回転数を設定する",Comment_JP="保存実行はSYS_SAVEMEM"}
                }
            });

            // Maximum spindle speed, saved via SYS_SAVEMEM.
            command.Add(new ICMCommand
            {
                Name = "SYS_MAXMS",
                Title_JP = "システム設定 最高スピンドル回転数",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="最高スピンドル回転数を取得する"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="最高スピンドル回転数を設定する",Comment_JP="保存実行はSYS_SAVEMEM"}
                }
            });
            // Whether each motor is present, for channels 1 to 9, nine motors in all.
            command.Add(new ICMCommand
            {
                Name = "SYS_MOTOREXIST",
                Title_JP = "システム設定 モータ有無",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="モータ有無を取得する",Comment_JP="ch:1 - 9"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="モータ有無を設定する",Comment_JP="ach:1 - 9  保存実行はSYS_SAVEMEM"}
                }
            });
            // Initial position for each motor channel from 1 to 9.
            command.Add(new ICMCommand
            {
                Name = "SYS_MOTORINITPOS",
                Title_JP = "システム設定 モータ初期ポジション",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="モータ初期Posを取得する",Comment_JP="ch:1 - 9"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="モータ初期Posを設定する",Comment_JP="ach:1 - 9  保存実行はSYS_SAVEMEM"}
                }
            });
            // Initial speed for each motor channel from 1 to 9.
            command.Add(new ICMCommand
            {
                Name = "SYS_MOTORINITSPEED",
                Title_JP = "システム設定 モータ初期スピード",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="モータ初期Speedを取得する",Comment_JP="ch:1 - 9"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="モータ初期Speedを設定する",Comment_JP="ach:1 - 9  保存実行はSYS_SAVEMEM"}
                }
            });
            // Three-field pattern: the motor channel, a position index, then "?" to read or a
            // pulse value to write. "<ch>,<ag1>,<ag2>" stores ag2 pulses as position ag1 of motor
            // ch.
            command.Add(new ICMCommand
            {
                Name = "SYS_MOTORPOSPULSE",
                Title_JP = "システム設定 モータ各Posパルス値",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,<ag1>,?",Function_JP="モータ各Posパルス値を取得する",Comment_JP="ch:1 - 9 ag1:ポジション"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>,<ag2>",Function_JP="モータ各Posパルス値を設定する",Comment_JP="ch:1 - 9 ag1:ポジション  ag2: パルス値 保存実行はSYS_SAVEMEM"}
                }
            });
            // Objective X offset for objectives 1 to 6.
            command.Add(new ICMCommand
            {
                Name = "SYS_OBJOFFSETX",
                Title_JP = "システム設定 対物Xオフセット",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="対物Xオフセットを取得する",Comment_JP="ch:1 - 6"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="対物Xオフセットを設定する",Comment_JP="ch:1 - 6 "}
                }
            });
            // Objective Y offset for objectives 1 to 6, paired with SYS_OBJOFFSETX.
            command.Add(new ICMCommand
            {
                Name = "SYS_OBJOFFSETY",
                Title_JP = "システム設定 対物Yオフセット",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="対物Yオフセットを取得する",Comment_JP="ch:1 - 6"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="対物Yオフセットを設定する",Comment_JP="ch:1 - 6 "}
                }
            });
            // Z pulse of the observation position for each objective from 1 to 6.
            command.Add(new ICMCommand
            {
                Name = "SYS_OBJOBSPULSE",
                Title_JP = "システム設定 対物観察位置Zパルス",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="対物観察位置Zパルスを取得する",Comment_JP="ch:1 - 6"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="対物観察位置Zパルスを設定する",Comment_JP="ch:1 - 6 "}
                }
            });
            // Sensor power: channel 1 is the 5 V sensors and 2 the 12 V sensors. The value is 0
            // for OFF and 1 for ON.
            command.Add(new ICMCommand
            {
                Name = "SYS_SENSPWON",
                Title_JP = "システム設定 センサ電源",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ch>,?",Function_JP="センサの電源ON/OFFを取得する",Comment_JP="ch：1 - 2　1:5V用センサ  2:12V用センサ  Ag1, 返値：0:OFF 1:ON"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="センサの電源ON/OFFを設定する",Comment_JP="ch：1 - 2　1:5V用センサ  2:12V用センサ  Ag1, 返値：0:OFF 1:ON"}
                }
            });
            // Last error ID output by the unit, with the channel fixed at 1.
            command.Add(new ICMCommand
            {
                Name = "SYS_ERRID",
                Title_JP = "システム設定 エラーID",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="最後に出力したエラーIDを取得する",Comment_JP="ch：1固定"}
                }
            });
            // System alarm state read.
            command.Add(new ICMCommand
            {
                Name = "SYS_ALM",
                Title_JP = "システム設定 警報状態",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="警報状態を取得する",Comment_JP=""}
                }
            });
            // Unit door lock, where 0 is free and 1 is locked. The set row uses <ch> rather than a
            // fixed 1.
            command.Add(new ICMCommand
            {
                Name = "SYS_DOORLOCK",
                Title_JP = "システム設定 本体ドアロック",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="本体ドアロックのON/OFFを設定する",Comment_JP="返値：0：フリー状態  1:ロック状態"},
                    new ICMCommandDetail{Detail="<ch>,<ag1>",Function_JP="本体ドアロックのON/OFFを設定する",Comment_JP="ag1：0：フリー状態  1:ロック状態"}
                }
            });
            // Unit door open or close, with the bare "1".
            command.Add(new ICMCommand
            {
                Name = "SYS_DOOROPEN",
                Title_JP = "システム設定 本体ドア",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="本体ドアのOPEN/CLOSEを設定する",Comment_JP=""}
                }
            });
            // Safe mode start, where 0 is normal and 1 is safe mode.
            command.Add(new ICMCommand
            {
                Name = "SYS_SAFEMODE",
                Title_JP = "システム設定 セーフモード起動を設定",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="セーフモード起動を取得する",Comment_JP="返値：0：通常状態  1:セーフモード状態"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="セーフモード起動を設定する",Comment_JP="ag1：0：通常状態  1:セーフモード状態"}
                }
            });
            // Runs the system self-test, with the bare "1".
            command.Add(new ICMCommand
            {
                Name = "SYS_SELFTEST",
                Title_JP = "システム設定 自己診断",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="自己診断を実行する",Comment_JP=""}
                }
            });
            // System version read.
            command.Add(new ICMCommand
            {
                Name = "SYS_VER",
                Title_JP = "システム設定 バージョン",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="バージョンを取得する"}
                }
            });
            // Firmware build time read.
            command.Add(new ICMCommand
            {
                Name = "SYS_BUILDTIME",
                Title_JP = "システム設定 ファームビルド時間",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="ファームビルド時間を取得する"}
                }
            });




            // Whether the temperature unit is present, where 0 means none and 1 means present.
            command.Add(new ICMCommand
            {
                Name = "SYS_TCUNITEXIST",
                Title_JP = "システム設定 温調ユニット有無を設定",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1,?",Function_JP="温調ユニット有無を取得する",Comment_JP="返値：0：なし  1:あり"},
                    new ICMCommandDetail{Detail="1,<ag1>",Function_JP="温調ユニット有無を設定する",Comment_JP="ag1：0：なし  1:あり"}
                }
            });

            // Clears the sent and received commands. The Detail is "0" rather than a channel 1
            // form.
            command.Add(new ICMCommand
            {
                Name = "CLEAR",
                Title_JP = "クリアーコマンド",
                Title_EN = "Clear command",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="0",Function_JP="送信、受信コマンドをクリアーします" }
                }
            }); ;
            // Camera capture. <index> is a free label such as W1 or C1R1, so any text can be
            // placed there.
            command.Add(new ICMCommand
            {
                Name = "CAMERA_SNAP_SAVE",
                Title_JP = "カメラコマンド",
                Title_EN = "Camera command",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<index>",Function_JP="カメラ撮影をします",Comment_JP="<index> W1やC1R1など自由なindex" }
                }
            }); ;
            // Waits for ag1 milliseconds, so "500" would mean half a second.
            command.Add(new ICMCommand
            {
                Name = "WAIT",
                Title_JP = "待機コマンド",
                Title_EN = "Wait command",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="<ag1>",Function_JP="待機させます",Comment_JP="ag1の単位　ミリセカンド" }
                }
            });
            // Outputs a timestamp. The comment gives the format "yyyy/MM/dd/ tt hh:mm:ss.fff". As
            // a .NET format string, tt would give the AM/PM designator, hh a 12-hour hour and fff
            // milliseconds.
            command.Add(new ICMCommand
            {
                Name = "TIMESTANP",
                Title_JP = "待機コマンド",
                Title_EN = "Wait command",
                Details = new List<ICMCommandDetail>
                {
                    new ICMCommandDetail{Detail="1",Function_JP="タイムスタンプを出力します",Comment_JP="フォーマットは　yyyy/MM/dd/ tt hh:mm:ss.fff" }
                }
            });

          

            // Hands back the newly built list. No reference to it is kept here, so the caller owns
            // it.
            return command;
        }

    }
}
