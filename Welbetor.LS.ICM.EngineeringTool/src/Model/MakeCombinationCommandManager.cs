/*
 * Writes default preset command files into an AdjustCommand folder under the given application
 * folder, with one file per preset and one comma-separated command per line, in list order.
 * GetDefalutICM and GetDefalutCV1000 both write to that same folder. Each returns at once if the
 * folder already exists, so only the first call that finds the folder absent writes anything, and
 * existing files are never refreshed. The two builders differ in which presets they create and in
 * the field values of the lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class MakeCombinationCommandManager
    {
        /// <summary>
        /// Every builder resolves the folder through here, so the folder name is defined in one
        /// place: appFolder plus an AdjustCommand segment.
        /// </summary>
        public static string GetFolder(string appFolder)
        {
            return Path.Combine(appFolder, @"AdjustCommand");
        }
        /// <summary>
        /// Builds the preset set with four BC channels. The second field of each line numbers the
        /// channel 1 to 4, matching the 405, 488, 561 and 640 file pairs.
        /// </summary>
        public static void GetDefalutICM(string appFolder)
        {
            var folder = GetFolder(appFolder);
            // The folder existing is enough to count as done. An empty or partly written folder is
            // left as it is, and calling either builder again has no effect.
            if (Directory.Exists(folder))
                return;

            // The folder is created before any file is written, because MakeCommand opens each
            // file path directly and does not create directories.
            Directory.CreateDirectory(folder);
            // Each ON file sets BC_INTENSITY to 20 and BC_SH to 1, then FW_POS with a last field
            // equal to the channel. The paired OFF file sets the first two to 0 and has no FW_POS
            // line.
            MakeCommand(Path.Combine(folder, "405-ON.txt"),
                new List<string>()
                {
                    "BC_INTENSITY,1,20",
                    "BC_SH,1,1",
                    "FW_POS,1,1"
                });

            MakeCommand(Path.Combine(folder, "405-OFF.txt"),
                new List<string>()
                {
                    "BC_INTENSITY,1,0",
                    "BC_SH,1,0",
                });

            MakeCommand(Path.Combine(folder, "488-ON.txt"),
                new List<string>()
                {
                    "BC_INTENSITY,2,20",
                    "BC_SH,2,1",
                    "FW_POS,1,2"
                });

            MakeCommand(Path.Combine(folder, "488-OFF.txt"),
                new List<string>()
                {
                    "BC_INTENSITY,2,0",
                    "BC_SH,2,0",
                });

            MakeCommand(Path.Combine(folder, "561-ON.txt"),
                new List<string>()
                {
                    "BC_INTENSITY,3,20",
                    "BC_SH,3,1",
                    "FW_POS,1,3"
                });

            MakeCommand(Path.Combine(folder, "561-OFF.txt"),
                new List<string>()
                {
                    "BC_INTENSITY,3,0",
                    "BC_SH,3,0",
                });

            MakeCommand(Path.Combine(folder, "640-ON.txt"),
                new List<string>()
                {
                    "BC_INTENSITY,4,20",
                    "BC_SH,4,1",
                    "FW_POS,1,4"
                });

            MakeCommand(Path.Combine(folder, "640-OFF.txt"),
                new List<string>()
                {
                    "BC_INTENSITY,4,0",
                    "BC_SH,4,0",
                });

            // The BF pair uses its own BF_POWER and BF_INTENSITY lines, and its FW_POS is 5, one
            // past the four BC channel positions.
            MakeCommand(Path.Combine(folder, "BF-ON.txt"),
                new List<string>()
                {
                    "BF_POWER,1,1",
                    "BF_INTENSITY,1,50",
                    "FW_POS,1,5"
                });

            MakeCommand(Path.Combine(folder, "BF-OFF.txt"),
                new List<string>()
                {
                    "BF_POWER,1,0",
                    "BF_INTENSITY,1,0",
                });

            // In this method, lines whose last field is ? appear only in the Check presets. Here
            // the XY lines use second fields 1 and 2, and the Z line uses 1.
            MakeCommand(Path.Combine(folder, "Check a current position of the XYZ stage.txt"),
                new List<string>()
                {
                    "ST_MOVE,1,?",
                    "ST_MOVE,2,?",
                    "ZM_MOVE,1,?"
                });

            MakeCommand(Path.Combine(folder, "Move to the center position of the XY Stage.txt"),
                new List<string>()
                {
                    "ST_POS,0,1",
                });

            // Each Move preset holds a single line; this is the only one with four fields.
            MakeCommand(Path.Combine(folder, "Move a position of the XY stage.txt"),
                new List<string>()
                {
                    "ST_MOVE,0,0,0",
                });

            MakeCommand(Path.Combine(folder, "Move to the origin of the XY stage.txt"),
                new List<string>()
                {
                    "ST_POS,0,0",
                });

            MakeCommand(Path.Combine(folder, "Move the Z stage under the lens changer.txt"),
                new List<string>()
                {
                    "ZM_POS,1,1",
                });

            MakeCommand(Path.Combine(folder, "Move a position of the Z stage.txt"),
                new List<string>()
                {
                    "ZM_MOVE,1,0",
                });
            MakeCommand(Path.Combine(folder, "Move to the origin of the Z stage.txt"),
                new List<string>()
                {
                    "ZM_POS,1,0",
                });

            // The two lines are written in order: ZM_POS,1,1 (also the whole of the
            // Z-under-lens-changer preset) comes before LC_POS.
            MakeCommand(Path.Combine(folder, "Change to the lens-position 1.txt"),
                new List<string>()
                {
                    "ZM_POS,1,1",
                    "LC_POS,1,1",
                });

            // Six SYS_OBJOBSPULSE lines, one for each second field from 1 to 6; the CV1000 set has
            // four.
            MakeCommand(Path.Combine(folder, "Check the observable Z-origin of the objective lens.txt"),
                new List<string>()
                {
                    "SYS_OBJOBSPULSE,1,?",
                    "SYS_OBJOBSPULSE,2,?",
                    "SYS_OBJOBSPULSE,3,?",
                    "SYS_OBJOBSPULSE,4,?",
                    "SYS_OBJOBSPULSE,5,?",
                    "SYS_OBJOBSPULSE,6,?",

                });

            MakeCommand(Path.Combine(folder, "Check the monitoring value of the temperature controller.txt"),
                new List<string>()
                {
                    "TC_CURRTEMP,1,?",
                    "TC_CURRTEMP,2,?",
                });

            // Queries SYS_VER, two ST_VER lines and UB_VER. The CV1000 version queries other units
            // and uses second field 0 for some of them.
            MakeCommand(Path.Combine(folder, "Check the firmware-version.txt"),
                new List<string>()
                {
                    "SYS_VER,1,?",
                    "ST_VER,1,?",
                    "ST_VER,2,?",
                    "UB_VER,1,?"
                });

        }
        /// <summary>
        /// Builds the alternative preset set for the same folder: three BC channels instead of
        /// four, no 640 pair, and a BC_POWER line first in every BC ON and OFF file.
        /// </summary>
        public static void GetDefalutCV1000(string appFolder)
        {
            var folder = GetFolder(appFolder);
            if (Directory.Exists(folder))
                return;

            Directory.CreateDirectory(folder);
            // ON files here switch BC_POWER on first and set BC_INTENSITY to 100 rather than 20.
            // OFF files switch BC_POWER off first, then set intensity and BC_SH to 0.
            MakeCommand(Path.Combine(folder, "405-ON.txt"),
                                new List<string>()
                                {
                    "BC_POWER,1,1",
                    "BC_INTENSITY,1,100",
                    "BC_SH,1,1",
                    "FW_POS,1,1",
                                });

            MakeCommand(Path.Combine(folder, "405-OFF.txt"),
                new List<string>()
                {
                    "BC_POWER,1,0",
                    "BC_INTENSITY,1,0",
                    "BC_SH,1,0",
                });

            MakeCommand(Path.Combine(folder, "488-ON.txt"),
                new List<string>()
                {
                    "BC_POWER,2,1",
                    "BC_INTENSITY,2,100",
                    "BC_SH,2,1",
                    "FW_POS,1,2",
                });

            MakeCommand(Path.Combine(folder, "488-OFF.txt"),
                new List<string>()
                {
                    "BC_POWER,2,0",
                    "BC_INTENSITY,2,0",
                    "BC_SH,2,0",
                });


            // Only the 561 ON file has a BCND_POS line, placed between BC_SH and FW_POS.
            MakeCommand(Path.Combine(folder, "561-ON.txt"),
                new List<string>()
                {
                    "BC_POWER,3,1",
                    "BC_INTENSITY,3,100",
                   "BC_SH,3,1",
                   "BCND_POS,3,100",
                   "FW_POS,1,3",
                });

            MakeCommand(Path.Combine(folder, "561-OFF.txt"),
                new List<string>()
                {
                    "BC_POWER,3,0",
                    "BC_INTENSITY,3,0",
                    "BC_SH,3,0",
                });

            // BF-ON here selects FW_POS 2, the same position as the 488 ON file, whereas the ICM
            // set uses 5.
            MakeCommand(Path.Combine(folder, "BF-ON.txt"),
                new List<string>()
                {
                    "BF_POWER,1,1",
                    "BF_INTENSITY,1,50",
                    "FW_POS,1,2",
                });

            MakeCommand(Path.Combine(folder, "BF-OFF.txt"),
                new List<string>()
                {
                    "BF_POWER,1,0",
                    "BF_INTENSITY,1,0",
                });


            // Every ZM line in this method uses 0 as its second field, whereas the ICM set uses 1.
            MakeCommand(Path.Combine(folder, "Check a current position of the XYZ stage.txt"),
                new List<string>()
                {
                   "ST_MOVE,1,?",
                   "ST_MOVE,2,?",
                   "ZM_MOVE,0,?",
                });

            MakeCommand(Path.Combine(folder, "Move to the center position of the XY Stage.txt"),
                new List<string>()
                {
                    "ST_POS,0,1",
                });


            MakeCommand(Path.Combine(folder, "Move a position of the XY stage.txt"),
                new List<string>()
                {
                    "ST_MOVE,0,0,0",
                });

            MakeCommand(Path.Combine(folder, "Move to the origin of the XY stage.txt"),
                new List<string>()
                {
                    "ST_POS,0,0",
                });

            MakeCommand(Path.Combine(folder, "Move the Z stage under the lens changer.txt"),
                new List<string>()
                {
                    "ZM_POS,0,1",
                });

            MakeCommand(Path.Combine(folder, "Move a position of the Z stage.txt"),
                new List<string>()
                {
                    "ZM_MOVE,0,0",
                });

            MakeCommand(Path.Combine(folder, "Move to the origin of the Z stage.txt"),
                new List<string>()
                {
                    "ZM_POS,0,0",
                });

            // Lens position goes through MSREV_POS here, not ZM_POS plus LC_POS. The next preset
            // sets MSREV_POS back to 0.
            MakeCommand(Path.Combine(folder, "Change to the lens-position 1.txt"),
                new List<string>()
                {
                    "MSREV_POS,0,1",
                });

            MakeCommand(Path.Combine(folder, "Move to the origin of the lens changer.txt"),
                new List<string>()
                {
                    "MSREV_POS,0,0",
                });

            MakeCommand(Path.Combine(folder, "Check the observable Z-origin of the objective lens.txt"),
                new List<string>()
                {
                    "SYS_OBJOBSPULSE,1,?",
                    "SYS_OBJOBSPULSE,2,?",
                    "SYS_OBJOBSPULSE,3,?",
                    "SYS_OBJOBSPULSE,4,?",
                });

            // The longest preset: fourteen TC_CURRTEMP lines, then control-rate,
            // target-temperature and SI_CURRCO2 lines, ending with WAIT,3000 and CLEAR. These last
            // two are the only lines in either set with fewer than three fields.
            MakeCommand(Path.Combine(folder, "Check the monitoring value of the temperature controller.txt"),
                new List<string>()
                {
                    "TC_CURRTEMP,1,?",
                    "TC_CURRTEMP,2,?",
                    "TC_CURRTEMP,3,?",
                    "TC_CURRTEMP,4,?",
                    "TC_CURRTEMP,5,?",
                    "TC_CURRTEMP,6,?",
                    "TC_CURRTEMP,7,?",
                    "TC_CURRTEMP,8,?",
                    "TC_CURRTEMP,9,?",
                    "TC_CURRTEMP,10,?",
                    "TC_CURRTEMP,11,?",
                    "TC_CURRTEMP,12,?",
                    "TC_CURRTEMP,13,?",
                    "TC_CURRTEMP,14,?",
                    "TC_DACTRLRATE,1,?",
                    "TC_DACTRLRATE,2,?",
                    "TC_DACTRLRATE,3,?",
                    "TC_DACTRLRATE,4,?",
                    "TC_DACTRLRATE,5,?",
                    "TC_SSCTRLRATE,1,?",
                    "TC_DATRGTTEMP,1,?",
                    "TC_DATRGTTEMP,2,?",
                    "TC_DATRGTTEMP,3,?",
                    "TC_DATRGTTEMP,4,?",
                    "TC_DATRGTTEMP,5,?",
                    "TC_SSTRGTTEMP,1,?",
                    "SI_CURRCO2,1,?",
                    "WAIT,3000",
                    "CLEAR"
                });

            // Queries eight lines; ST_VER and PT_VER each appear twice, for second fields 1 and 2.
            MakeCommand(Path.Combine(folder, "Check the firmware-version.txt"),
            new List<string>()
            {
                "SYS_VER,0,?",
                "ST_VER,1,?",
                "ZM_VER,2,?",
                "MSREV_VER,0,?",
                "FW_VER,0,?",
                "PT_VER,1,?",
                "ST_VER,2,?",
                "PT_VER,2,?"
            });
        }

        /// <summary>
        /// Writes the commands one per line in list order and replaces any file of that name. An
        /// empty list produces an empty file, and the target directory must already exist.
        /// </summary>
        public static void MakeCommand(string fileName, List<string> commands)
        {
            // Passing false disables appending, so writing over an existing file replaces its
            // contents instead of adding to them.
            var sw = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("UTF-8"));
            foreach (var item in commands)
            {
                sw.WriteLine(item);
            }
            // Closing flushes the buffered lines to the file; without it the file could stay empty
            // or cut short.
            sw.Close();
        }
    }

    /// <summary>
    /// Holds a name and its command lines, the same pair of values each MakeCommand call receives
    /// as file name and list.
    /// </summary>
    public class CombinationCommand
    {
        public string Name;
        public List<string> Commands;
    }
}
