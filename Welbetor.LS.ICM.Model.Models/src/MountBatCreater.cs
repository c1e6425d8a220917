/*
 * Writes two batch files into the output folder, one that maps the directory it runs from to the
 * given drive letter with subst and one that removes that mapping. Both files are overwritten on
 * each call.
 */
using System;
using System.IO;

namespace Welbetor.LS.ICM.Model.Models
{
    class MountBatCreater
    {
        public static void GenBatchFile(string driveLetter, string outputFolderPath)
        {
            // Trim strips leading and trailing colons, so "X:" and "X" both give "X" for the file
            // names and the subst commands.
            string letter = driveLetter.Trim(':');
            string filename = "Mount_" + letter + ".bat";
            string filename_unmnt = "Unmount_" + letter + ".bat";
            string path = Path.Combine(outputFolderPath, filename);
            string path_unmnt = Path.Combine(outputFolderPath, filename_unmnt);

            using (var sw = new StreamWriter(path, append: false)) {
                sw.WriteLine("' Genelated by CV1000 Measurement Software ");
                sw.WriteLine("' This command mounts this folder as virtual drive " + driveLetter);
                sw.WriteLine();
                // The dot is the current working directory at the time the batch runs, not
                // outputFolderPath itself.
                sw.WriteLine("Subst " + letter + ": .");
            }

            using (var sw = new StreamWriter(path_unmnt, append: false)) {
                sw.WriteLine("' Genelated by CV1000 Measurement Software ");
                sw.WriteLine("' This command unmounts virtual drive " + driveLetter);
                sw.WriteLine();
                sw.WriteLine("Subst " + letter + ": /d");
            }
        }
    }
}
