/*
 * Picks an environment controller for a cover type, attachment type and table type by searching
 * parameter files in a per-user working folder. The first read of WorkingDirectory fixes that
 * folder and syncs into it the parameter files shipped in the startup folder, copying new files
 * and merging existing ones. GetController runs two searches with different comparers. By what
 * they find, it returns the single match, the newest released table, an unknown-attachment entry
 * or a built-in default, and flags an error or warning. Instace hands out one shared instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    public class EnvironmentControllerProvidor
    {
        public DirectoryInfo WorkingDirectory
        {
            get
            {
                // Only a read that finds the field still null does this. The path is stored before
                // the sync, so later reads skip it, and assigning the property beforehand skips
                // the sync entirely.
                if (this.workingDirectory == null)
                {
                    var wkd = Path.Combine(FolderUtil.GetUserSettingFolder(), "EnvironmentController");
                    // Fills this object's own field.
                    this.WorkingDirectory = new DirectoryInfo(wkd);

                    var exeTableFolder = Path.Combine(FolderUtil.GetAppStartupFolder(), "EnvironmentController");
                    // Creates the user folder if it is absent, then copies or merges each shipped
                    // file into it.
                    this.UpdateEnvironmentController(exeTableFolder, wkd);
                }
                return this.workingDirectory;
            }
            set
            {
                this.workingDirectory = value;
            }
        }

        /// <summary>
        /// Copies arg into a target parameter and keeps every search result the comparer judges
        /// equal to it. It returns null, never an empty list, when nothing matches, and
        /// GetController tests for null to choose its fallbacks.
        /// </summary>
        private List<EnvironmentControlParameterSearchedResult> GetParameters(EnvironmentControllerGetterArgments arg, IEqualityComparer<EnvironmentControlParameter> comparer)
        {
            var target = new EnvironmentControlParameter
            {
                CoverType = arg.CoverType,
                AttachmentType = arg.AttachmentType,
                EnvironmentControlTableType = arg.EnvironmentControlTableType,
            };

            var result = EnvironmentControlParameterIO
                .SearchAll(this.WorkingDirectory.FullName)
                .Where(p => comparer.Equals(target, p.Parameter));
            if (result == null) return null;

            var toArray = result.ToList();
            if (toArray.Count > 0) return toArray;
            return null;
        }

        /// <summary>
        /// Looks up the entry for attachment -1 and table type 1 under the caller's cover type. The
        /// result is never null, because zero or several matches both fall back to the built-in
        /// default.
        /// </summary>
        public EnvironmentControlParameterSearchedResult GetUnknownAttachmentParameter(EnvironmentControllerGetterArgments arg)
        {
            var unknownArg = new EnvironmentControllerGetterArgments
            {
                CoverType = arg.CoverType,
                AttachmentType = -1,
                EnvironmentControlTableType = 1,
            };

            var comparer = new EnvironmentControlParameterAbstractComparer2();
            var parameters = this.GetParameters(unknownArg, comparer);
            if (parameters == null || parameters.Count != 1)
            {
                var ret = new EnvironmentControlParameterSearchedResult
                {
                    Message = "Internal default parameter has been selected.",
                    Parameter = EnvironmentControlParameter.GenDefault(),
                };
                return ret;
            }
            else
            {
                var def = parameters.Single();
                def.Message = "Unknown-attachment parameter has been selected.";
                return def;
            }
        }

        /// <summary>
        /// Example: if comparer1 finds entries but comparer2 finds none, the newest released table
        /// is used and HasWarning is set. If comparer1 finds none, or comparer2 finds two, the
        /// unknown-attachment entry is used and HasError is set.
        /// </summary>
        public EnvironmentControllerGetterResult GetController(EnvironmentControllerGetterArgments arg)
        {
            var ret = new EnvironmentControllerGetterResult();
            var comparer2 = new EnvironmentControlParameterAbstractComparer2();
            var comparer1 = new EnvironmentControlParameterAbstractComparer1();

            //アタッチメントに対して決定不能な場合はエラーを返す。
            var results1 = this.GetParameters(arg, comparer1);     
            // No comparer1 match means the attachment cannot be resolved, so comparer2 is never
            // tried.
            if (results1 == null)
            {
                var selectedREsult = this.GetUnknownAttachmentParameter(arg);
                ret.Controller = this.GetSelectedController(selectedREsult.Parameter);
                ret.Message = "Error: " + selectedREsult.Message;
                ret.HasError = true;
                ret.HasWarning = false;
                ret.Controller.Parameter.SetDefaultParameter();
                return ret;
            }

            //リリースされた最適化温度テーブルがない場合は、
            //開発者がテストするためのテーブルを適用して、警告を返す
            var results2 = this.GetParameters(arg, comparer2);   
            if (results2 == null)
            {
                // results1 is non-null here, so the released-table pick works on at least one
                // entry.
                var selectedREsult = this.SelectRecentReleasedTable(arg, results1);
                ret.Controller = this.GetSelectedController(selectedREsult.Parameter);
                ret.Message = "Warning: " + selectedREsult.Message;
                ret.HasError = false;
                ret.HasWarning = true;
                ret.Controller.Parameter.SetDefaultParameter();
                return ret;
            }

            //目当てのコントローラが一意で確定できない場合は
            //認識不能なアタッチメントに対するデフォルトコントローラを返す。
            if (results2.Count > 1)
            {
                // Several comparer2 matches are treated as ambiguous, the same way as no comparer1
                // match.
                var selectedREsult = this.GetUnknownAttachmentParameter(arg);
                ret.Controller = this.GetSelectedController(selectedREsult.Parameter);
                ret.Message = "Error: " + selectedREsult.Message;
                ret.HasError = true;
                ret.HasWarning = false;
                ret.Controller.Parameter.SetDefaultParameter();
                return ret;
            }

            //コントローラを返す
            var selectedParam = results2.Single();
            ret.Controller = this.GetSelectedController(selectedParam.Parameter);
            ret.Message = selectedParam.Message;
            ret.HasError = false;
            ret.HasWarning = false;

            // Every return path calls SetDefaultParameter on the chosen controller's parameter
            // before handing it back.
            ret.Controller.Parameter.SetDefaultParameter();
            return ret;
        }

        /// <summary>
        /// The SS2000 incubator or collection flags take precedence. Only when neither is set is
        /// AppModel.CurrentInstance consulted, which picks the CQV controller or the base one.
        /// </summary>
        protected EnvironmentController GetSelectedController(EnvironmentControlParameter param)
        {
            if (param.IsSS2000Incubator || param.IsSS2000Collection)
            {
                return new EnvironmentControllerAsSS2000(param);
            }

            if (AppModel.CurrentInstance.EquipmentProvider.IsCQV)
            {
                return new EnvironmentControllerAsCQV(param);
            }
            else
            {
                return new EnvironmentController(param);
            }
        }

        /// <summary>
        /// Among matches for the attachment, picks the released entry with the highest table type;
        /// if none is released or several share the highest table type, uses the unknown-attachment lookup.
        /// </summary>
        private EnvironmentControlParameterSearchedResult SelectRecentReleasedTable(EnvironmentControllerGetterArgments arg, List<EnvironmentControlParameterSearchedResult> results)
        {
            //リリースされているアイテム
            var released = results.Where(r => r.Parameter.FormatType == EFormatType.Release);

            //リリースされている温度テーブルタイプ
            var tblTypes = released.Select(r => r.Parameter.EnvironmentControlTableType);

            //検索結果：　リリースされている最大のテーブルタイプ
            var result = released.Where(r => r.Parameter.EnvironmentControlTableType == tblTypes.Max()).ToList();
            // Example: released table types 2, 3 and 3 give two entries at 3, so the
            // unknown-attachment lookup runs. With nothing released, the filter never evaluates
            // Max, so nothing throws and the count is 0.
            if (result.Count != 1)
            {
                return this.GetUnknownAttachmentParameter(arg);
            }
            else
            {
                // Exactly one released entry has the highest table type here.
                var ret = result[0];
                ret.Message = "Recent temperature-table type '" + ret.Parameter.EnvironmentControlTableType.ToString() + "' has been selected.";
                return ret;
            }
        }

        #region シングルトン
        private volatile static EnvironmentControllerProvidor instance;
        private static object syncRoot = new Object();

        public static EnvironmentControllerProvidor Instace
        {
            get
            {
                // The lock is taken only while no instance exists, and the second check inside it
                // stops two threads from both creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null) instance = new EnvironmentControllerProvidor();
                    }
                }
                return instance;
            }
        }

        private void UpdateEnvironmentController(string src, string dst)
        {
            // Only a newly created folder takes src's attributes; an existing dst keeps its own.
            if (!Directory.Exists(dst))
            {
                Directory.CreateDirectory(dst);
                File.SetAttributes(dst, File.GetAttributes(src));
            }

            // Ensures that dst plus a file name forms a path inside the folder.
            if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
            {
                dst += Path.DirectorySeparatorChar;
            }

            // Only top-level files are listed, so subfolders of src are not synced.
            var files = Directory.GetFiles(src);

            foreach (string file in files)
            {
                string dstFile = dst + Path.GetFileName(file);
                if (!File.Exists(dstFile))
                {
                    File.Copy(file, dstFile, true);
                }
                else
                {
                    this.UpdateEnvironmentControllerFile(file, dstFile);
                }
            }
        }

        /// <summary>
        /// Lets EnvironmentParameterUpdator merge the shipped file into the loaded user copy, and
        /// saves only when it reports a change. Any exception during load, merge or save makes the
        /// method overwrite the user copy with the shipped file instead.
        /// </summary>
        private void UpdateEnvironmentControllerFile(string src, string dst)
        {
            try
            {
                var parameter = EnvironmentControlParameterIO.Load(dst);

                var isUpdated = EnvironmentParameterUpdator.Update(src, parameter);

                if (isUpdated)
                {
                    EnvironmentControlParameterIO.Save(parameter, dst);
                }
            }
            catch
            {
                try
                {
                    // A failing overwrite is swallowed, leaving whatever is on disk, and the
                    // caller's loop goes on with the next file.
                    File.Copy(src, dst, true);
                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// Because the constructor is public, instances beyond Instace can be made, and each does
        /// its own first-read sync.
        /// </summary>
        public EnvironmentControllerProvidor()
        {
        }
        #endregion シングルトン

        private DirectoryInfo workingDirectory;
    }
}
