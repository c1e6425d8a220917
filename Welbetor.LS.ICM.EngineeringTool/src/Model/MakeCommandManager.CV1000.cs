/*
 * Builds a catalogue of device command definitions as a new CommandList and returns it. Each
 * ICMCommand pairs a command Name with a Japanese title, sometimes an English one, and a list of
 * ICMCommandDetail rows. Each row holds an argument pattern such as "0,?" or "<ch>,<ag1>", a
 * function text and notes on allowed values. GetDefalutCV1000 creates the list and appends the
 * entries in a fixed order grouped by Name prefix: stage, motor and optics commands, then
 * temperature, incubator, autofocus and system settings, and CLEAR last. Every call builds fresh
 * objects, so calls share no state. Nothing here sends, parses or validates a command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public partial class MakeCommandManager
    {
        

        /// <summary>
        /// Static factory that needs no instance and no earlier setup. Entry order in the result is
        /// the order of the Add calls below, so a consumer that lists the entries by position sees
        /// ST_POS first and CLEAR last. In Detail, &lt;ch&gt; marks a channel and &lt;ag1&gt; and
        /// &lt;ag2&gt; mark values. A trailing "?" marks the rows whose function text describes
        /// reading a value; the other rows set, move or trigger something.
        /// </summary>
        public static CommandList GetDefalutCV1000()
        {
            // A new list is made on every call and filled in place by each Add below. It is the
            // value returned at the end, so the caller gets a list that no other call holds.
            CommandList cl = new CommandList();

            // XY stage preset positions. The "0,?" row reads the current preset. The move row
            // takes <ch> (0 moves X and Y together, 1 only X, 2 only Y) and <ag1> (0 homing, 1
            // center, 2 plate-out position). The note says the device answers -1 when the stage is
            // at no preset or has not yet homed. The note pieces are joined with
            // Environment.NewLine, so the note shows on three lines.
            cl.Add(new ICMCommand()
            {
                Name = "ST_POS",
                Title_JP = "XYステージ操作　既定位置",
                Title_EN = "XYStage Opeartion   DafaltPosition",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="既定位置の問い合わせ",Function_EN="Get defalt Position",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="既定位置へ移動する",Function_EN="Move defalt Position"
                       ,Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+System.Environment.NewLine
                       +"ag1=0:原点復帰, 1:センター位置 ,2:プレート出し位置"+ System.Environment.NewLine
                       +"既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す",Comment_EN="" },
                }
            });

            // Absolute pulse positioning of the XY stage. "<ch>,<ag1>,<ag2>" uses the same channel
            // codes as ST_POS, with ag1 the X pulse target and ag2 the Y pulse target. For
            // example, by this pattern "0,1000,2000" asks for X at 1000 and Y at 2000 in one move.
            // The note says -1 is returned before homing.
            cl.Add(new ICMCommand()
            {
                Name = "ST_MOVE",
                Title_JP = "XYステージ操作　パルス位置",
                Title_EN = "XYStage Opeartion  　Pulse Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="現在のパルス位置を取得する",Function_EN="Get pulse Position",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="<ch>,<ag1>,<ag2>",Function_JP="パルス指定位置へ移動する",Function_EN="Move defalt Position"
                       ,Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+System.Environment.NewLine
                       +"ag1=xのパルス位置, ag2:yのパルス位置 "+ System.Environment.NewLine+" 原点復帰前は-1を返す",Comment_EN="" },
                }
            });

            // Relative pulse move for the XY stage. It has only one row because there is nothing
            // to query for a relative move. The note repeats the ST_MOVE wording for ch, ag1 and
            // ag2, including the -1 answer before homing.
            cl.Add(new ICMCommand()
            {
                Name = "ST_MOVE+",
                Title_JP = "XYステージ操作　パルス位置",
                Title_EN = "XYStage Opeartion  　Pulse Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,<ag1>,<ag2>",Function_JP="相対パルス移動する",Function_EN="Move relative　pulse"
                     ,Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+System.Environment.NewLine
                       +"ag1=xのパルス位置, ag2:yのパルス位置 "+ System.Environment.NewLine+" 原点復帰前は-1を返す",Comment_EN="" },
                }
            });

            // XY stage speed, with a "0,?" read row and a setting row. The setting note keeps the
            // 0/1/2 channel codes of the other ST_ entries and gives a four-step scale from 0
            // (slow) to 3 (fast).
            cl.Add(new ICMCommand()
            {
                Name = "ST_SPEED",
                Title_JP = "XYステージ操作　移動速度",
                Title_EN = "XYStage Opeartion  　Speed",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="現在の速度を問い合わせる",Function_EN="Get XY stage speed" ,Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="移動速度を設定する",Function_EN="Move defalt Position",Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+System.Environment.NewLine+"ag1,ag2= 速度0(低速)-3(高速)", Comment_EN="" }
                }
            });

            // Teaching of XY stage preset positions, with a read row and a set row. The set row's
            // preset codes are the same numbers ST_POS uses: 0 homing, 1 center, 2 plate-out.
            cl.Add(new ICMCommand()
            {
                Name = "ST_TEACHPOS",
                Title_JP = "XYステージ操作　ティーチング",
                Title_EN = "XYStage Opeartion  　Teaching",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ティーチング位置設定値を取得する" ,Function_EN="Get teaching position",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="<ch>,<ag1>,",Function_JP="ティーチング位置を設定する",Function_EN="Set teaching Position"
                       ,Comment_JP="ch= 0 x,y同時,ch=1 xのみ設定,ch=2 yのみ設定,"+System.Environment.NewLine+"ag1=0:原点復帰, 1:センター位置 ,2:プレート出し位置", Comment_EN="" }
                }
            });

            // XY stage sensor state. This is a read-only command, so it has a single "0,?" row and
            // both comment fields are set to empty strings.
            cl.Add(new ICMCommand()
            {
                Name = "ST_SENSOR",
                Title_JP = "XYステージ操作　センサー",
                Title_EN = "XYStage Opeartion  　SENSOR",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="センサ状態を読み出す",Function_EN="Get Sensor status" ,Comment_JP="", Comment_EN="" },
                }
            });

            // XY stage motor excitation. The set row's note gives ag1=0 for ON and ag1=1 for OFF.
            // This is the reverse of the usual 1-is-on reading, so "1,1" switches excitation off.
            cl.Add(new ICMCommand()
            {
                Name = "ST_COFF",
                Title_JP = "XYステージ操作　励磁",
                Title_EN = "XYStage Opeartion  　Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="励磁の状態を取得する" ,Function_EN="Get excitation status",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN="Set Excitation status",Comment_JP="ag1=0:ON, 1:OFF", Comment_EN="" }
                }
            });

            // Version query for the XY stage. It has two rows: channel 1 asks Slave1 (the X axis)
            // and channel 2 asks Slave7 (the Y axis). Only Detail and Function_JP are assigned, so
            // every other ICMCommandDetail property keeps the type's own default.
            cl.Add(new ICMCommand()
            {
                Name = "ST_VER",
                Title_JP = "XYステージ操作　バージョン",
                Title_EN = "XYStage Opeartion 　Version",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="Slave1(X軸)へバージョン問い合わせ" },
                    new ICMCommandDetail(){Detail="2,?",Function_JP="Slave7(Y軸)へバージョン問い合わせ" }
                }
            });

            // Z motor preset positions, on fixed channel 1. ag1 runs from 0 to 5: homing, revolver
            // rotation position, retract position at end, factory revolver adjustment, retract
            // position during observation, initial observation position. Like ST_POS, the note
            // says -1 comes back when the motor is off a preset or not yet homed.
            cl.Add(new ICMCommand()
            {
                Name = "ZM_POS",
                Title_JP = "Zモータ操作　既定位置",
                Title_EN = "Z-Moter Opeartion   DafaltPosition",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="既定位置の問い合わせ",Function_EN="Get defalt Position",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="既定位置へ移動する",Function_EN="Move defalt Position",Comment_JP="ag1=0:原点復帰,1:レボルバ回転位置,2:終了時退避位置,3:Factoryレボルバ位置調整用,4:観察時退避位置,5:観察初期位置"+ System.Environment.NewLine+"既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す",Comment_EN="" }
                }
            });

            // Absolute pulse position of the Z motor: read with "1,?" and move with "1,<ag1>". The
            // note on the move row gives a limit of 300,000 pulses.
            cl.Add(new ICMCommand()
            {
                Name = "ZM_MOVE",
                Title_JP = "Zモータ操作　パルス移動",
                Title_EN = "Z-Moter Opeartion   Pulse Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="現在のパルス位置を取得する",Function_EN="Get Pulse Position",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する",Function_EN="Move Pulse Position",Comment_JP="リミットは30万パルス",Comment_EN="" }
                }
            });

            // Relative pulse move of the Z motor. It has a single set row on channel 1 and no
            // query, because a relative move has no stored value to read.
            cl.Add(new ICMCommand()
            {
                Name = "ZM_MOVE+",
                Title_JP = "Zモータ操作　相対パルス移動",
                Title_EN = "Z-Moter Opeartion   Pulse Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="相対パルス移動する",Function_EN="Move relative Pulse Position",Comment_JP="" ,Comment_EN="" }
                }
            });

            // Z motor speed. The query row starts with 0 and the set row starts with 1. The set
            // row uses the same 0 (slow) to 3 (fast) scale as the stage.
            cl.Add(new ICMCommand()
            {
                Name = "ZM_SPEED",
                Title_JP = "Zモータ操作　移動速度",
                Title_EN = "Z-Moter Opeartion  　Speed",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="現在の速度を問い合わせる",Function_EN="Get Z-Moter speed" ,Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="速度を設定する",Function_EN="Move defalt Position",Comment_JP="ag1= 速度0(低速)-3(高速)" ,Comment_EN=""}
                }
            });

            // Teaching of Z motor presets. The set row lists the same six codes, 0 to 5, as
            // ZM_POS, so each taught value sits under a code that ZM_POS also accepts.
            cl.Add(new ICMCommand()
            {
                Name = "ZM_TEACHPOS",
                Title_JP = "Zモータ操作　ティーチング",
                Title_EN = "Z-Moter Opeartion  　Teaching",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ティーチング位置設定値を取得する",Function_EN="Get teaching position" ,Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>,",Function_JP="ティーチング位置を設定する",Function_EN="Set teaching Position",Comment_JP="ag1=0:原点復帰,1:レボルバ回転位置,2:終了時退避位置,3:Factoryレボルバ位置調整用,4:観察時退避位置,5:観察初期位置", Comment_EN="" }
                }
            });

            // Z motor sensor state, with one read-only "0,?" row.
            cl.Add(new ICMCommand()
            {
                Name = "ZM_SENSOR",
                Title_JP = "Zモータ操作　センサー",
                Title_EN = "Z-Moter Opeartion  　SENSOR",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="センサ状態を読み出す",Function_EN="Get Sensor status" ,Comment_JP="", Comment_EN="" },
                }
            });

            // Z motor excitation, using the same inverted coding as ST_COFF: ag1=0 turns
            // excitation on and ag1=1 turns it off.
            cl.Add(new ICMCommand()
            {
                Name = "ZM_COFF",
                Title_JP = "Zモータ操作　励磁",
                Title_EN = "Z-Moter Opeartion  　Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="励磁の状態を取得する" ,Function_EN="Get excitation status",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN="Set Excitation status",Comment_JP="ag1=0:ON, 1:OFF", Comment_EN="" }
                }
            });

            // Z motor version query. It has a single "0,?" row with only a Japanese function text.
            cl.Add(new ICMCommand()
            {
                Name = "ZM_VER",
                Title_JP = "Zモーター操作　バージョン",
                Title_EN = "Z-Moter Opeartion 　Version",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="バージョン問い合わせ" },
                }
            });

            // Revolver preset positions on channel 1. ag1=0 homes the revolver and ag1=1 to 6
            // select one of six revolver positions, so the valid set values are 0 through 6. The
            // note repeats the rule that -1 is returned when the revolver is off a preset or not
            // yet homed.
            cl.Add(new ICMCommand()
            {
                Name = "MSREV_POS",
                Title_JP = "レボルバー操作　既定位置",
                Title_EN = "Revolbar Opeartion   DafaltPosition",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="既定位置の問い合わせ",Function_EN="Get defalt Position",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="既定位置へ移動する",Function_EN="Move defalt Position",Comment_JP="ag1=0:原点復帰,1～6レボルバ位置"+ System.Environment.NewLine+"既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す",Comment_EN="" }
                }
            });

            // Absolute pulse position of the revolver: read with "1,?" and move with "1,<ag1>". No
            // range is noted for ag1.
            cl.Add(new ICMCommand()
            {
                Name = "MSREV_MOVE",
                Title_JP = "レボルバー操作　パルス移動",
                Title_EN = "Revolbar Opeartion   Pulse Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="現在のパルス位置を取得する",Function_EN="Get Pulse Position",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する",Function_EN="Move Pulse Position",Comment_JP="",Comment_EN="" }
                }
            });

            // Relative pulse move of the revolver, with a single set row on channel 1.
            cl.Add(new ICMCommand()
            {
                Name = "MSREV_MOVE+",
                Title_JP = "レボルバー操作　相対パルス移動",
                Title_EN = "Revolbar Opeartion   Pulse Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="相対パルス移動する",Function_EN="Move relative Pulse Position",Comment_JP="" ,Comment_EN="" }
                }
            });

            // Revolver speed. The query row starts with 0 and the set row starts with 1, using the
            // 0 to 3 speed scale.
            cl.Add(new ICMCommand()
            {
                Name = "MSREV_SPEED",
                Title_JP = "レボルバー操作　移動速度",
                Title_EN = "Revolbar Opeartion  　Speed",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="現在の速度を問い合わせる",Function_EN="Get Revolbar speed" ,Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="速度を設定する",Function_EN="Move defalt Position",Comment_JP="ag1= 速度0(低速)-3(高速)" ,Comment_EN=""}
                }
            });

            // Teaching of revolver presets. The set row's codes are 0 for homing and 1 to 6 for
            // revolver positions, matching MSREV_POS.
            cl.Add(new ICMCommand()
            {
                Name = "MSREV_TEACHPOS",
                Title_JP = "レボルバー操作　ティーチング",
                Title_EN = "Revolbar Opeartion  　Teaching",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ティーチング位置設定値を取得する",Function_EN="Get teaching position" ,Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>,",Function_JP="ティーチング位置を設定する",Function_EN="Set teaching Position",Comment_JP="ag1=0:原点復帰,1～6レボルバ位置", Comment_EN="" }
                }
            });

            // Revolver sensor state, with one read-only "0,?" row.
            cl.Add(new ICMCommand()
            {
                Name = "MSREV_SENSOR",
                Title_JP = "レボルバー操作　センサー",
                Title_EN = "Revolbar Opeartion  　SENSOR",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="センサ状態を読み出す",Function_EN="Get Sensor status" ,Comment_JP="", Comment_EN="" },
                }
            });

            // Revolver excitation. ag1=0 means ON and ag1=1 means OFF, as for the other motor COFF
            // commands.
            cl.Add(new ICMCommand()
            {
                Name = "MSREV_COFF",
                Title_JP = "レボルバー操作　励磁",
                Title_EN = "Revolbar Opeartion  　Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="励磁の状態を取得する" ,Function_EN="Get excitation status",Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="励磁をON,OFFする",Function_EN="Set Excitation status",Comment_JP="ag1=0:ON, 1:OFF", Comment_EN="" }
                }
            });

            // Revolver version query, with a single "0,?" row.
            cl.Add(new ICMCommand()
            {
                Name = "MSREV_VER",
                Title_JP = "レボルバー操作　バージョン",
                Title_EN = "Revolbar Opeartion 　Version",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="バージョン問い合わせ" },
                }
            });

            // Bright-field illumination power. The read row is "0,?" and the set row is "1,<ag1>".
            // The note gives ag1=0 for ON and ag1=1 for OFF.
            cl.Add(new ICMCommand()
            {
                Name = "BF_POWER",
                Title_JP = "明視野照明操作　電源",
                Title_EN = "Bright Field Opeartion  　POWER",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="電源の状態を取得する",Function_EN="Get Power Status" ,Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="電源をON,OFFする",Function_EN="Set Power status",Comment_JP="ag1=0:ON, 1:OFF", Comment_EN="" }
                }
            });

            // Bright-field illumination power balance, with a read row and a set row. The English
            // function texts are "Get Power Balance" and "Set Power Balance".
            cl.Add(new ICMCommand()
            {
                Name = "BF_INTENSITY",
                Title_JP = "明視野照明操作　パワー",
                Title_EN = "Bright Field Opeartion  　POWER Balance",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="パワー設定を取得する",Function_EN="Get Power Balance" ,Comment_JP="", Comment_EN="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="パワーを設定する",Function_EN="Set Power Balance",Comment_JP="ag1=0:ON, 1:OFF", Comment_EN="" }
                }
            });

            // Bright-field diaphragm aperture, with a single set row. ag1=0 homes the diaphragm
            // and ag1 from 1 to 100 gives the opening ratio in percent, so "1,50" asks for a
            // half-open aperture.
            cl.Add(new ICMCommand()
            {
                Name = "BFIRIS_POS",
                Title_JP = "明視野照明操作　絞り",
                Title_EN = "Bright Field Opeartion  　Diaphragm",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="開口率を設定する",Comment_JP="ag1：0　原点復帰 ag1:1～100 開口率(%)" }
                }
            });

            // Absolute pulse position of the bright-field diaphragm. Only Japanese texts are
            // assigned, and the query row starts with 0 while the move row starts with 1.
            cl.Add(new ICMCommand()
            {
                Name = "BFIRIS_MOVE",
                Title_JP = "明視野照明操作　パルス指定移動",
                Title_EN = "Bright Field Opeartion  　Move pulse positon",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="現在のパルス位置を取得する",Comment_JP="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する",Comment_JP=""}
                }
            });

            // Relative pulse move of the bright-field diaphragm, with one set row and only
            // Japanese texts.
            cl.Add(new ICMCommand()
            {
                Name = "BFIRIS_MOVE+",
                Title_JP = "明視野照明操作　パルス相対移動",
                Title_EN = "Bright Field Opeartion  　Move　relative pulse ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="相対パルス移動する",Comment_JP=""}
                }
            });

            // Bright-field diaphragm speed. Both rows use channel 1, and the set row takes a value
            // from 0 (slow) to 3 (fast).
            cl.Add(new ICMCommand()
            {
                Name = "BFIRIS_SPEED",
                Title_JP = "明視野照明操作　移動速度",
                Title_EN = "Bright Field Opeartion  　Speed",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="移動速度を取得する",Comment_JP="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="移動速度を設定する",Comment_JP="ag1:速度0(低速)-3(高速)"}
                }
            });

            // Bright-field diaphragm sensor state, read with "1,?".
            cl.Add(new ICMCommand()
            {
                Name = "BFIRIS_SENSOR",
                Title_JP = "明視野照明操作　センサー",
                Title_EN = "Bright Field Opeartion  　SENSOR",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="センサ状態を読み出す",Comment_JP="" },
                }
            });

            // Bright-field diaphragm excitation. The read row returns the OFF setting and the set
            // row takes 0 for ON and 1 for OFF.
            cl.Add(new ICMCommand()
            {
                Name = "BFIRIS_COFF",
                Title_JP = "明視野照明操作　励磁",
                Title_EN = "Bright Field Opeartion  　Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="励磁OFF設定を取得する",Comment_JP="" },
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="励磁をON-OFFする",Comment_JP="ag1:ON 0, OFF 1" }
                }
            });

            // Laser shutter. Unlike most queries here, the read row "<ch>,?" takes a channel, 1 to
            // 3, so each laser is asked separately. ag1=0 closes the shutter and ag1=1 opens it.
            cl.Add(new ICMCommand()
            {
                Name = "BC_SH",
                Title_JP = "レーザー操作　シャッター",
                Title_EN = "Bright Field Opeartion  　Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="シャッタの状態を取得する",Comment_JP="ch：レーザーCH 1,2,3  ,ag1：0-CLOSE,1-OPEN" },
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="シャッタを開く閉じる",Comment_JP="ch：LaserCH 1,2,3  ,ag1：0-CLOSE,1-OPEN"}
                }
            });

            // Laser power. The read state has three values: 0 off, 1 ready (warming), 2 on and
            // usable. The set row's note lists only 0 (off) and 2 (on), so 1 appears as a reported
            // state, not as a value to send.
            cl.Add(new ICMCommand()
            {
                Name = "BC_POWER",
                Title_JP = "レーザー操作　電源",
                Title_EN = "Bright Field Opeartion  　Power",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="レザー電源状態を取得する",Comment_JP="ch：レーザーCH 1,2,3  ,ag1：0‥電源 OFF,1‥READY中,2‥電源ON使用可能" },
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="レーザー電源をON/OFFする",Comment_JP="ch：LaserCH 1,2,3  ,ag1：0‥電源 OFF,2‥電源ON"}
                }
            });

            // Laser output power per channel, 1 to 3. ag1 runs from 0 to 100 percent in 1 percent
            // steps, so "2,75" sets channel 2 to 75 percent.
            cl.Add(new ICMCommand()
            {
                Name = "BC_INTENSITY",
                Title_JP = "レーザー操作　レーザーPower",
                Title_EN = "Bright Field Opeartion  　PowerBalance",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="レザーパワーを取得する",Comment_JP="ch：レーザーCH 1,2,3" },
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="レーザーパワーを設定する",Comment_JP="ch：LaserCH 1,2,3  ,ag1：0～100% 1%単位"}
                }
            });

            // Laser alarm and stability check per channel. The reply has the form
            // "ALARM:X,STABLE:Y", where X=1 flags an alarm and Y=1 means stable. For example,
            // "ALARM:0,STABLE:1" reads as no alarm and stable.
            cl.Add(new ICMCommand()
            {
                Name = "BC_CHECK",
                Title_JP = "レーザー操作　アラーム",
                Title_EN = "Bright Field Opeartion  　Alarm",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="Alarm, Stable信号を取得する",Comment_JP="ch：LaserCH 1,2,3  ,返値：「ALARM:X,STABLE:Y」X: 1=アラーム状態,Y: 1=ステーブル" }
                }
            });

            // Laser monitor query with the same row texts as BC_CHECK: per-channel read and the
            // same ALARM/STABLE reply format.
            cl.Add(new ICMCommand()
            {
                Name = "BC_MONITOR",
                Title_JP = "レーザー操作　アラーム",
                Title_EN = "Bright Field Opeartion  　Alarm",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="Alarm, Stable信号を取得する",Comment_JP="ch：LaserCH 1,2,3  ,返値：「ALARM:X,STABLE:Y」X: 1=アラーム状態,Y: 1=ステーブル" }
                }
            });

            // Another BC_MONITOR entry whose fields match the preceding one. It is appended as a
            // separate list element.
            cl.Add(new ICMCommand()
            {
                Name = "BC_MONITOR",
                Title_JP = "レーザー操作　アラーム",
                Title_EN = "Bright Field Opeartion  　Alarm",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="Alarm, Stable信号を取得する",Comment_JP="ch：LaserCH 1,2,3  ,返値：「ALARM:X,STABLE:Y」X: 1=アラーム状態,Y: 1=ステーブル" }
                }
            });

            // ND filter transmittance. The single row reads "1,?". Its note repeats the scale of
            // BFIRIS_POS: 0 for homing and 1 to 100 percent.
            cl.Add(new ICMCommand()
            {
                Name = "BCND_POS",
                Title_JP = "NDフィルタ操作　透過率",
                Title_EN = "ND Filter Opeartion  　ND",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="ND透過率を設定する",Comment_JP="ag1：0　原点復帰 ag1:1～100 開口率(%)" }
                }
            });

            // ND filter absolute pulse position. The two rows carry only Detail, a read "1,?" and
            // a move "1,<ag1>", and leave all text properties at their defaults.
            cl.Add(new ICMCommand()
            {
                Name = "BCND_MOVE",
                Title_JP = "NDフィルタ操作　パルス移動",
                Title_EN = "ND Filter Opeartion  　Move pulse position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?"},
                    new ICMCommandDetail(){Detail="1,<ag1>"}
                }
            });

            // ND filter relative pulse move. It has one row with only its Detail pattern set.
            cl.Add(new ICMCommand()
            {
                Name = "BCND_MOVE+",
                Title_JP = "NDフィルタ操作　相対パルス移動",
                Title_EN = "ND Filter Opeartion  　Relative pulse Positon",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>"}
                }
            });

            // ND filter sensor state. The reply lists OR, L+, L-, LC, S1 to S4 and AD, and each X
            // is 1 or 0 for one sensor. Here the reply format is held in Function_JP and the short
            // "read sensor state" text in Comment_JP.
            cl.Add(new ICMCommand()
            {
                Name = "BCND_SENSOR",
                Title_JP = "NDフィルタ操作　センサー",
                Title_EN = "ND Filter Opeartion  　Senseor",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Comment_JP="センサ状態を読み出す",Function_JP="返値：「OR:X,L+:X,L-:X,LC:X,S1:X,S2:X,S3:X,S4:X,AD:0」X:　各センサ状態(1/0)"}
                }
            });

            // ND filter excitation, on channel 1 for both read and set. ag1=0 keeps excitation on
            // and ag1=1 turns it off.
            cl.Add(new ICMCommand()
            {
                Name = "BCND_COFF",
                Title_JP = "NDフィルタ操作　励磁",
                Title_EN = "ND Filter Opeartion  Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="励磁OFF設定を取得する",Comment_JP="ag1：0  励磁ON,1  励磁OFF"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="励磁OFF設定を取得する",Comment_JP="ag1：0  励磁ON,1  励磁OFF"}
                }
            });

            // Spinning disk rotation speed. It is read with "1,?" and set with "1,<ag1>", where
            // ag1 is limited to 1500 to 5000 rpm by the note.
            cl.Add(new ICMCommand()
            {
                Name = "CSU_MS",
                Title_JP = "CSUスピンドルモータ操作　回転数",
                Title_EN = "CSU Motor Opeartion  Rotation Number",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="ディスク回転数を取得する"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="ディスク回転数を設定する",Comment_JP="ag1: 1500-5000rpm"}
                }
            });

            // Sets the disk rotation speed as a relative value, with one set row on channel 1 and
            // no range noted.
            cl.Add(new ICMCommand()
            {
                Name = "CSU_MS+",
                Title_JP = "CSUスピンドルモータ操作　回転数",
                Title_EN = "CSU Motor Opeartion  Rotation Number",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="ディスク回転数を相対地で設定する"}
                }
            });

            // Starts disk rotation. The Detail "1" has no "?" and no value placeholder, so the
            // command is a plain action with a fixed channel.
            cl.Add(new ICMCommand()
            {
                Name = "CSU_RUN",
                Title_JP = "CSUスピンドルモータ操作　開始",
                Title_EN = "CSU Motor Opeartion  Start",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1",Function_JP="ディスクの回転を開始する"}
                }
            });

            // Stops disk rotation. Like CSU_RUN, it takes the bare Detail "1".
            cl.Add(new ICMCommand()
            {
                Name = "CSU_STOP",
                Title_JP = "CSUスピンドルモータ操作　停止",
                Title_EN = "CSU Motor Opeartion  STOP",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1",Function_JP="ディスクの回転を停止する"}
                }
            });

            // Disk positions. ag1=0 is origin, 1 is disk 1, 2 is the bright-field light path and 3
            // is disk 2. Both rows repeat the rule that -1 is returned when off a preset or before
            // homing.
            cl.Add(new ICMCommand()
            {
                Name = "CSUDISK_POS",
                Title_JP = "CSUスピンドルモータ操作　移動",
                Title_EN = "CSU Motor Opeartion  Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="現在のディスク位置を取得する",Comment_JP="ag1：0　原点  1ディスク１位置 2ＢＦ光路位置 3ディスク2位置 既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="ディスクを移動する",Comment_JP="ag1：0　原点  1ディスク１位置 2ＢＦ光路位置 3ディスク2位置 既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す"}
                }
            });

            // Absolute pulse position of the disk drive, read and set on channel 1.
            cl.Add(new ICMCommand()
            {
                Name = "CSUDISK_MOVE",
                Title_JP = "CSUスピンドルモータ操作　パルス移動",
                Title_EN = "CSU Motor Opeartion  MOVE",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="現在のパルス位置を取得する"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する"}
                }
            });

            // Relative pulse move of the disk drive, with a single set row.
            cl.Add(new ICMCommand()
            {
                Name = "CSUDISK_MOVE+",
                Title_JP = "CSUスピンドルモータ操作　相対パルス移動",
                Title_EN = "CSU Motor Opeartion 　Relative MOVE",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                { 
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="相対パルス指定位置へ移動する"}
                }
            });

            // Disk drive speed. Both rows use channel 1 and the 0 (slow) to 3 (fast) scale.
            cl.Add(new ICMCommand()
            {
                Name = "CSUDISK_SPEED",
                Title_JP = "CSUスピンドルモータ操作　スピード",
                Title_EN = "CSU Motor Opeartion  SPEED",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="移動速度を取得する",Comment_JP="ag1:速度0(低速)-3(高速)"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="移動速度を設定する",Comment_JP="ag1:速度0(低速)-3(高速)"}
                }
            });

            // Teaches the current disk position under ag1 (0 origin, 1 disk 1, 2 bright-field
            // path, 3 disk 2). The note says saving is done by SYS_SAVEMEM, so a taught value must
            // be followed by SYS_SAVEMEM to be stored.
            cl.Add(new ICMCommand()
            {
                Name = "CSUDISK_TEACHPOS",
                Title_JP = "CSUスピンドルモータ操作　ティーチング",
                Title_EN = "CSU Motor Opeartion 　Teaching",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="現在位置をティーチング",Comment_JP="ag1：0　原点  1ディスク１位置 2ＢＦ光路位置 3ディスク2位置   保存実行はSYS_SAVEMEM"},
                }
            });

            // Disk drive sensor state, with the same OR/L+/L-/LC/S1-S4/AD reply form as
            // BCND_SENSOR. Here the reply text sits in Comment_JP.
            cl.Add(new ICMCommand()
            {
                Name = "CSUDISK_SENSOR",
                Title_JP = "CSUスピンドルモータ操作　センサー",
                Title_EN = "CSU Motor Opeartion 　Sensor",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="センサ状態を読み出す",Comment_JP="返値：「OR:X,L+:X,L-:X,LC:X,S1:X,S2:X,S3:X,S4:X,AD:0」X:　各センサ状態(1/0)"}
                }
            });

            // Disk drive excitation. ag1=0 keeps excitation on and ag1=1 turns it off, for both
            // the read and the set row.
            cl.Add(new ICMCommand()
            {
                Name = "CSUDISK_COFF",
                Title_JP = "CSUスピンドルモータ操作　励磁",
                Title_EN = "CSU Motor Opeartion 　Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="励磁を状態を読み出す",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="励磁をONOFFする",Comment_JP="ag1：0 励磁ON 1励磁OFF"}
                }
            });

            // Filter wheel presets. ag1=0 homes the wheel and ag1 from 1 to 6 selects a wheel
            // position. The read row also notes the -1 answer off a preset or before homing.
            cl.Add(new ICMCommand()
            {
                Name = "FW_POS",
                Title_JP = "フィルタホイール操作　移動",
                Title_EN = "Filter Wheel Opeartion  Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="既定位置を取得する",Comment_JP="ag1：0　原点復帰1～6　FW位置 既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="既定位置へ移動する",Comment_JP="ag1：0　原点復帰1～6 "}
                }
            });

            // Absolute pulse position of the filter wheel, read and set on channel 1.
            cl.Add(new ICMCommand()
            {
                Name = "FW_MOVE",
                Title_JP = "フィルタホイール操作　パルス移動",
                Title_EN = "Filter Wheel Opeartion  MOVE",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="現在のパルス位置を取得する"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する"}
                }
            });

            // Relative pulse move of the filter wheel, with one set row.
            cl.Add(new ICMCommand()
            {
                Name = "FW_MOVE+",
                Title_JP = "フィルタホイール操作　相対パルス移動",
                Title_EN = "Filter Wheel Opeartion 　Relative MOVE",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="相対パルス指定位置へ移動する"}
                }
            });

            // Filter wheel speed on the 0 to 3 scale, read and set on channel 1.
            cl.Add(new ICMCommand()
            {
                Name = "FW_SPEED",
                Title_JP = "フィルタホイール操作　スピード",
                Title_EN = "Filter Wheel Opeartion  SPEED",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="移動速度を取得する",Comment_JP="ag1:速度0(低速)-3(高速)"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="移動速度を設定する",Comment_JP="ag1:速度0(低速)-3(高速)"}
                }
            });

            // Teaches the current filter wheel position under ag1. The note text matches
            // CSUDISK_TEACHPOS word for word, including the rule that storing takes SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "FW_TEACHPOS",
                Title_JP = "フィルタホイール操作　ティーチング",
                Title_EN = "Filter Wheel Opeartion 　Teaching",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="現在位置をティーチング",Comment_JP="ag1：0　原点  1ディスク１位置 2ＢＦ光路位置 3ディスク2位置   保存実行はSYS_SAVEMEM"},
                }
            });

            // Filter wheel sensor state. Besides the 1/0 sensor flags, the note names Y as an
            // address value.
            cl.Add(new ICMCommand()
            {
                Name = "FW_SENSOR",
                Title_JP = "フィルタホイール操作　センサー",
                Title_EN = "Filter Wheel Opeartion 　Sensor",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="センサ状態を読み出す",Comment_JP="返値：「OR:X,L+:X,L-:X,LC:X,S1:X,S2:X,S3:X,S4:X,AD:0」X:　各センサ状態(1/0)　Y:　アドレス値"}
                }
            });

            // Filter wheel excitation. ag1=0 keeps excitation on and ag1=1 turns it off.
            cl.Add(new ICMCommand()
            {
                Name = "FW_COFF",
                Title_JP = "フィルタホイール操作　励磁",
                Title_EN = "Filter Wheel Opeartion 　Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="励磁を状態を読み出す",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="励磁をONOFFする",Comment_JP="ag1：0 励磁ON 1励磁OFF"}
                }
            });

            // Filter wheel version query, with a single "0,?" row.
            cl.Add(new ICMCommand()
            {
                Name = "FW_VER",
                Title_JP = "フィルタホイール操作　バージョン",
                Title_EN = "Filter Wheel Opeartion 　Version",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="バージョン問い合わせ" },
                }
            });

            // Port switch presets. The read row takes a channel: on channel 1, ag1 selects 0
            // homing, 1 camera 1 path, 2 camera 2 path; on channel 2, it selects 0 homing, 1
            // confocal path, 2 bypass path. The two literal pieces are joined with "+" and no line
            // break, so the note shows as one line.
            cl.Add(new ICMCommand()
            {
                Name = "PT_POS",
                Title_JP = "ポート切り替えモータ操作　移動",
                Title_EN = "Port Change Opeartion  Position",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="既定位置を取得する",Comment_JP="ch: 1 ag1：0　原点復帰 1 カメラ1光路 2 カメラ2光路 , "
                       +" ch: 2 ag1：0　原点復帰 1 共焦点光路 2 バイパス光路 既定位置にない場合、-1を返す 原点復帰前も同様に、-1を返す"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="既定位置へ移動する",Comment_JP="ag1：0　原点復帰1～6 "}
                }
            });

            // Absolute pulse position of the port switch, read and set on channel 1.
            cl.Add(new ICMCommand()
            {
                Name = "PT_MOVE",
                Title_JP = "ポート切り替えモータ操作　パルス移動",
                Title_EN = "Port Change Opeartion  MOVE",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="現在のパルス位置を取得する"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="パルス指定位置へ移動する"}
                }
            });

            // Relative pulse move of the port switch, with one set row.
            cl.Add(new ICMCommand()
            {
                Name = "PT_MOVE+",
                Title_JP = "ポート切り替えモータ操作　相対パルス移動",
                Title_EN = "Port Change Opeartion 　Relative MOVE",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="相対パルス指定位置へ移動する"}
                }
            });

            // Port switch speed, 0 (slow) to 3 (fast), on channel 1.
            cl.Add(new ICMCommand()
            {
                Name = "PT_SPEED",
                Title_JP = "ポート切り替えモータ操作　スピード",
                Title_EN = "Port Change Opeartion  SPEED",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="移動速度を取得する",Comment_JP="ag1:速度0(低速)-3(高速)"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="移動速度を設定する",Comment_JP="ag1:速度0(低速)-3(高速)"}
                }
            });

            // Teaches the current port switch position. It takes <ch> and uses the same
            // per-channel path codes as PT_POS, so "2,1" would store the current position as the
            // confocal path.
            cl.Add(new ICMCommand()
            {
                Name = "PT_TEACHPOS",
                Title_JP = "ポート切り替えモータ操作　ティーチング",
                Title_EN = "Port Change Opeartion 　Teaching",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="現在位置をティーチング",Comment_JP="ch: 1 ag1：0　原点復帰 1 カメラ1光路 2 カメラ2光路 , " +" ch: 2 ag1：0　原点復帰 1 共焦点光路 2 バイパス光路 "},
                }
            });

            // Port switch sensor state. The note carries the same reply format and address value
            // mention as FW_SENSOR.
            cl.Add(new ICMCommand()
            {
                Name = "PT_SENSOR",
                Title_JP = "ポート切り替えモータ操作　センサー",
                Title_EN = "Port Change Opeartion Opeartion 　Sensor",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="センサ状態を読み出す",Comment_JP="返値：「OR:X,L+:X,L-:X,LC:X,S1:X,S2:X,S3:X,S4:X,AD:0」X:　各センサ状態(1/0)　Y:　アドレス値"}
                }
            });

            // Port switch excitation. ag1=0 keeps excitation on and ag1=1 turns it off.
            cl.Add(new ICMCommand()
            {
                Name = "PT_COFF",
                Title_JP = "ポート切り替えモータ操作　励磁",
                Title_EN = "Port Change Opeartion 　Excitation",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="励磁を状態を読み出す",Comment_JP="ag1：0 励磁ON 1励磁OFF"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="励磁をONOFFする",Comment_JP="ag1：0 励磁ON 1励磁OFF"}
                }
            });

            // Port switch version query, with two rows: channel 1 asks Slave6 and channel 2 asks
            // Slave8.
            cl.Add(new ICMCommand()
            {
                Name = "PT_VER",
                Title_JP = "ポート切り替えモータ操作　バージョン",
                Title_EN = "Port Change Opeartion 　Version",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="Slave6へバージョン問い合わせ" },
                    new ICMCommandDetail(){Detail="2,?",Function_JP="Slave8へバージョン問い合わせ" },
                }
            });

            // Temperature control cycle time for the DA outputs. From here on most entries set no
            // Title_EN, so it stays at the ICMCommand default. The note says one value applies to
            // all DACs and ranges from 0 to 60000 ms, at most one minute.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DACYCLE",
                Title_JP = "温調操作　DA温度制御周期時間",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="DA温度制御周期時間を取得する",Comment_JP="動作は、全DAC共通で行なう"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="DA温度制御周期時間を設定する",Comment_JP="動作は、全DAC共通で行なう ag1：0-60000[ms]"}
                }
            });

            // Turns DA temperature control on or off per channel. The channels are 1 objective
            // lens, 2 preheat, 3 upper heater, 4 lower heater and 5 glass heater. ag1 is 0 for OFF
            // and 1 for ON, so "3,1" enables the upper heater loop.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DACTRLON",
                Title_JP = "温調操作　DA温度制御のON/OFF",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DA温度制御のON/OFFを取得する",Comment_JP="ch:1-対物レンズ,2-予熱,3-上段ヒーター,4-下段ヒーター,5-ガラスヒーター ag1： 0 OFF,1 ON"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA温度制御のON/OFFを設定する",Comment_JP="ch:1-対物レンズ,2-予熱,3-上段ヒーター,4-下段ヒーター,5-ガラスヒーター ag1： 0 OFF,1 ON"}
                }
            });

            // DA target temperature per channel 1 to 5, with the same channel map as TC_DACTRLON.
            // The set row accepts 0.0 to 50.0, so fractional values such as "1,37.5" fit the
            // pattern.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DATRGTTEMP",
                Title_JP = "DAターゲット温度",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DAターゲット温度設定値を取得する",Comment_JP="ch:1-対物レンズ,2-予熱,3-上段ヒーター,4-下段ヒーター,5-ガラスヒーター "},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DAターゲット温度を設定する",Comment_JP="ch:1-対物レンズ,2-予熱,3-上段ヒーター,4-下段ヒーター,5-ガラスヒーター ag1： 0.0-50.0"}
                }
            });

            // Reference temperature channel for DA control. ag1 runs from 1 to 14, the same span
            // of sensor channels that TC_CURRTEMP reads.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DAREFTMC",
                Title_JP = "DAリファレンス温度CH",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="DAリファレンス温度CHを取得する",Comment_JP="ch:1-対物レンズ,2-予熱,3-上段ヒーター,4-下段ヒーター,5-ガラスヒーター "},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DAリファレンス温度CHを設定する",Comment_JP="ch:1-対物レンズ,2-予熱,3-上段ヒーター,4-下段ヒーター,5-ガラスヒーター ag1： 1-14"}
                }
            });

            // P parameter of the DA PID loop. The query row uses 0 and the set row takes a
            // channel, and no value range is noted.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DAPARAMP",
                Title_JP = "DA PID制御P",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="DA PID制御Pパラメータを取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA PID制御Pパラメータを設定する"}
                }
            });

            cl.Add(new ICMCommand()
            {
                Name = "TC_DAPARAMI",
                Title_JP = "DA PID制御I",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DA PID制御Iパラメータを取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA PID制御Iパラメータを設定する"}
                }
            });

            // D parameter of the DA PID loop, read and set per channel.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DAPARAMD",
                Title_JP = "DA PID制御D",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DA PID制御Dパラメータを取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA PID制御Dパラメータを設定する"}
                }
            });

            // Maximum DA output voltage, read and set per channel. No range is noted in this
            // entry.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DAMAXVOLT",
                Title_JP = "DA最大電圧出力値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DA最大電圧出力値を取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA最大電圧出力値を設定する"}
                }
            });

            // A second TC_DAMAXVOLT entry whose fields match the one before, appended as its own
            // element.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DAMAXVOLT",
                Title_JP = "DA最大電圧出力値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DA最大電圧出力値を取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA最大電圧出力値を設定する"}
                }
            });

            // Control cycle time for the SSR outputs. The row texts repeat the DA cycle wording,
            // including the 0 to 60000 ms range.
            cl.Add(new ICMCommand()
            {
                Name = "TC_SSCYCLE",
                Title_JP = "温調操作　SSR温度制御周期時間",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="DA温度制御周期時間を取得する",Comment_JP="動作は、全DAC共通で行なう"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="DA温度制御周期時間を設定する",Comment_JP="動作は、全DAC共通で行なう ag1：0-60000[ms]"}
                }
            });

            // Turns SSR temperature control on or off. Channel 1 is the interior temperature
            // control, and ag1 is 0 for OFF and 1 for ON.
            cl.Add(new ICMCommand()
            {
                Name = "TC_SSCTRLON",
                Title_JP = "温調操作　SSR温度制御のON/OFF",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="SSR温度制御のON/OFFを取得する",Comment_JP="ch:1 機内温調 ag1： 0 OFF,1 ON"},
                    new ICMCommandDetail(){Detail="1,<ag1>",Function_JP="SSR温度制御のON/OFFを設定する",Comment_JP="ch:1 機内温調 ag1： 0 OFF,1 ON"}
                }
            });

            // SSR target temperature for channel 1, the interior temperature control. The read row
            // fixes channel 1 and the set row takes <ch>.
            cl.Add(new ICMCommand()
            {
                Name = "TC_SSTRGTTEMP",
                Title_JP = "SSRターゲット温度",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="1,?",Function_JP="SSRターゲット温度設定値を取得する",Comment_JP="ch:1- 機内温調"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="SSRターゲット温度を設定する",Comment_JP="ch:1- 機内温調"}
                }
            });

            // Reference temperature channel for SSR control, read with "0,?" and set per channel.
            // The Japanese title uses the DA wording.
            cl.Add(new ICMCommand()
            {
                Name = "TC_SSREFTMC",
                Title_JP = "DAリファレンス温度CH",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="SSRリファレンス温度CHを取得する",Comment_JP="ch:1- 機内温調"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="SSRリファレンス温度CHを設定する",Comment_JP="ch:1- 機内温調"}
                }
            });

            // P parameter of the SSR PID loop. The query uses 0 and the set row takes a channel.
            cl.Add(new ICMCommand()
            {
                Name = "TC_SSPARAMP",
                Title_JP = "SSR PID制御P",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="SSR PID制御Pパラメータを取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="SSR PID制御Pパラメータを設定する"}
                }
            });

            cl.Add(new ICMCommand()
            {
                Name = "TC_SSPARAMI",
                Title_JP = "SSR PID制御I",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="SSR PID制御Iパラメータを取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="SSR PID制御Iパラメータを設定する"}
                }
            });

            // D parameter of the SSR PID loop, read and set per channel.
            cl.Add(new ICMCommand()
            {
                Name = "TC_SSPARAMD",
                Title_JP = "SSR PID制御D",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="SSR PID制御Dパラメータを取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="SSR PID制御Dパラメータを設定する"}
                }
            });

            // A third TC_DAMAXVOLT entry with the same fields as the two earlier ones.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DAMAXVOLT",
                Title_JP = "DA最大電圧出力値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DA最大電圧出力値を取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA最大電圧出力値を設定する"}
                }
            });

            // Maximum SSR output voltage, 0.0 to 11.5 mV. The read pattern writes the channel
            // placeholder as "<CH>" in capitals.
            cl.Add(new ICMCommand()
            {
                Name = "TC_SSMAXVOLT",
                Title_JP = "SSR最大電圧出力値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<CH>,?",Function_JP="SSR最大電圧出力値を取得する",Comment_JP="ag1：0.0 – 11.5[mV]"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="SSR最大電圧出力値を設定する",Comment_JP="ag1：0.0 – 11.5[mV]"}
                }
            });

            // Current temperature per sensor channel. The note maps channels 1 to 6 to the
            // objective lenses, 7 in-dish, 8 preheat, 9 upper, 10 lower, 11 glass heater or left
            // of a three-dish holder, 12 camera room, 13 Z motor and 14 right of a three-dish
            // holder or spare.
            cl.Add(new ICMCommand()
            {
                Name = "TC_CURRTEMP",
                Title_JP = "現在の温度",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<CH>,?",Function_JP="現在の温度を取得する",Comment_JP="ch1-6=対物レンズ,7InDish,8予熱,9上段,10下段,11,ガラスヒーターまたは3Dish左,12CameraRoom,13ZMoter,14-3Dish右または予備"}
                }
            });

            // Current temperature from the second temperature board, channels 1 to 14. The Name
            // carries a "PEER:" prefix in front of TC_CURRTEMP, so it is a distinct string from
            // the entry above.
            cl.Add(new ICMCommand()
            {
                Name = "PEER:TC_CURRTEMP",
                Title_JP = "セカンドの温調ボードの現在の温度",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<CH>,?",Function_JP="現在の温度を取得する",Comment_JP="ch1-14"}
                }
            });

            // Alarm temperature per channel 1 to 14, read and set.
            cl.Add(new ICMCommand()
            {
                Name = "TC_ALMTEMP",
                Title_JP = "アラーム温度",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<CH>,?",Function_JP="アラーム温度を取得する",Comment_JP="ch1-14"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="アラーム温度を設定する",Comment_JP="ch1-14"}
                }
            });

            // DA control mode, on fixed channel 0. The set note allows ag1 of 0 or 2 and says only
            // temperature board revision 2 or later accepts it; earlier revisions return an error.
            cl.Add(new ICMCommand()
            {
                Name = "TC_DAMODE",
                Title_JP = "DA制御モード",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="DA 制御モードを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="DA 制御モードを設定する",Comment_JP="ag1： 0または2 ※ このコマンドはCV1000温調基板Rev2以降のみ受理される Rev1以前は エラーを返す"}
                }
            });

            // Saves the temperature board's current settings to its non-volatile memory. The bare
            // Detail "0" makes it a plain action.
            cl.Add(new ICMCommand()
            {
                Name = "TC_SAVE_MEM",
                Title_JP = "温調ボード設定保存",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0",Function_JP="温調ボードに対する現在の設定内容を不揮発メモリに保存する"},
                }
            });

            // DA output control per channel 1 to 5. ON is ag1=2, not 1, and OFF is 0.
            cl.Add(new ICMCommand()
            {
                Name = "TCDA_CTRLON",
                Title_JP = "DA制御モード",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DA 制御モードを取得する",Comment_JP="ch1-5"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA 制御モードを設定する",Comment_JP="ag1： 0-OFF 2-ON"},
                }
            });

            // Raw DAC value per channel 1 to 5. The range 0 to 0x0FFF is 0 to 4095, the span of a
            // 12-bit value.
            cl.Add(new ICMCommand()
            {
                Name = "TCDA_DATA",
                Title_JP = "DAＣの値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DAＣの設定値を取得する",Comment_JP="ch1-5"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DAＣの値を設定する",Comment_JP="ch1-5,ag1：0-0x0FFF"}
                }
            });

            // DAC output in millivolts per channel 1 to 5. The set range is 0.0 to 11.5, the same
            // ceiling TC_SSMAXVOLT gives.
            cl.Add(new ICMCommand()
            {
                Name = "TCDA_VOLT",
                Title_JP = "DAＣの値[mv]",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DAＣの設定値[mv]を取得する",Comment_JP="ch1-5"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DAＣの値[mv]を設定する",Comment_JP="ch1-5,ag1：0.0-11.5"}
                }
            });

            // Raw ADC reading, read-only. The valid channels are 100, 200 to 207 and 211 to 217,
            // sixteen channel numbers in all.
            cl.Add(new ICMCommand()
            {
                Name = "TCAD_DATA",
                Title_JP = "ADＣの値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="ADＣの値を取得する",Comment_JP="ch：100,200-207,211-217"}
                }
            });

            // ADC reading in voltage units, over the same sixteen channels as TCAD_DATA.
            cl.Add(new ICMCommand()
            {
                Name = "TCAD_VOLT",
                Title_JP = "ADＣの値[mv]",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="ADＣの値[nv]を取得する",Comment_JP="ch：100,200-207,211-217"}
                }
            });

            // SSR output control per channel 1 to 2. Here ON is ag1=1, unlike TCDA_CTRLON where ON
            // is 2.
            cl.Add(new ICMCommand()
            {
                Name = "TCSS_CTRLON",
                Title_JP = "SSR制御モード",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="SSR 制御モードを取得する",Comment_JP="ch1-2"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="SSR 制御モードを設定する",Comment_JP="ag1： 0-OFF 1-ON"},
                }
            });

            // SSR output bit per channel 1 to 2. The set value is only 0 or 1.
            cl.Add(new ICMCommand()
            {
                Name = "TCSS_BIT",
                Title_JP = "SSRの値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="SSRの値を取得する",Comment_JP="ch1-2"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="SSRの値を設定する",Comment_JP="ag1： 0,1"},
                }
            });

            // Temperature board version query, with a single "0,?" row.
            cl.Add(new ICMCommand()
            {
                Name = "TC_VER",
                Title_JP = "SSRの値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="バージョン問い合わせ"}
                }
            });


            // Stage incubator CO2 control cycle time. It is read and set on fixed channel 0, with
            // ag1 from 0 to 60000 ms.
            cl.Add(new ICMCommand()
            {
                Name = "SI_CO2CYCLE",
                Title_JP = "ステージインキュベータ操作 CO2濃度制御周期時間",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="CO2濃度制御周期時間を取得する",Comment_JP="ch1-2"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="CO2濃度制御周期時間を設定する",Comment_JP="ag1：0-60000[ms]"},
                }
            });

            // Turns incubator CO2 concentration control on or off. ag1 is 0 for OFF and 1 for ON.
            cl.Add(new ICMCommand()
            {
                Name = "SI_CO2CTRLON",
                Title_JP = "ステージインキュベータ操作 CO2濃度制御のON/OFF",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="CO2濃度制御のON/OFFを取得する",Comment_JP="ag1：0-OFF,1-ON"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="CO2濃度制御のON/OFFを設定する",Comment_JP="ag1：0-OFF,1-ON"}
                }
            });

            // Target CO2 concentration. The set range is 0.0 to 9.9 percent, one decimal place, so
            // "0,5.0" asks for 5 percent.
            cl.Add(new ICMCommand()
            {
                Name = "SI_CO2TRGT",
                Title_JP = "ステージインキュベータ操作 ターゲットCO2濃度",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ターゲットCO2濃度を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="ターゲットCO2濃度を設定する",Comment_JP="ag1：0.0 – 9.9[%]"},
                }
            });

            // Current CO2 concentration, with a single read row.
            cl.Add(new ICMCommand()
            {
                Name = "SI_CURRCO2",
                Title_JP = "ステージインキュベータ操作 現在のCO2濃度を取得する",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="現在のCO2濃度を取得する"}
                }
            });

            // P parameter of the CO2 PID loop. The Japanese strings spell PID and P in full-width
            // letters.
            cl.Add(new ICMCommand()
            {
                Name = "SI_CO2PARAMP",
                Title_JP = "ステージインキュベータ操作 ＰＩＤ制御Ｐパラメータ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ＰＩＤ制御Ｐパラメータを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="ＰＩＤ制御Ｐパラメータを設定する"}
                }
            });

            cl.Add(new ICMCommand()
            {
                Name = "SI_CO2PARAMI",
                Title_JP = "ステージインキュベータ操作 ＰＩＤ制御Iパラメータ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ＰＩＤ制御Iパラメータを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="ＰＩＤ制御Iパラメータを設定する"}
                }
            });

            // D parameter of the CO2 PID loop, read and set on channel 0.
            cl.Add(new ICMCommand()
            {
                Name = "SI_CO2PARAMD",
                Title_JP = "ステージインキュベータ操作 ＰＩＤ制御Dパラメータ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ＰＩＤ制御Dパラメータを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="ＰＩＤ制御Dパラメータを設定する"}
                }
            });

            // Gas flow setting for the incubator, read and set on channel 0, with no range noted.
            cl.Add(new ICMCommand()
            {
                Name = "SI_MFCTRGT",
                Title_JP = "ステージインキュベータ操作 ガス流量",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ガス流量設定値を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="ガス流量を設定する"}
                }
            });

            // Incubator pump on/off. ag1 is 0 for OFF and 1 for ON.
            cl.Add(new ICMCommand()
            {
                Name = "SI_PUMPON",
                Title_JP = "ステージインキュベータ操作 ポンプのON/OFF",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ポンプのON/OFFを取得する",Comment_JP="ag1：0-OFF,1-ON"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="ポンプのON/OFFを設定する",Comment_JP="ag1：0-OFF,1-ON"}
                }
            });

            // Incubator DA control on/off for channels 1 and 2, with ag1 as 0 for OFF and 1 for
            // ON.
            cl.Add(new ICMCommand()
            {
                Name = "SIDA_CTRLON",
                Title_JP = "ステージインキュベータ操作 DA制御のON/OFF",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DA制御のON/OFFを取得する",Comment_JP="ch=1,2  ag1：0-OFF,1-ON"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DA制御のON/OFFFを設定する",Comment_JP="ch=1,2  ag1：0-OFF,1-ON"}
                }
            });

            // Incubator raw DAC value. The note gives channels 1 and 2 and a range of 0 to 0xFFF,
            // that is 0 to 4095.
            cl.Add(new ICMCommand()
            {
                Name = "SIDA_DATA",
                Title_JP = "ステージインキュベータ操作 DAＣの値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DAＣの値を取得する",Comment_JP="ch=1,2  ag1：0-0xFFF"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="DAＣの値を設定する",Comment_JP="ch=1,2  ag1：0-0xFFF"}
                }
            });

            // Incubator DAC output in millivolts. The note gives channels 1 and 2 and a range of 0
            // to 4095.
            cl.Add(new ICMCommand()
            {
                Name = "SIDA_VOLT",
                Title_JP = "ステージインキュベータ操作 DAＣの値[mv]",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DAＣの値[mv]を取得する",Comment_JP="ch=1,2  ag1：0-4095"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="DAＣの値[mv]を設定する",Comment_JP="ch=1,2  ag1：0-4095"}
                }
            });

            // Incubator raw ADC reading on channel 100 or 101, read-only.
            cl.Add(new ICMCommand()
            {
                Name = "SIAD_DATA",
                Title_JP = "ステージインキュベータ操作 ADＣの値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="ADＣの値を取得する",Comment_JP="ch=100,101 "}
                }
            });

            // Incubator ADC reading in millivolts on channel 100 or 101, read-only.
            cl.Add(new ICMCommand()
            {
                Name = "SIAD_VOLT",
                Title_JP = "ステージインキュベータ操作 ADＣの値[mv]",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="ADＣの値[mv]を取得する",Comment_JP="ch=100,101 "}
                }
            });

            // Runs an autofocus pass. Its only row takes ag1 as the upper limit of the search
            // range.
            cl.Add(new ICMCommand()
            {
                Name = "AF_EXECMODE2",
                Title_JP = "AF操作　実行",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="信号の大きさを取得する",Comment_JP="ag1:サーチ範囲　上限"}
                }
            });

            // Autofocus result: the Z motor pulse value of the ch-th detected peak. ch runs from 0
            // to 10, eleven peak slots.
            cl.Add(new ICMCommand()
            {
                Name = "AF_GETRESULT",
                Title_JP = "AF操作",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="ch番目のピークのZモーターをパルス値として取得する",Comment_JP="ch:0-10"}
                }
            });

            // Autofocus result: the signal size of the ch-th peak. It uses the same 0 to 10 index,
            // so the same ch here and in AF_GETRESULT describes one peak.
            cl.Add(new ICMCommand()
            {
                Name = "AF_GETRESULTI",
                Title_JP = "AF操作",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="ch番目のピークの信号の大きさを取得する",Comment_JP="ch:0-10"}
                }
            });

            // Autofocus gain, read and set on channel 0.
            cl.Add(new ICMCommand()
            {
                Name = "AF_GAIN",
                Title_JP = "AF操作　ゲイン",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ゲインを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="ゲインを設定する"}
                }
            });

            // Autofocus recording region, read and set on channel 0.
            cl.Add(new ICMCommand()
            {
                Name = "AF_RECTHRESH",
                Title_JP = "AF操作　記録領域",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="記録領域を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="記録領域を設定する"}
                }
            });

            // Carries the same AF_RECTHRESH Name as the entry before but with threshold titles and
            // texts. It is added as a separate element.
            cl.Add(new ICMCommand()
            {
                Name = "AF_RECTHRESH",
                Title_JP = "AF操作　閾値設定",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="閾値を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="閾値を設定する"}
                }
            });

            // Autofocus peak detection setting, read and set on channel 0.
            cl.Add(new ICMCommand()
            {
                Name = "AF_PEAKNUM",
                Title_JP = "AF操作　ピーク検出",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="ピーク検出を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="ピーク検出を設定する"}
                }
            });

            // First autofocus averaging parameter, read and set on channel 0.
            cl.Add(new ICMCommand()
            {
                Name = "AF_AVRGNUM1",
                Title_JP = "AF操作　平均化パラメーター1",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="平均化パラメーター1を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="平均化パラメーター1を設定する"}
                }
            });

            // Second autofocus averaging parameter, read and set on channel 0.
            cl.Add(new ICMCommand()
            {
                Name = "AF_AVRGNUM2",
                Title_JP = "AF操作　平均化パラメーター2",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="平均化パラメーター2を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="平均化パラメーター2を設定する"}
                }
            });

            // Autofocus offset, read and set on channel 0.
            cl.Add(new ICMCommand()
            {
                Name = "AF_OBSOFFSET",
                Title_JP = "AF操作　オフセット",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="オフセットを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="オフセットを設定する"}
                }
            });

            // Autofocus shutter. Both the returned value and ag1 use 0 for closed and 1 for open,
            // the opposite polarity from the excitation commands.
            cl.Add(new ICMCommand()
            {
                Name = "AF_SH",
                Title_JP = "AF操作　シャッター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="シャッターの状態を取得する",Comment_JP="返値 0:閉じる　1:開く"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="シャッターの状態を設定する",Comment_JP="ag1 0:閉じる　1:開く"}
                }
            });

            // Autofocus unit version query, with a single "0,?" row.
            cl.Add(new ICMCommand()
            {
                Name = "AF_REV",
                Title_JP = "AF操作　レビジョン",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="バージョンを取得する"}
                }
            });

            // Loads the default settings, as a plain action with Detail "0".
            cl.Add(new ICMCommand()
            {
                Name = "SYS_LOADINIT",
                Title_JP = "システム設設定 デフォルト設定を読み込む",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0",Function_JP="デフォルト設定を読み込む"}
                }
            });

            // Loads settings from memory, as a plain action with Detail "0".
            cl.Add(new ICMCommand()
            {
                Name = "SYS_LOADMEM",
                Title_JP = "システム設設定 メモリーから設定を読み込む",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0",Function_JP="メモリーから設定を読み込む"}
                }
            });

            // Saves settings to memory. This is the SYS_SAVEMEM named in many notes, so setting or
            // teaching changes are stored only after this is sent.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SAVEMEM",
                Title_JP = "システム設設定 メモリーに設定を保存する",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0",Function_JP="メモリーに設定を保存する"}
                }
            });

            // Unit serial number. The set note limits ag1 to a string of at most 15 characters and
            // says storing takes SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SN",
                Title_JP = "システム設設定 本体S/N",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="本体S/Nを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="本体S/Nを設定する",Comment_JP="ag1：文字列15文字以内 保存実行はSYS_SAVEMEM"},
                }
            });

            // Unit product ID, with the same 15-character limit and SYS_SAVEMEM rule as SYS_SN.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_PRODUCTID",
                Title_JP = "システム設設定 本体ProductID",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="本体ProductIDを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="本体ProductIDを設定する",Comment_JP="ag1：文字列15文字以内 保存実行はSYS_SAVEMEM"},
                }
            });

            // Main board revision, stored as a string of up to 15 characters and saved with
            // SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_BDREV",
                Title_JP = "システム設設定 メイン基板リビジョン",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="メイン基板リビジョンを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="メイン基板リビジョンを設定する",Comment_JP="ag1：文字列15文字以内 保存実行はSYS_SAVEMEM"},
                }
            });

            // Spindle rotation speed at startup. No range is noted, and storing takes SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_INITMS",
                Title_JP = "システム設設定 起動時スピンドル回転数",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="起動時スピンドル回転数を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="起動時スピンドル回転数を設定する",Comment_JP="保存実行はSYS_SAVEMEM"},
                }
            });

            // Maximum spindle rotation speed. No range is noted, and storing takes SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_MAXMS",
                Title_JP = "システム設設定 最高スピンドル回転数",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="最高スピンドル回転数を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="最高スピンドル回転数を設定する",Comment_JP="保存実行はSYS_SAVEMEM"},
                }
            });

            // Spinning disk unit type, read and set on channel 0 and stored with SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_CSUUNITTYPE",
                Title_JP = "システム設設定 CSUユニットタイプ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="CSUユニットタイプを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="CSUユニットタイプを設定する",Comment_JP="保存実行はSYS_SAVEMEM"},
                }
            });

            // Port type per channel 1 or 2, stored with SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_PORTTYPE",
                Title_JP = "システム設設定 ポートタイプ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="ポートタイプを取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="ポートタイプを設定する",Comment_JP="ch:1,2 保存実行はSYS_SAVEMEM"},
                }
            });

            // DM name on channel 1, a string of up to 15 characters, stored with SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_DMNAME",
                Title_JP = "システム設設定 DM名",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="DM名を取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="DM名を設定する",Comment_JP="ch:1 ag1：文字列15文字以内  保存実行はSYS_SAVEMEM"},
                }
            });

            // BA names for channels 1 to 6, each a string of up to 15 characters, stored with
            // SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_BANAME",
                Title_JP = "システム設設定 BA名",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="BA名を取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="BA名を設定する",Comment_JP="ch:1-6 ag1：文字列15文字以内  保存実行はSYS_SAVEMEM"},
                }
            });

            // Autofocus unit type, read and set on channel 0 and stored with SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_AFTYPE",
                Title_JP = "システム設設定 AFユニットタイプ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="AFユニットタイプを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="AFユニットタイプを設定する",Comment_JP="保存実行はSYS_SAVEMEM"},
                }
            });

            // Bright-field illumination type, read and set on channel 0 and stored with
            // SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_BFITYPE",
                Title_JP = "システム設設定 BF照明タイプ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="BF照明タイプを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="BF照明タイプを設定する",Comment_JP="保存実行はSYS_SAVEMEM"},
                }
            });

            // Upper threshold of the bright-field power setting. ag1 is 0 to 4095, and storing
            // takes SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_BFITHRESHH",
                Title_JP = "システム設設定 BF照明パワー設定上閾値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="BF照明パワー設定上閾値を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="BF照明パワー設定上閾値を設定する",Comment_JP="ag1:0-4095 保存実行はSYS_SAVEMEM"},
                }
            });

            // Lower threshold of the bright-field power setting, with the same 0 to 4095 range.
            // Together with SYS_BFITHRESHH it bounds the power range.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_BFITHRESHL",
                Title_JP = "システム設設定 BF照明パワー設定下閾値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="BF照明パワー設定下閾値を取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="BF照明パワー設定下閾値を設定する",Comment_JP="ag1:0-4095 保存実行はSYS_SAVEMEM"},
                }
            });

            // The Name string is used exactly as written here. Whatever consumes
            // Name receives it unchanged.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_CAMERATYPE",
                Title_JP = "システム設設定 カメラタイプ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="カメラタイプを取得する",Comment_JP="ch: 1-2"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="カメラタイプを設定する",Comment_JP="ch: 1-2  保存実行はSYS_SAVEMEM"},
                }
            });

            // Camera serial number per channel 1 or 2, stored with SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_CAMERASN",
                Title_JP = "システム設設定 カメラS/N",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="カメラS/Nを取得する",Comment_JP="ch: 1-2"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="カメラS/Nを設定する",Comment_JP="ch: 1-2  保存実行はSYS_SAVEMEM"},
                }
            });

            // Laser serial number per channel 1 to 3, a string of up to 15 characters, stored with
            // SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_LASERSN",
                Title_JP = "システム設設定 レーザーS/N",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="レーザーS/Nを取得する",Comment_JP=" ch:1-3 "},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="レーザーS/Nを設定する",Comment_JP="ch: 1-3 ag1：文字列15文字以内  保存実行はSYS_SAVEMEM"},
                }
            });

            // Upper laser power threshold per channel 1 to 3. ag1 is 0 to 4095, and storing takes
            // SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_LASERTHRESHH",
                Title_JP = "システム設設定 レーザーパワー設定上閾値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="レーザーパワー設定上閾値を取得する",Comment_JP="ch:1-3"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="レーザーパワー設定上閾値を設定する",Comment_JP="ch:1-3 ag1:0-4095 保存実行はSYS_SAVEMEM"},
                }
            });

            // Lower laser power threshold per channel 1 to 3, with the same 0 to 4095 range as the
            // upper threshold.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_LASERTHRESHL",
                Title_JP = "システム設設定 レーザーパワー設定下閾値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="レーザーパワー設定下閾値を取得する",Comment_JP="ch:1-3"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="レーザーパワー設定下閾値を設定する",Comment_JP="ch:1-3 ag1:0-4095 保存実行はSYS_SAVEMEM"},
                }
            });

            // Whether each motor is present, for motor channels 1 to 12. The read row's Detail is
            // "<ch,?" and the set row starts with 0.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_MOTOREXIST",
                Title_JP = "システム設設定 モータ有無",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch,?",Function_JP="モータ有無を取得する",Comment_JP="ch:1-12"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="モータ有無を設定する",Comment_JP="ach:1-12  保存実行はSYS_SAVEMEM"},
                }
            });

            // Initial position of each motor channel 1 to 12, stored with SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_MOTORINITPOS",
                Title_JP = "システム設設定 モータ初期Pos",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="モータ初期Posを取得する",Comment_JP="ch:1-12"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="モータ初期Posを設定する",Comment_JP="ach:1-12  保存実行はSYS_SAVEMEM"},
                }
            });

            // Initial speed of each motor channel 1 to 12, stored with SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_MOTORINITSPEED",
                Title_JP = "システム設設定 モータ初期Speed",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="モータ初期Speedを取得する",Comment_JP="ch:1-12"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="モータ初期Speedを設定する",Comment_JP="ach:1-12  保存実行はSYS_SAVEMEM"},
                }
            });

            // Pulse value stored for each preset of each motor. The pattern has three fields, so
            // "3,2,?" reads preset 2 of motor channel 3 and "3,2,<ag2>" sets it. Storing takes
            // SYS_SAVEMEM.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_MOTORPOSPULSE",
                Title_JP = "システム設設定 モータ各Posパルス値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,<ag1>,?",Function_JP="モータ各Posパルス値を取得する",Comment_JP="ch:1-12 ag1:Pos"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>,<ag2>",Function_JP="モータ各Posパルス値を設定する",Comment_JP="ch:1-12 ag1:Pos  ag2: パルス値 保存実行はSYS_SAVEMEM"},
                }
            });

            // Takes only a channel, 1 to 6, with no "?" or value field. Its title and function
            // text repeat the SYS_MOTORPOSPULSE wording.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJINITMEM",
                Title_JP = "システム設設定 モータ各Posパルス値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>",Function_JP="モータ各Posパルス値を取得する",Comment_JP="ch:1-6"},
                }
            });

            // Objective name per channel 1 to 6, a string of up to 15 characters.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJNAME",
                Title_JP = "システム設設定 対物名",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物名を取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物名を設定する",Comment_JP="ch:1-6 文字列15文字以内"},
                }
            });

            // Objective serial number per channel 1 to 6, a string of up to 15 characters.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJSN",
                Title_JP = "システム設設定 対物S/N",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物S/Nを取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物S/Nを設定する",Comment_JP="ch:1-6 文字列15文字以内"},
                }
            });

            // Objective magnification per channel 1 to 6, with no range noted.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJMAG",
                Title_JP = "システム設設定 対物倍率",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物倍率を取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物倍率を設定する",Comment_JP="ch:1-6 "},
                }
            });

            // Objective heater type per channel 1 to 6.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJHEATERTYPE",
                Title_JP = "システム設設定 対物ヒータータイプ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物ヒータータイプを取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物ヒータータイプを設定する",Comment_JP="ch:1-6 "},
                }
            });

            // Objective X offset per channel 1 to 6.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJOFFSETX",
                Title_JP = "システム設設定 対物Xオフセット",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物Xオフセットを取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物Xオフセットを設定する",Comment_JP="ch:1-6 "},
                }
            });

            // Objective Y offset per channel 1 to 6.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJOFFSETY",
                Title_JP = "システム設設定 対物Yオフセット",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物Yオフセットを取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物Yオフセットを設定する",Comment_JP="ch:1-6 "},
                }
            });

            // Z pulse of the observation position for each objective channel 1 to 6, as given by
            // the function texts.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJOBSPULSE",
                Title_JP = "システム設設定 対物Yオフセット",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物観察位置Zパルスを取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物観察位置Zパルスを設定する",Comment_JP="ch:1-6 "},
                }
            });

            // Objective PT100 resistance per channel 1 to 6. ag1 is given as a float.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJPT100R",
                Title_JP = "システム設設定 対物PT100抵抗値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物PT100抵抗値を取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物PT100抵抗値を設定する",Comment_JP="ch:1-6 ag1:float"},
                }
            });

            // P parameter of each objective's PID heater loop, channels 1 to 6, as a float.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJPIDP",
                Title_JP = "システム設設定 対物PID制御Pパラメーター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物PID制御Pパラメーターを取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物PID制御Pパラメーターを設定する",Comment_JP="ch:1-6 ag1:float"},
                }
            });

            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJPIDI",
                Title_JP = "システム設設定 対物PID制御Iパラメーター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物PID制御Iパラメーターを取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物PID制御Iパラメーターを設定する",Comment_JP="ch:1-6 ag1:float"},
                }
            });

            // D parameter of each objective's PID heater loop, channels 1 to 6, as a float.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_OBJPIDD",
                Title_JP = "システム設設定 対物PID制御Dパラメーター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="対物PID制御Dパラメーターを取得する",Comment_JP="ch:1-6"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="対物PID制御Dパラメーターを設定する",Comment_JP="ch:1-6 ag1:float"},
                }
            });

            // Incubator type. The set note lists eleven codes, 0 to 10, from Dish1 through
            // CoverGlassChamber. They are split over two lines by Environment.NewLine, with code 6
            // starting the second line.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SITYPE",
                Title_JP = "システム設設定 インキュベタイプ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="インキュベタイプをを取得する"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="インキュベタイプをを設定する",Comment_JP="0:Dish1, 1:Dish3, 2:PreparedSlide1, 3:PreparedSlide4, 4:WellPlate, 5:ChamberedSlide,"+ System.Environment.NewLine+"6:ChamberedWellPlate , 7:Dish1R2, 8:PreparedSlide1R2, 9:LowTempDish1, 10:CoverGlassChamber,"},
                }
            });

            // Incubator serial number, read and set on channel 0. The set note gives ag1 as float.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SISN",
                Title_JP = "システム設設定 インキュベS/N",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="インキュベS/Nを取得する"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="インキュベS/Nを設定する",Comment_JP="ag1:float"},
                }
            });

            // Incubator PT100 resistance per channel 1 to 3, as a float.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SIPT100R",
                Title_JP = "システム設設定 インキュベPT100抵抗値",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="インキュベPT100抵抗値を取得する",Comment_JP="ch:1-3"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="インキュベPT100抵抗値を設定する",Comment_JP="ch:1-3 ag1:float"},
                }
            });

            // P parameter of the incubator PID loop for channels 1 and 2, as a float.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SIPIDP",
                Title_JP = "システム設設定 インキュベPID制御Pパラメーター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="インキュベPID制御Pパラメーターを取得する",Comment_JP="ch:1-2"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="インキュベPID制御Pパラメーターを設定する",Comment_JP="ch:1-2 ag1:float"},
                }
            });

            cl.Add(new ICMCommand()
            {
                Name = "SYS_SIPIDI",
                Title_JP = "システム設設定 インキュベPID制御Iパラメーター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="インキュベPID制御Iパラメーターを取得する",Comment_JP="ch:1-2"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="インキュベPID制御Iパラメーターを設定する",Comment_JP="ch:1-2 ag1:float"},
                }
            });

            // D parameter of the incubator PID loop for channels 1 and 2, as a float.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SIPIDD",
                Title_JP = "システム設設定 インキュベPID制御Dパラメーター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="<ch>,?",Function_JP="インキュベPID制御Dパラメーターを取得する",Comment_JP="ch:1-2"},
                    new ICMCommandDetail(){Detail="<ch>,<ag1>",Function_JP="インキュベPID制御Dパラメーターを設定する",Comment_JP="ch:1-2 ag1:float"},
                }
            });

            // Incubator offset value, read and set on channel 0, with ag1 as a float.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SIOFFSET",
                Title_JP = "システム設設定 インキュベPID制御Dパラメーター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="インキュベオフセット値を取得する",Comment_JP="ch:1-2"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="インキュベオフセット値を設定するを設定する",Comment_JP="ag1:float"},
                }
            });

            // A second SYS_SIOFFSET entry with the same fields as the one before, appended as its
            // own element.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_SIOFFSET",
                Title_JP = "システム設設定 インキュベPID制御Dパラメーター",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="インキュベオフセット値を取得する",Comment_JP="ch:1-2"},
                    new ICMCommandDetail(){Detail="0,<ag1>",Function_JP="インキュベオフセット値を設定するを設定する",Comment_JP="ag1:float"},
                }
            });

            // System version query, with a single "0,?" row.
            cl.Add(new ICMCommand()
            {
                Name = "SYS_VER",
                Title_JP = "システム設設定 バージョン問い合わせ",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0,?",Function_JP="バージョンを取得する"},
                }
            });

            // Last entry appended, and one of the few later entries with Title_EN set. Its
            // function text says it clears the sent and received commands. It takes the bare
            // Detail "0".
            cl.Add(new ICMCommand()
            {
                Name = "CLEAR",
                Title_JP = "クリアーコマンド",
                Title_EN = "Clear command",
                Details = new System.Collections.Generic.List<ICMCommandDetail>()
                {
                    new ICMCommandDetail(){Detail="0",Function_JP="送信、受信コマンドをクリアーします"}
                }
            });

            // Returns the list that was built; nothing is cached, so the next call starts again
            // from an empty list.
            return cl;
        }


       


    }
}
