/*
 * Keeps an in-memory catalog of sample container definitions, with one list per container category
 * and a separate list of handling containers, and moves those definitions to and from XML files.
 * Loading, registering and default generation all route a container to its list by testing the jig
 * product-ID prefix first and the ContainerType second. They replace an existing entry that has
 * the same ReadPath or, when hash checking is on, the same XMLDataHash. Protocol references arrive
 * as PathData, which GetSampleContainer and GetCollectionContainer resolve to a folder, accept by
 * current or legacy hash, and otherwise look up by hash in the loaded lists. GenDefault and
 * GenDefaultCV1000 build the built-in sets and can write or upgrade their files, reading the two
 * static renaming flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Instances start from a GenDefault method and are then extended by the Load methods. Every
    /// list is public, mutable and settable, so callers work on the same list objects the catalog
    /// uses.
    /// </summary>
    public class ContainersInformation
    {
        /// <summary>
        /// 新規作成時に、ファイル名を最新の名称に更新する。
        /// </summary>
        public static bool isLatestNameWithNew = false;

        /// <summary>
        /// バージョンアップ時に、ファイル名を最新の名称に更新する。
        /// </summary>
        public static bool isLatestNameWithUpdate = false;
        
        /// <summary>
        /// The lists hold container objects by reference, so when CheckAndCreate or
        /// SaveSampleContainerFile later changes ReadPath on a stored object, the list entry
        /// reflects that change.
        /// </summary>
        public List<Dish> Dishes { get; set; } = new List<Dish>();
        public List<Dish60mm> Dish60mms { get; set; } = new List<Dish60mm>();
        public List<PreparedSlide> PreparedSlides { get; set; } = new List<PreparedSlide>();
        public List<CoverGlassChamber> CoverGlassChambers { get; set; } = new List<CoverGlassChamber>();
        public List<Microplate> WellPlates { get; set; } = new List<Microplate>();
        public List<Dish> Jigs { get; set; } = new List<Dish>();
        public List<HandlingSampleContainer> HandlingSampleContainers { get; set; } = new List<HandlingSampleContainer>();

        /// <summary>
        /// Sums the six category lists only; HandlingSampleContainers is not counted, so a catalog
        /// holding only handling containers reports zero.
        /// </summary>
        public int TotalCount =>
            this.CoverGlassChambers.Count() +
            this.Dishes.Count() +
            this.Dish60mms.Count() +
            this.WellPlates.Count() +
            this.PreparedSlides.Count() +
            this.Jigs.Count();

        /// <summary>
        /// Read again from AppModel.CurrentInstance on every access, so the SS-mode checks follow
        /// the current system settings rather than a value captured when the catalog was built.
        /// </summary>
        private SamplingContainerRestrictionParameter SamplingContainerRestrictionParameter =>
            AppModel.CurrentInstance.SettingProvider.System.SamplingContainerRestrictionParameter;

        public void LoadContainer(string path, ETargetFolder targetFolder)
        {
            // Unlike LoadContaineres, this call has no try block, so a load exception reaches the
            // caller, while a null result is silently ignored.
            var container = SampleContainer.Load(path);
            if (container != null)
            {
                container.TargetFolder = targetFolder;
                // Hash checking is on only for the System folder. A System container then replaces
                // an entry with the same XMLDataHash even when its path differs, whereas User and
                // SameFolder containers replace only an entry with the same ReadPath.
                this.AddContainer(container, targetFolder == ETargetFolder.System);
            }
        }
        
        public void LoadContaineres(string folderPath, ETargetFolder targetFolder)
        {
            // Registers every *.xml file directly in the folder, without recursing. Files come in
            // the order Directory.GetFiles returns them, and when two files match the same entry,
            // the later one replaces the earlier.
            foreach (var p in Directory.GetFiles(folderPath, "*.xml"))
            {
                SampleContainer item = null;
                
                // 不正なXMLファイルがある場合でも、読み込みを実行する。
                try
                {
                    // Any exception is swallowed and treated like a null result, so a broken file
                    // is logged and skipped instead of ending the loop.
                    item = SampleContainer.Load(p);
                }
                catch
                {
                }

                //処理継続
                if (item == null)
                {
                    // 読み込みに失敗したこと
                    Provider.Current.WriteLog(new TraceLog()
                    {
                        ClassName = this.GetType().ToString(),
                        MethodName = "LoadContaineres()",
                        Information = "Load error is" + p + "."
                    });
                    continue;
                }
                item.TargetFolder = targetFolder;
                // Uses the same System-only hash rule as LoadContainer.
                this.AddContainer(item, targetFolder == ETargetFolder.System);
            }
        }

        /// <summary>
        /// The target folder defaults to System here, but no hash-based replacement is applied to
        /// handling containers.
        /// </summary>
        public void LoadCollectionContainers(string folderPath, ETargetFolder targetFolder = ETargetFolder.System)
        {
            foreach (var p in Directory.GetFiles(folderPath, "*.xml"))
            {
                HandlingSampleContainer loadItem = null;

                // 不正なXMLファイルがある場合でも、読み込みを実行する。
                try
                {
                    loadItem = HandlingSampleContainer.Load(p);
                }
                catch
                {
                }

                //処理継続
                if (loadItem == null)
                {
                    // 読み込みに失敗したこと
                    Provider.Current.WriteLog(new TraceLog()
                    {
                        ClassName = this.GetType().ToString(),
                        MethodName = "LoadCollectionContainers()",
                        Information = "Load error is" + p + "."
                    });
                    continue;
                }
                loadItem.TargetFolder = targetFolder;

                // Duplicates are decided by Equals, and an equal entry already present is kept
                // while the newly loaded copy is dropped. This is the opposite of the
                // replace-in-place rule used for the category lists.
                if (!this.HandlingSampleContainers.Any(x => x.Equals(loadItem)))
                {
                    this.HandlingSampleContainers.Add(loadItem);
                }
            }
        }

        /// <summary>
        /// 試料容器をファイルに保存する
        /// コンテナのTargetFolderが適切に設定されていないと、ファイル作成が失敗していまいます
        /// </summary>
        /// <param name="container"></param>
        public void SaveContainer(SampleContainer container)
        {
            try
            {
                // Writes back to the container's current ReadPath. A failure is only logged and
                // not rethrown, so the caller gets no sign that the save failed.
                container.Save(container.ReadPath);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog()
                {
                    ClassName = this.GetType().ToString(),
                    MethodName = "SaveContainer()",
                    Information = "Save error is" + container.ReadPath + "," + ex.Message
                });
            }
        }

        /// <summary>
        /// 試料容器を試料容器情報に登録し、ファイルに保存する
        /// </summary>
        /// <param name="container"></param>
        public void AddContainer(SampleContainer container, string path, ETargetFolder targetFolder)
        {
            //試料容器のリストに登録
            if (container.ProductID.StartsWith(Dish.JigProductID)) { this.Jigs.Add(container as Dish); }
            else if (container.ContainerType == ESampleContainerType.Dish) { this.Dishes.Add(container as Dish); }
            else if (container.ContainerType == ESampleContainerType.Dish60mm) { this.Dish60mms.Add(container as Dish60mm); }
            else if (container.ContainerType == ESampleContainerType.PreparedSlide) { this.PreparedSlides.Add(container as PreparedSlide); }
            else if (container.ContainerType == ESampleContainerType.CoverGlassChamber) { this.CoverGlassChambers.Add(container as CoverGlassChamber); }
            else if (container.ContainerType == ESampleContainerType.Microplate) { this.WellPlates.Add(container as Microplate); }

            //ファイルに保存
            try
            {
                // The list append above has no duplicate check, so adding the same ReadPath twice
                // leaves two entries. A container whose type matches no branch is still saved but
                // appears in no list. ReadPath and TargetFolder are set before saving so that
                // later SaveContainer and RemoveContainer calls use this path.
                container.ReadPath = path;
                container.TargetFolder = targetFolder;
                container.Save(path);
            }
            catch (Exception ex)
            {
                // After a failed save the container stays in its list, so memory and disk can
                // disagree.
                Provider.Current.WriteLog(new TraceLog()
                {
                    ClassName = this.GetType().ToString(),
                    MethodName = "AddContainer()",
                    Information = "Save error is" + container.ReadPath + "," + ex.Message
                });
            }
        }

        /// <summary>
        /// 試料容器を試料容器情報から削除し、ファイルを削除する
        /// </summary>
        /// <param name="container"></param>
        public void RemoveContainer(SampleContainer container)
        {
            // List.Remove matches by Equals and removes only the first match. The jig prefix is
            // tested first, so a jig is looked for only in Jigs.
            if (container.ProductID.StartsWith(Dish.JigProductID)) { this.Jigs.Remove(container as Dish); }
            else if (container.ContainerType == ESampleContainerType.Dish) { this.Dishes.Remove(container as Dish); }
            else if (container.ContainerType == ESampleContainerType.Dish60mm) { this.Dish60mms.Remove(container as Dish60mm); }
            else if (container.ContainerType == ESampleContainerType.PreparedSlide) { this.PreparedSlides.Remove(container as PreparedSlide); }
            else if (container.ContainerType == ESampleContainerType.CoverGlassChamber) { this.CoverGlassChambers.Remove(container as CoverGlassChamber); }
            else if (container.ContainerType == ESampleContainerType.Microplate) { this.WellPlates.Remove(container as Microplate); }

            //ファイルを削除する
            try
            {
                // File.Delete does not throw when the file is absent, so an unsaved container is
                // removed without a log entry. Failures such as a null or invalid path or a locked
                // file are logged.
                File.Delete(container.ReadPath);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog()
                {
                    ClassName = this.GetType().ToString(),
                    MethodName = "RemoveContainer()",
                    Information = "Remove error is" + container.ReadPath + "," + ex.Message
                });
            }
        }

        /// <summary>
        /// プロトコルからデータを参照して試料容器情報を取得する。
        /// ターゲットフォルダの指定がされていれば、それぞれのフォルダから取得する。
        /// 指定がされていない場合は同一フォルダから試料容器情報を探す。
        /// <br />
        /// 対象とする試料容器がバージョンアップされていても、対応が取れたバージョンで参照する。
        /// </summary>
        /// <param name="pathData"></param>
        /// <param name="protocolFolder"></param>
        /// <returns></returns>
        public SampleContainer GetSampleContainer(PathData pathData, string protocolFolder)
        {
            // A missing reference resolves to no container rather than throwing.
            if (pathData == null)
            {
                return null;
            }
            SampleContainer container = null;
            // Every branch yields null when nothing matches, and a Target outside System, User and
            // SameFolder also yields null.
            if (pathData.Target == ETargetFolder.System)
            {
                // System paths are resolved against the system setting folder, User paths against
                // the user folder, and SameFolder paths against the protocol's own folder.
                string path = Path.Combine(FolderUtil.GetSystemSettingFolder(true), pathData.Value);
                container = GetSampleContainer_SystemAndUser(pathData, path, ETargetFolder.System);
                if (container == null)
                {
                    // When the System file is missing or its hash no longer matches, the loaded
                    // lists are searched by hash, so an updated definition stored under another
                    // name can still satisfy the reference.
                    container = GetSampleContainer_SystemFolderNoExists(pathData);
                }
            }
            else if (pathData.Target == ETargetFolder.User)
            {
                string path = Path.Combine(FolderUtil.GetUserSettingFolder(), pathData.Value);
                // User references have no list fallback, so a missing or non-matching user file
                // returns null.
                container = GetSampleContainer_SystemAndUser(pathData, path, ETargetFolder.User);
            }
            else if (pathData.Target == ETargetFolder.SameFolder)
            {
                string path = Path.Combine(protocolFolder, pathData.Value);
                // A file next to the protocol is preferred, but an equal entry already in
                // the lists is returned instead of the newly loaded copy.
                if (File.Exists(path))
                {
                    container = GetSampleContainer_SameFolderExists(pathData, path);
                }
                else
                {
                    // Without the file, the same list search by hash as the System fallback is
                    // used.
                    container = GetSampleContainer_SameFolderNoExists(pathData);
                }
            }
            return container;
        }

        /// <summary>
        /// 指定ファイルパスから試料容器情報を取得する。
        /// システムフォルダ、ユーザフォルダの場合に指定する。
        /// </summary>
        /// <param name="path"></param>
        /// <param name="pathData"></param>
        /// <returns></returns>
        private SampleContainer GetSampleContainer_SystemAndUser(PathData pathData, string path, ETargetFolder targetFolder)
        {
            SampleContainer container = null;
            if (File.Exists(path))
            {
                // The file is loaded before the hash test, so a rejected file is read but
                // discarded.
                var loaded = SampleContainer.Load(path);
                loaded.TargetFolder = targetFolder;
                // A reference with neither DataVersion nor DataHash accepts any file. Otherwise
                // the integer XMLDataHash is compared as decimal text to DataHash, so a hash of
                // -1523 matches only "-1523", or a LegacyHashList entry must equal DataHash.
                // DataVersion itself is never compared.
                if ((pathData.DataVersion == null && pathData.DataHash == null) ||
                    (loaded.XMLDataHash.ToString() == pathData.DataHash ||
                     (loaded.LegacyHashList != null && loaded.LegacyHashList.Contains(pathData.DataHash)))) // for Legacy Container Info!!
                {
                    container = loaded;
                }
            }
            return container;
        }

        /// <summary>
        /// システムフォルダにファイルが存在せず、
        /// データのバージョンやハッシュ値が一致する試料容器情報の状態をシステムフォルダに持つものが存在するか探す。
        /// <br />
        /// 試料容器情報がバージョンアップされているなど、ハッシュ値が一致しない場合でもNoDataとなることを避けるために探す。
        /// </summary>
        /// <param name="pathData"></param>
        /// <returns></returns>
        private SampleContainer GetSampleContainer_SystemFolderNoExists(PathData pathData)
        {
            // Delegates unchanged to the SameFolder list search, so the System case has no
            // separate rules.
            return GetSampleContainer_SameFolderNoExists(pathData);
        }

        /// <summary>
        /// 指定ファイルパスから試料容器情報を取得する。対象がなければ同一ファイルパスで探されていたコンテナリストから探る。
        /// プロトコルパスとターゲットフォルダの指定がないものを探す場合に指定する。
        /// プロトコルに記載されているファイルが存在している場合は、ファイル情報から取得する。
        /// </summary>
        /// <param name="pathData"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private SampleContainer GetSampleContainer_SameFolderExists(PathData pathData, string path)
        {
            SampleContainer container = null;
            var item = SampleContainer.Load(path);
            List<SampleContainer> containerList = new List<SampleContainer>();
            // Only four lists are candidates. Dish60mms and Jigs are never searched, and any other
            // type leaves the candidate list empty, so the freshly loaded item is returned.
            if (item.ContainerType == ESampleContainerType.Dish)
            {
                containerList.AddRange(this.Dishes);
            }
            else if (item.ContainerType == ESampleContainerType.PreparedSlide)
            {
                containerList.AddRange(this.PreparedSlides);
            }
            else if (item.ContainerType == ESampleContainerType.CoverGlassChamber)
            {
                containerList.AddRange(this.CoverGlassChambers);
            }
            else if (item.ContainerType == ESampleContainerType.Microplate)
            {
                containerList.AddRange(this.WellPlates);
            }
            foreach (SampleContainer containerInList in containerList)
            {
                // A normal match needs both the same XMLDataHash and the same text of the
                // hash-information element. The legacy match checks the reference's DataHash, not
                // the loaded file's hash, against each entry's LegacyHashList. The first match in
                // list order wins.
                if (containerInList.XMLDataHash == item.XMLDataHash &&
                    containerInList.GetHashInformationElement().ToString() == item.GetHashInformationElement().ToString()) // for Normal Container Info
                {
                    container = containerInList;
                    break;
                }
                else if (containerInList.LegacyHashList != null && containerInList.LegacyHashList.Contains(pathData.DataHash))   // for Legacy Container Info
                {
                    container = containerInList;
                    break;
                }

            }
            // With no match the loaded file itself is returned, so an existing file next to the
            // protocol always yields a container.
            if (container == null)
            {
                container = item;
            }
            return container;
        }

        /// <summary>
        /// 同一ファイルパスで探されていたコンテナリストにおいて、
        /// データのバージョンやハッシュ値が一致する試料容器情報を断片探す。
        /// <br />
        /// 試料容器情報がバージョンアップされているなど、ハッシュ値が一致しない場合でもNoDataとなることを避けるために探す。
        /// </summary>
        /// <param name="pathData"></param>
        /// <returns></returns>
        private SampleContainer GetSampleContainer_SameFolderNoExists(PathData pathData)
        {
            SampleContainer container = null;
            // Both DataVersion and DataHash must be present, or null is returned without
            // searching, even though only DataHash takes part in the comparison.
            if (pathData.DataVersion != null && pathData.DataHash != null)
            {
                List<SampleContainer> containerList = new List<SampleContainer>();
                // The search order is Dishes, PreparedSlides, CoverGlassChambers, then WellPlates.
                // Dish60mms and Jigs are not included, so references to them cannot be recovered
                // this way.
                containerList.AddRange(this.Dishes);
                containerList.AddRange(this.PreparedSlides);
                containerList.AddRange(this.CoverGlassChambers);
                containerList.AddRange(this.WellPlates);
                foreach (SampleContainer containerInList in containerList)
                {
                    // Returns the first entry whose current hash text equals DataHash or whose
                    // legacy hash list contains it.
                    if ((pathData.DataHash == containerInList.XMLDataHash.ToString())
                        || (containerInList.LegacyHashList != null && containerInList.LegacyHashList.Contains(pathData.DataHash)))   // for Legacy Container Info
                    {
                        container = containerInList;
                        break;
                    }
                }
            }
            return container;
        }

        /// <summary>
        /// プロトコルからデータを参照して試料容器情報を取得する。
        /// </summary>
        /// <param name="pathData"></param>
        /// <param name="protocolFolder"></param>
        /// <returns></returns>
        public HandlingSampleContainer GetCollectionContainer(PathData pathData, string protocolFolder)
        {
            if (pathData == null)
                return null;
            // The system-folder path is the starting value, so a Target outside the three listed
            // values is resolved against the system setting folder.
            string path = Path.Combine(FolderUtil.GetSystemSettingFolder(true), pathData.Value);
            if (pathData.Target == ETargetFolder.System)
                path = Path.Combine(FolderUtil.GetSystemSettingFolder(true), pathData.Value);
            else if (pathData.Target == ETargetFolder.User)
                path = Path.Combine(FolderUtil.GetUserSettingFolder(), pathData.Value);
            else if (pathData.Target == ETargetFolder.SameFolder)
                path = Path.Combine(protocolFolder, pathData.Value);
            if (File.Exists(path))
            {
                var container = HandlingSampleContainer.Load(path);
                // TargetFolder is copied from the reference before the hash check.
                container.TargetFolder = pathData.Target;
                // Uses the same acceptance rule as for category containers: no version and no hash
                // accepts any file, otherwise the current or a legacy hash must match.
                if ((pathData.DataVersion == null && pathData.DataHash == null) ||
                    (container.XMLDataHash.ToString() == pathData.DataHash ||
                    (container.LegacyHashList != null && container.LegacyHashList.Contains(pathData.DataHash)))) // for Legacy Container Info!!
                {
                    return container;
                }
            }
            // When the file is missing or rejected, returns the first handling container whose
            // current or legacy hash matches DataHash, or null. There is no "no hash information"
            // shortcut in this lookup.
            return this.HandlingSampleContainers.FirstOrDefault(x =>
                x.XMLDataHash.ToString() == pathData.DataHash ||
                x.LegacyHashList?.Contains(pathData.DataHash) == true);
        }

        /// <summary>
        /// 試料容器情報を生成する
        /// </summary>
        /// <returns></returns>
        public static ContainersInformation GenDefault()
        {
            // Builds the Standard set with paths in the system configuration container folder but
            // writes no files, so the result exists only in memory.
            return GenDefault(false, FolderUtil.GetSystemConfigurationContainer(true), EHandlingMachineType.Standard);
        }

        public static ContainersInformation GenDefault(string path)
        {
            // Builds the same Standard set, but writes or upgrades its files in the given folder.
            return GenDefault(true, path, EHandlingMachineType.Standard);
        }

        public static ContainersInformation GenDefault(
            bool doCreateDefaultFile,
            string checkPath,
            EHandlingMachineType machineType = EHandlingMachineType.Standard)
        {
            // Defaults are registered through CheckAndCreate with hash checking off. Two defaults
            // collide only if their file names, and so their ReadPaths, are equal, in which case
            // the later one replaces the earlier.
            ContainersInformation info = new ContainersInformation();

            // The Dish60mm default sits in a Dish list but is routed by its ContainerType in
            // AddContainer, so this local list does not decide which catalog list receives it.
            List<Dish> dishes = new List<Dish>
            {
                Dish.GenDefault_81158(),
                Dish60mm.GenDefault_GeneralDish60mm()
            };
            foreach (Dish item in dishes)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            List<PreparedSlide> slides = new List<PreparedSlide>
            {
                PreparedSlide.GenDefault_GeneralSlide(),
                PreparedSlide.GenDefault_General4WellSlide()
            };
            foreach (PreparedSlide item in slides)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            List<CoverGlassChamber> chambers = new List<CoverGlassChamber>
            {
                CoverGlassChamber.GenDefault_5232_008(),
                CoverGlassChamber.GenDefault_Lab_TekI_155409(),
                CoverGlassChamber.GenDefault_Lab_TekI_155411(),
                CoverGlassChamber.GenDefault_SCC_018()
            };
            foreach (CoverGlassChamber item in chambers)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            List<Microplate> plates = Microplate.GenDefaultListR106();
            int plateNum = 1;
            foreach (Microplate item in plates)
            {
                // Plates are numbered in the order GenDefaultListR106 returns them: the first gets
                // ID_Number "1", the second "2", and so on, before their files are checked.
                item.ID_Number = plateNum.ToString();
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
                plateNum++;
            }

            List<Dish> jigs = new List<Dish>
            {
                Dish.GenDefault_JIG()
            };
            foreach (Dish item in jigs)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            // Handling containers are generated only for the SS2000 handler (EquipmentProvider loads
            // them for it). For any other handler the handling list stays empty.
            if (machineType == EHandlingMachineType.SS2000)
            {
                var folder = FolderUtil.GetSystemConfigurationCollectionContainer();
                var collection = new List<HandlingSampleContainer>();
                // A second, independent call to GenDefaultListR106 supplies these objects, so they
                // carry no ID_Number from the loop above. Only plates with 96 wells whose handling
                // type includes the RackType flag are kept.
                collection.AddRange(Microplate.GenDefaultListR106().Where(x => 
                    x.WellCount == 96 
                    && x.HandlingContainerType.HasFlag(EHandlingSampleContainerType.RackType)));
                collection.AddRange(PCRPlate.GenDefaultList());
                foreach (HandlingSampleContainer item in collection)
                {
                    item.TargetFolder = ETargetFolder.System;
                    // Handling containers go to the separate collection folder, not to checkPath,
                    // even when a path was passed to GenDefault.
                    info.CheckAndCreateAsHandlingSampleContainer(folder, item, doCreateDefaultFile);
                }
            }

            return info;
        }

        public static ContainersInformation GenDefaultCV1000()
        {
            // Builds the CV1000 set in memory only, using the same system configuration container
            // folder as GenDefault.
            return GenDefaultCV1000(
                false,
                FolderUtil.GetSystemConfigurationContainer(true));
        }

        public static ContainersInformation GenDefaultCV1000(string path)
        {
            return GenDefaultCV1000(
                true,
                path);
        }

        private static ContainersInformation GenDefaultCV1000(
            bool doCreateDefaultFile,
            string checkPath)
        {
            // Differs from the Standard set in its dish, chamber, plate and jig definitions. It
            // creates no handling containers and assigns no plate ID numbers.
            ContainersInformation info = new ContainersInformation();

            List<Dish> dishes = new List<Dish>
            {
                Dish.GenDefault_P35G_0_14_C(),
                Dish.GenDefault_P35G_0_10_C(),
                Dish.GenDefault_351008(),
                Dish.GenDefault_3911_035(),
                Dish.GenDefault_627860(),
                Dish.GenDefault_81158(),
                Dish.GenDefault_D110300()
            };
            foreach (Dish item in dishes)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            List<PreparedSlide> slides = new List<PreparedSlide>
            {
                PreparedSlide.GenDefault_GeneralSlide(),
                PreparedSlide.GenDefault_General4WellSlide()
            };
            foreach (PreparedSlide item in slides)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            List<CoverGlassChamber> chambers = new List<CoverGlassChamber>
            {
                CoverGlassChamber.GenDefault_5232_008_CV1000(),
                CoverGlassChamber.GenDefault_Lab_TekI_155409_CV1000(),
                CoverGlassChamber.GenDefault_Lab_TekI_155411_CV1000(),
                CoverGlassChamber.GenDefault_GeneralSlideChamber_CV1000(),
            };
            foreach (CoverGlassChamber item in chambers)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            List<Microplate> plates = new List<Microplate>
            {
                Microplate.GenDefault_00019299B_200_EB_ULB(),
                Microplate.GenDefault_6007430(),
                Microplate.GenDefault_EZViewLB_MP24_5826_024(),
                Microplate.GenDefault_EZViewLB_MP384_5883_384(),
                Microplate.GenDefault_EZViewLB_MP6_5816_006(),
                Microplate.GenDefault_SensoPlate_655896(),
                Microplate.GenDefault_SensoPlate_662896(),
                Microplate.GenDefault_SensoPlate_781896()
            };
            foreach (Microplate item in plates)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            var jigs = new List<Dish>()
            {
                Dish.GenDefault_JIG_CV1000()
            };
            foreach (Dish item in jigs)
            {
                info.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            return info;
        }

        /// <summary>
        /// 使用可否チェック
        /// </summary>
        /// <param name="container"></param>
        /// <param name="isSS"></param>
        /// <returns></returns>
        public bool CanUseContainer(SampleContainer container, bool isSS)
        {
            // The exact runtime type is compared, so subclasses gain no permission. In SS mode
            // only objects whose type is exactly Dish60mm, Dish or Microplate can pass, and every
            // other type returns false.
            var type = container.GetType();
            if (isSS)
            {
                if (typeof(Dish60mm) == type && CanUseSampleContainerOfSSMode(container)) return true;
                if (typeof(Dish) == type && CanUseSampleContainerOfSSMode(container)) return true;
                if (typeof(Microplate) == type && CanUseMicroplateOfSSMode(container as Microplate)) return true;
            }
            else
            {
                // Outside SS mode every container is usable and no setting is read.
                return true;
            }
            return false;
        }

        private bool CanUseSampleContainerOfSSMode(SampleContainer item)
        {
            // Both bounds are inclusive: with a minimum of 0.16 and a maximum of 0.19, a thickness
            // of 0.17 passes and 0.20 fails.
            return (this.SamplingContainerRestrictionParameter.MinBottomThickness <= item.CoverGlassThickness_mm &&
                    item.CoverGlassThickness_mm <= this.SamplingContainerRestrictionParameter.MaxBottomThickness);
        }

        private bool CanUseMicroplateOfSSMode(Microplate item)
        {
            // A plate must pass the thickness range and also have a well count in
            // TargetWellCountList. With a list of 96 and 384, a 24-well plate fails even at a
            // valid thickness.
            return (this.CanUseSampleContainerOfSSMode(item) &&
                    this.SamplingContainerRestrictionParameter.TargetWellCountList.Contains(item.WellCount));
        }

        public List<T> FilterdContainer<T>(IEnumerable<T> source, bool isSS) where T : SampleContainer
        {
            // Returns a new list in source order; the source is enumerated once and is not
            // modified.
            var filtered = new List<T>();
            foreach (var x in source)
            {
                if (CanUseContainer(x, isSS))
                {
                    filtered.Add(x);
                }
            }
            return filtered;
        }

        /// <summary>
        /// コンテナの追加情報
        /// 成否・ハッシュチェック
        /// ターゲットフォルダ指定判断
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        bool AddContainer(SampleContainer container, bool isCheckHash)
        {
            // Returns true only when the container was appended. A matching entry is replaced at
            // the same index, so list order is kept. A container whose type matches no branch is
            // ignored and false is returned.
            bool isNew = false;
            // The jig prefix test comes first, so a container whose ProductID starts with
            // Dish.JigProductID goes to Jigs whatever its ContainerType.
            if (container.ProductID.StartsWith(Dish.JigProductID))
            {
                // Matching looks only inside the target category list, so the same path held in
                // another list is not detected.
                if (ContainsReadPath(this.Jigs, container.ReadPath, isCheckHash, container.XMLDataHash, out int? index))
                {
                    this.Jigs[index.Value] = container as Dish;
                }
                else
                {
                    this.Jigs.Add(container as Dish);
                    isNew = true;
                }
            }
            else if (container.ContainerType == ESampleContainerType.Dish)
            {
                if (ContainsReadPath(this.Dishes, container.ReadPath, isCheckHash, container.XMLDataHash, out int? index))
                {
                    this.Dishes[index.Value] = container as Dish;
                }
                else
                {
                    this.Dishes.Add(container as Dish);
                    isNew = true;
                }
            }
            else if (container.ContainerType == ESampleContainerType.Dish60mm)
            {
                if (ContainsReadPath(this.Dish60mms, container.ReadPath, isCheckHash, container.XMLDataHash, out int? index))
                {
                    this.Dish60mms[index.Value] = container as Dish60mm;
                }
                else
                {
                    this.Dish60mms.Add(container as Dish60mm);
                    isNew = true;
                }
            }
            else if (container.ContainerType == ESampleContainerType.PreparedSlide)
            {
                if (ContainsReadPath(this.PreparedSlides, container.ReadPath, isCheckHash, container.XMLDataHash, out int? index))
                {
                    this.PreparedSlides[index.Value] = container as PreparedSlide;
                }
                else
                {
                    this.PreparedSlides.Add(container as PreparedSlide);
                    isNew = true;
                }
            }
            else if (container.ContainerType == ESampleContainerType.CoverGlassChamber)
            {
                if (ContainsReadPath(this.CoverGlassChambers, container.ReadPath, isCheckHash, container.XMLDataHash, out int? index))
                {
                    this.CoverGlassChambers[index.Value] = container as CoverGlassChamber;
                }
                else
                {
                    this.CoverGlassChambers.Add(container as CoverGlassChamber);
                    isNew = true;
                }
            }
            else if (container.ContainerType == ESampleContainerType.Microplate)
            {
                if (ContainsReadPath(this.WellPlates, container.ReadPath, isCheckHash, container.XMLDataHash, out int? index))
                {
                    this.WellPlates[index.Value] = container as Microplate;
                }
                else
                {
                    this.WellPlates.Add(container as Microplate);
                    isNew = true;
                }
            }
            return isNew;
        }

        private bool AddHandlingSampleContainer(HandlingSampleContainer container, bool isCheckHash)
        {
            // Applies the same replace-or-append rule as the category lists to the single handling
            // list. FindIndex yields the first match, or -1 when there is none.
            int index = this.HandlingSampleContainers.FindIndex(x => x.ReadPath == container.ReadPath || (isCheckHash && x.XMLDataHash == container.XMLDataHash));
            var isNew = (index == -1);
            if (index == -1)
            {
                this.HandlingSampleContainers.Add(container);
            }
            else
            {
                this.HandlingSampleContainers[index] = container;
            }
            return isNew;
        }

        /// <summary>
        /// 初期値の条件をチェック。doCreateDefaultFile=trueの場合は、初期値のファイルを作成する。
        /// </summary>
        /// <param name="item"></param>
        /// <param name="doCreateDefaultFile"></param>
        void CheckAndCreate(string folder, SampleContainer item, bool doCreateDefaultFile)
        {
            // The path is the folder plus the container's file name with ".xml" appended; a name
            // "ABC" in folder F gives F\ABC.xml.
            string path = Path.Combine(folder, item.FileInformation.Name + ".xml");
            item.ReadPath = path;
            // Registration happens before any file work and without hash checking, so the entry
            // exists even if the save later fails. SaveSampleContainerFile may still rename the
            // file and update ReadPath on this same object.
            this.AddContainer(item, false);
            if (doCreateDefaultFile)
            {
                // The static renaming flags are passed with their values at the time of this call.
                SaveSampleContainerFile(folder, item, path, isLatestNameWithNew, isLatestNameWithUpdate);
            }
        }

        private void CheckAndCreateAsHandlingSampleContainer(string folder, HandlingSampleContainer item, bool doCreateDefaultFile)
        {
            string path = Path.Combine(folder, item.FileInformation.Name + ".xml");
            item.ReadPath = path;
            this.AddHandlingSampleContainer(item, false);
            if (doCreateDefaultFile)
            {
                SaveSampleContainerFile(folder, item, path, isLatestNameWithNew, isLatestNameWithUpdate);
            }
        }

        private static void SaveSampleContainerFile(string folder, SampleContainer item, string path, bool isLatestNameWithNew, bool isLatestNameWithUpdate)
        {
            // A missing file is written directly. This branch is outside the try block, so a save
            // error here reaches the caller.
            if (!File.Exists(path))
            {
                // With renaming on creation, UpdateFilename may change FileInformation.Name, and
                // both the target path and ReadPath follow the new name.
                if (isLatestNameWithNew)
                {
                    item.UpdateFilename();
                    path = Path.Combine(folder, item.FileInformation.Name + ".xml");

                    item.ReadPath = path;
                }
                item.Save(path);
                return;
            }
            try
            {
                // The existing file is read only for its version; none of its contents are merged
                // into item.
                var existing = SampleContainer.Load(path, false);
                // Versions are compared as decimal numbers, not as text. "1.10" parses to 1.1,
                // which is lower than 1.2, so a file at 1.2 is not replaced by an item at 1.10.
                // Equal versions also leave the file untouched.
                if (decimal.Parse(existing.FileInformation.Version) < decimal.Parse(item.FileInformation.Version))
                {
                    if (isLatestNameWithUpdate)
                    {
                        string oldName = item.FileInformation.Name;
                        item.UpdateFilename();
                        // The old file is deleted only when the name actually changed; otherwise
                        // the save below overwrites it in place.
                        if (item.FileInformation.Name != oldName)
                        {
                            File.Delete(path);
                            path = Path.Combine(folder, item.FileInformation.Name + ".xml");
                            item.ReadPath = path;
                        }
                    }
                    item.Save(path);
                }
            }
            catch (Exception ex)
            {
                // Parse, load, delete and save failures in the upgrade branch are all logged and
                // swallowed. The existing file is left as it was, unless the delete had already
                // succeeded.
                Provider.Current.WriteLog(new HandledException()
                {
                    Information = "CheckAndCreate Error," + path,
                    InnerException = ex
                });
            }
        }

        /// <summary>
        /// containersからreadPathかuseCheckHashでhashを使って同一性を確認して、
        /// 同じものがあればそのインデックスを返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="containeres"></param>
        /// <param name="path"></param>
        /// <param name="useCheckHash"></param>
        /// <param name="hash"></param>
        /// <param name="targetIndex"></param>
        /// <returns></returns>
        private bool ContainsReadPath<T>(List<T> containeres, string path, bool useCheckHash, int hash, out int? targetIndex) where T : SampleContainer
        {
            // targetIndex stays null whenever false is returned, so callers read index.Value only
            // after a true result.
            targetIndex = null;
            for (int i = 0; i < containeres.Count; i++)
            {
                T item = containeres[i];
                // The first entry matching by ReadPath, or by XMLDataHash when useCheckHash is
                // set, wins, and later duplicates are not examined.
                if (item.ReadPath == path || (useCheckHash && item.XMLDataHash == hash))
                {
                    targetIndex = i;
                    return true;
                }
            }
            return false;
        }
    }
}
