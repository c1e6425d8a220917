/*
 * Keeps three in-memory lists of attachment definitions (base, additional and collection) in step
 * with the XML files they come from. The folder loaders parse every file whose name matches a
 * pattern and merge each result into its list by ReadPath, so an entry with the same ReadPath is
 * replaced and any other is appended. Save, Add and Remove write or delete the backing file and
 * log a failed write or delete instead of throwing. Lookups find an entry by ID, by a measured
 * stage height falling inside a detection range, or by a PathData reference read from a protocol,
 * which is matched by stored hash when one is present. GenDefault builds a new instance from
 * built-in defaults and writes any file that is missing or has an older version on disk, and
 * FilterMode must be set before the one-argument GetAttachmentFromID is used.
 */
using LocalizeResource = Welbetor.LS.ICM.LocalizeResource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;
using System.IO;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 此為試藥的資訊。
    /// </summary>
    public class AttachmentsInformation
    {
        /// <summary>
        /// Decides which attachment kinds the one-argument GetAttachmentFromID can see. GenDefault
        /// never sets it, so a new instance starts at the enum's zero value.
        /// </summary>
        public EMachineType FilterMode { get; set; }
        /// <summary>
        /// 試藥容器。
        /// </summary>
        private List<Attachment> attachmentList = new List<Attachment>();
        /// <summary>
        /// 試藥容器。
        /// </summary>
        public List<Attachment> AttachmentList
        {
            get { return attachmentList; }
            // Replaces the whole list. Assigning null makes every later lookup, load or add on
            // base attachments throw, because none of them check the list for null.
            set { attachmentList = value; }
        }

        /// <summary>
        /// 追加試藥容器。
        /// </summary>
        private List<AdditionalAttachment> additionalAttachmentList = new List<AdditionalAttachment>();
        /// <summary>
        /// 追加試藥容器。
        /// </summary>
        public List<AdditionalAttachment> AdditionalAttachmentList
        {
            get { return additionalAttachmentList; }
            // Replaces the whole list. Of the methods here, only the height lookup tolerates a
            // null list; the ID lookup, the loaders and the add methods all throw on it.
            set { additionalAttachmentList = value; }
        }

        /// <summary>
        /// None of the collection methods check this list for null, so assigning null makes them
        /// throw.
        /// </summary>
        public List<CollectionAttachment> CollectionAttachmentList { get; set; } = new List<CollectionAttachment>();

        /// <summary>
        /// id轉試藥
        /// </summary>
        /// <param name="id">試藥ID</param>
        /// <returns>試藥資訊</returns>
        public Attachment GetAttachmentFromID(string id)
        {
            // Each machine type sees only its own attachment kinds. ICM excludes the CQ and HM
            // kinds, and every other type (CQ among them) sees only the CQ kinds.
            // SingleOrDefault throws if two visible entries share an ID.
            if (FilterMode == EMachineType.ICM)
            {
                // Returns null when no visible entry carries the ID. A null id matches only an
                // entry whose ID is also null.
                return AttachmentList.SingleOrDefault(
                    item => item.AttachmentType != EAttachmentType.CQAttachment
                         && item.AttachmentType != EAttachmentType.CQAttachmentEnviroment
                         && item.AttachmentType != EAttachmentType.HMAttachment
                         && item.ID == id);
            }
            else
            {
                return AttachmentList.SingleOrDefault(
                    item => (item.AttachmentType == EAttachmentType.CQAttachment
                          || item.AttachmentType == EAttachmentType.CQAttachmentEnviroment) 
                         && item.ID == id);
            }
        }
        /// <summary>
        /// IDからAttachmentを取得
        /// </summary>
        /// <param name="type">Attachmentの種別。</param>
        /// <param name="id">Attachmentが持つID。</param>
        /// <returns>AttachmentのID。</returns>
        public Attachment GetAttachmentFromID(EAttachmentType type, string id)
        {
            // This overload ignores FilterMode, so it can reach the CQ and HM kinds that the
            // one-argument overload hides. Two entries with the same type and ID make
            // SingleOrDefault throw.
            return AttachmentList.SingleOrDefault(
                    item => item.AttachmentType == type
                            && item.ID == id);
        }
        /// <summary>
        /// ID轉追加試藥
        /// </summary>
        /// <param name="id">試藥ID</param>
        /// <returns>追加試藥資訊</returns>
        public AdditionalAttachment GetAdditionalAttachmentFromID(string id)
        {
            // Duplicate IDs are reported in a modal warning that names the system configuration
            // attachment folder. The SingleOrDefault below still throws for them, so the user sees
            // the warning just before the exception.
            if (AdditionalAttachmentList.Where(shpInfo => shpInfo.ID == id).Count() > 1)
            {
                string warningMessage = string.Format(LocalizeResource.Properties.Resources.MSG_GetAttachment_WarningMSG2, FolderUtil.GetSystemConfigurationAttachment());
                MessageBox.Show(LocalizeResource.Properties.Resources.MSG_GetAttachment_WarningMSG1 + Environment.NewLine + warningMessage + Environment.NewLine + LocalizeResource.Properties.Resources.MSG_GetAttachment_WarningMSG3, LocalizeResource.Properties.Resources.COMMON_MSG_Warning);
            }
            AdditionalAttachment aAtt = AdditionalAttachmentList.SingleOrDefault(shpInfo => shpInfo.ID == id);
            // There are three outcomes: a match returns the entry; no match with a non-null id
            // returns the UnknownAddtionalAttachment placeholder; no match with a null id returns
            // null.
            if (aAtt != null)
            {
                return aAtt;
            }
            else if (id != null)
            {
                return AdditionalAttachment.UnknownAddtionalAttachment;
            }
            // Reached only when id is null and nothing matched, so aAtt is null here.
            return aAtt;
        }

        /// <summary>
        /// 追加試藥の高さからAttachmentに登録されてるのを全部を検索して、確認できたら、返す、見つからなかったらnullを返す。
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        public AdditionalAttachment GetAdditionalAttachment(decimal height)
        {
            // Returns the first entry whose range holds height, with both bounds included, so list
            // order decides overlaps. For example, with ranges [10,20] and [20,30], a height of 20
            // returns the first. A null list, null entry or null range simply fails to match,
            // because the null-conditional chain yields null and a comparison with null is false.
            return AdditionalAttachmentList?.FirstOrDefault(
                    x => x?.DetectionRangeOfHeight?.Min <= height
                      && height <= x?.DetectionRangeOfHeight?.Max);
        }
        /// <summary>
        /// id轉試藥
        /// </summary>
        /// <param name="id">試藥ID</param>
        /// <returns>試藥資訊</returns>
        public CollectionAttachment GetCollectionAttachmentFromID(string id)
        {
            // Matches on ID alone, with no type or FilterMode filter. Duplicate IDs throw.
            return CollectionAttachmentList.SingleOrDefault(x => x.ID == id);
        }

        /// <summary>
        /// 試藥の高さ及び種別からAttachmentに登録されてるのを全部を検索して、確認できたら、返す、見つからなかったらnullを返す。
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        public CollectionAttachment GetCollectionAttachment(decimal height, CollectionAttachmentType position)
        {
            // Here the position check short-circuits first, so only an entry at the requested
            // position with a null DetectionRangeOfHeight throws. The additional-attachment
            // version guards that case against null.
            return CollectionAttachmentList.FirstOrDefault(
                    x => x.AttachmentType == position &&
                         x.DetectionRangeOfHeight.Min <= height
                      && height <= x.DetectionRangeOfHeight.Max);
        }

        /// <summary>
        /// 該当試藥台が空状態かの確認
        /// </summary>
        /// <param name="height">対象装置の測定位置の活性化有無がtrueの判定サンプルステージ高さ</param>
        /// <param name="position">試藥台位置情報</param>
        /// <returns></returns>
        public bool IsCollectionAttchmentEmpty(decimal height, CollectionAttachmentType position)
        {
            // An empty stage reads a height inside a fixed window, bounds included. For example,
            // -10.5 is empty on the MicroPlateStage, and -7.0 is empty on the DirectMS stage
            // (SS2000CollectionOption, GenDefault_DirectMS's type). Any
            // other position throws.
            if (position == CollectionAttachmentType.MicroPlateStage)
            {
                // Both bounds count as empty: -11.8 and -9.8 return true, while -9.79 returns
                // false.
                return -11.8m <= height && height <= -9.8m;
            }
            else if (position == CollectionAttachmentType.SS2000CollectionOption)
            {
                // Both bounds count as empty: -8.7 and -6.7 return true, while -6.6 returns false.
                return -8.7m <= height && height <= -6.7m;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// GUIの起動時に試薬のXMLファイルを新しくロードしたデータがあれば、
        /// これを新しいファイルをロードする・
        /// </summary>
        /// <param name="path"></param>
        public void LoadAttachment(string path)
        {
            var att = Attachment.Load(path);
            // A file that loads as null is skipped without a log entry, unlike the folder loader.
            if (att != null)
            {
                // The merge is keyed on ReadPath: an entry with an equal ReadPath is replaced in
                // place, and otherwise the attachment is appended.
                AddAttachment(att);
            }
        }
        /// <summary>
        /// 指定されたフォルダーから試Yaknote関連のXMLをYaknote一覧の取得 
        /// </summary>
        /// <param name="folderPath"></param>
        public void LoadAttachments(string folderPath)
        {
            // Only files directly in the folder that match Base_*.xml are read. A missing folder
            // makes Directory.GetFiles throw, and that exception is not caught here.
            var attXmls = Directory.GetFiles(folderPath, "Base_*.xml");

            foreach (var xml in attXmls)
            {
                var att = Attachment.Load(xml);
                if (att == null)
                {
                    // Logs the failure and moves on, so one unreadable file does not stop the rest
                    // of the folder from loading.
                    Provider.Current.WriteLog(new TraceLog { ClassName = GetType().ToString(), MethodName = "LoadAttachments()", Information = "Load error is" + xml + ".", });
                    continue;
                }
                AddAttachment(att);
            }
        }

        /// <summary>
        /// GUIの起動時に試薬のXMLファイルを新しくロードしたデータがあれば、
        /// これを新しいファイルをロードする・
        /// </summary>
        /// <param name="path"></param>
        public void LoadAdditionalAttachment(string path)
        {
            // As with base attachments, a null load is skipped without logging, and a success is
            // merged by ReadPath.
            var att = AdditionalAttachment.Load(path);
            if (att != null)
            {
                AddAdditionalAttachment(att);
            }
        }
        /// <summary>
        /// 指定されたフォルダーから追加試薬関連のXMLをYaknote一覧の取得 
        /// </summary>
        /// <param name="folderPath"></param>
        public void LoadAdditionalAttachments(string folderPath)
        {
            // Only files directly in the folder that match Add_*.xml are read, and the same
            // per-file skip-and-log rule applies.
            var attXmls = Directory.GetFiles(folderPath, "Add_*.xml");
            foreach (var xml in attXmls)
            {
                var att = AdditionalAttachment.Load(xml);
                if (att == null)
                {
                    Provider.Current.WriteLog(new TraceLog { ClassName = GetType().ToString(), MethodName = "LoadAttachments()", Information = "Load error is" + xml + ".", });
                    continue;
                }
                AddAdditionalAttachment(att);
            }
        }

        /// <summary>
        /// 指定されたフォルダーから回収アタッチメント関連のXMLの一覧の取得 
        /// </summary>
        /// <param name="folderPath"></param>
        public void LoadCollectionAttachments(string folderPath)
        {
            // Uses the same Base_*.xml pattern as LoadAttachments, so the two kinds are told apart
            // only by the folder passed in.
            var attXmls = Directory.GetFiles(folderPath, "Base_*.xml");
            foreach (var xml in attXmls)
            {
                var att = CollectionAttachment.Load(xml);
                if (att == null)
                {
                    Provider.Current.WriteLog(new TraceLog() { ClassName = GetType().ToString(), MethodName = nameof(this.LoadCollectionAttachments), Information = "Load error is" + xml + ".", });
                    continue;
                }
                AddCollectionAttachment(att);
            }
        }

        /// <summary>
        /// 試薬のXMLファイルの保存。
        /// </summary>
        /// <param name="attachment">該当試薬。</param>
        public void SaveAttachment(Attachment attachment)
        {
            try
            {
                // Writes back to ReadPath, the path set when the entry was added or given a
                // default file. The list is not touched, and a failure is logged with the path and
                // the exception message.
                attachment.Save(attachment.ReadPath);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog { ClassName = GetType().ToString(), MethodName = "SaveAttachment()", Information = "Save error is" + attachment.ReadPath + "," + ex.Message, });
            }
        }

        /// <summary>
        /// 試薬のXMLファイルの保存。
        /// </summary>
        /// <param name="attachment">該当試薬。</param>
        public void AddAttachment(Attachment attachment, string path)
        {
            // Appends without checking ReadPath, unlike the private merge, so adding twice for one
            // path gives two entries. The entry stays in the list even if the save below fails.
            AttachmentList.Add(attachment);
            try
            {
                // ReadPath is set before saving, so the failure log and later SaveAttachment or
                // RemoveAttachment calls use this path.
                attachment.ReadPath = path;
                attachment.Save(path);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog { ClassName = GetType().ToString(), MethodName = "AddAttachment()", Information = "Save error is" + attachment.ReadPath + "," + ex.Message, });
            }
        }

        /// <summary>
        /// 削除試薬の保存。
        /// </summary>
        /// <param name="attachment">該当試薬。</param>
        public void RemoveAttachment(Attachment attachment)
        {
            // The entry leaves memory first. If the delete then fails, the file stays on disk, and
            // a later folder scan can load it again. File.Delete does not throw for a file that is
            // already gone, so only errors such as a null or invalid path or a locked file reach
            // the log.
            AttachmentList.Remove(attachment);
            try
            {
                System.IO.File.Delete(attachment.ReadPath);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog { ClassName = GetType().ToString(), MethodName = "RemoveAttachment()", Information = "Remove error is" + attachment.ReadPath + "," + ex.Message, });
            }
        }

        /// <summary>
        /// 追加試薬のXMLファイルの保存。
        /// </summary>
        /// <param name="AdditionalAttachment">該当追加試薬。</param>
        public void SaveAdditionalAttachment(AdditionalAttachment addAttachment)
        {
            try
            {
                // Writes to the entry's ReadPath and leaves the list unchanged; a failure is
                // logged, not thrown.
                addAttachment.Save(addAttachment.ReadPath);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog { ClassName = GetType().ToString(), MethodName = "SaveAdditionalAttachment()", Information = "Save error is" + addAttachment.ReadPath + "," + ex.Message, });
            }
        }

        /// <summary>
        /// 追加試薬のXMLファイルの保存。
        /// </summary>
        /// <param name="addAttachment">該当試薬。</param>
        public void AddAdditionalAttachment(AdditionalAttachment addAttachment, string path)
        {
            // Appends without a ReadPath check, then sets ReadPath and saves. The entry stays
            // listed even if the save fails.
            AdditionalAttachmentList.Add(addAttachment);
            try
            {
                addAttachment.ReadPath = path;
                addAttachment.Save(path);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog { ClassName = GetType().ToString(), MethodName = "AddAdditionalAttachment()", Information = "Save error is" + addAttachment.ReadPath + "," + ex.Message, });
            }
        }

        /// <summary>
        /// 追加試薬のXMLファイルの削除。
        /// </summary>
        /// <param name="attachment">該当試薬。</param>
        public void RemoveAdditionalAttachment(AdditionalAttachment addAttachment)
        {
            // Removal from memory happens even when the file delete fails, and that failure is
            // only logged.
            AdditionalAttachmentList.Remove(addAttachment);
            try
            {
                System.IO.File.Delete(addAttachment.ReadPath);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog { ClassName = GetType().ToString(), MethodName = "RemoveAdditionalAttachment()", Information = "Remove error is" + addAttachment.ReadPath + "," + ex.Message, });
            }
        }

        /// <summary>
        /// PathData情報を基づき、対応なAttachmentを返す
        /// </summary>
        public Attachment GetAttachment(PathData pathData, string protocolFolder)
        {
            // A protocol without this reference yields null.
            if (pathData == null)
            {
                return null;
            }

            Attachment att = null;
            // Targets other than System and SameFolder return null.
            if (pathData.Target == ETargetFolder.System)
            {
                string path = Path.Combine(FolderUtil.GetSystemSettingFolder(true), pathData.Value);
                // The System case returns the object freshly loaded from the file, not the entry
                // held in AttachmentList.
                att = GetAttachment_System(pathData, path);
            }
            else if (pathData.Target == ETargetFolder.SameFolder)
            {
                var path = Path.Combine(protocolFolder, pathData.Value);
                if (File.Exists(path))
                {
                    var tempAtt = Attachment.Load(path);
                    // When the file sits beside the protocol, only its ID is used, and the result
                    // is the listed entry with that ID as filtered by FilterMode; hashes are not
                    // compared. If Load returns null, reading tempAtt.ID throws
                    // NullReferenceException.
                    att = GetAttachmentFromID(tempAtt.ID);
                }
                else
                {
                    // With no file beside the protocol, the reference can only be matched against
                    // the loaded list by its stored hash.
                    att = GetAttachment_SameFolderNoExists(pathData);
                }
            }
            // Null for any Target other than System or SameFolder.
            return att;
        }

        /// <summary>
        /// 場合１:システム設定フォルダーのAttachmentの検索
        /// </summary>
        /// <param name="pathData">プロトコルファイルに記載されている情報。</param>
        /// <param name="path">検索場所のパス</param>
        /// <returns></returns>
        Attachment GetAttachment_System(PathData pathData, string path)
        {
            Attachment att = null;

            if (File.Exists(path))
            {
                var temp = Attachment.Load(path);
                // The file is accepted in one of three cases: the PathData has neither a
                // DataVersion nor a DataHash, so any file content is taken; the file's current
                // hash string equals DataHash; or DataHash is in the file's LegacyHashList. If
                // only one of DataVersion and DataHash is null, the first case fails and the hash
                // cases decide.
                if ((pathData.DataVersion == null && pathData.DataHash == null)
                    || (temp.XMLDataHash.ToString() == pathData.DataHash
                        || (temp.LegacyHashList != null && temp.LegacyHashList.Contains(pathData.DataHash))))
                {
                    att = temp;
                }
            }
            // Null when the file is missing or none of the three acceptance cases held.
            return att;
        }

        /// <summary>
        /// 場合2-①：同じフォルダの場合だが、ファイルが存在しない)
        /// さっきインポートされたファイルの検索
        /// </summary>
        /// <param name="pathData">プロトコルファイルに記載されている情報。</param>
        /// <returns></returns>
        Attachment GetAttachment_SameFolderNoExists(PathData pathData)
        {
            Attachment att = null;

            // 旧バージョンのPathDataにはDataHashが記録されていないことに注意。
            if ((pathData.DataVersion != null) && (pathData.DataHash != null))
            {
                // The first entry whose current hash string or LegacyHashList matches is returned,
                // so list order decides ties. Unlike the System case, a reference without a hash
                // never matches anything.
                foreach (var item in this.attachmentList)
                {
                    if ((pathData.DataHash == item.XMLDataHash.ToString())
                        || ((item.LegacyHashList != null) && (item.LegacyHashList.Contains(pathData.DataHash))))
                    {
                        //DataVersionではなくType情報で比較することに注意。
                        //(バージョンを利用した比較では、DataHashを事前に保存できないので、正しく比較できない可能性がある。
                        att = item;
                        break;
                    }
                }
            }
            return att;
        }

        /// <summary>
        /// PathData情報を基づき、対応なAdditionalAttachmentを返す
        /// </summary>
        public AdditionalAttachment GetAdditionalAttachment(PathData pathData, string protocolFolder)
        {
            if (pathData == null)
            {
                return null;
            }

            AdditionalAttachment addAtt = null;
            if (pathData.Target == ETargetFolder.System)
            {
                string path = Path.Combine(FolderUtil.GetSystemSettingFolder(true), pathData.Value);
                // Like the base System case, the result is a fresh load from the file and is not
                // taken from the list.
                addAtt = GetAdditionalAttachment_System(pathData, path);
            }
            else if (pathData.Target == ETargetFolder.SameFolder)
            {
                var path = Path.Combine(protocolFolder, pathData.Value);
                if (File.Exists(path))
                {
                    // Unlike the base and collection lookups, an existing file beside the protocol
                    // is matched by hash content rather than by ID.
                    addAtt = GetAdditionalAttachment_SameFolderExists(pathData, path);
                }
                else
                { // AdditionalAttachmentXmlファイルが存在しない場合（インポートされたXmlファイルだと思われる)
                    addAtt = GetAdditionalAttachment_SameFolderNoExists(pathData);
                }

            }
            return addAtt;
        }

        /// <summary>
        /// 場合１:システム設定フォルダーのAttachmentの検索
        /// </summary>
        /// <param name="pathData">プロトコルファイルに記載されている情報。</param>
        /// <param name="path">検索場所のパス</param>
        /// <returns></returns>
        AdditionalAttachment GetAdditionalAttachment_System(PathData pathData, string path)
        {
            AdditionalAttachment addAtt = null;

            if (File.Exists(path))
            {
                var temp = AdditionalAttachment.Load(path);
                if ((pathData.DataVersion == null && pathData.DataHash == null)
                    || (temp.XMLDataHash.ToString() == pathData.DataHash
                        || (temp.LegacyHashList != null && temp.LegacyHashList.Contains(pathData.DataHash))))
                {
                    addAtt = temp;
                }
            }
            return addAtt;
        }

        /// <summary>
        /// 場合２:同じフォルダの場合(DataVersion のみを基づいて追加試薬のXmlファイルを判定)
        /// </summary>
        /// <param name="pathData">プロトコルファイルに記載されている情報。</param>
        /// <param name="path">検索場所のパス</param>
        /// <returns></returns>
        AdditionalAttachment GetAdditionalAttachment_SameFolderExists(PathData pathData, string path)
        {
            AdditionalAttachment addAtt = null;

            AdditionalAttachment temp = AdditionalAttachment.Load(path);
            foreach (var item in this.additionalAttachmentList)
            {
                // An entry matches when both its XMLDataHash (compared with ==, not through
                // ToString) and the text of its hash information element equal the loaded file's.
                // It also matches when its LegacyHashList holds the PathData's DataHash, not the
                // file's.
                if (((item.XMLDataHash == temp.XMLDataHash) && (item.GetHashInformationElement().ToString() == temp.GetHashInformationElement().ToString()))
                    || ((item.LegacyHashList != null) && (item.LegacyHashList.Contains(pathData.DataHash))))
                {
                    //データバージョンではなくType情報で比較することに注意。
                    //(バージョンを利用した比較では、DataHashを事前に保存できないので、正しく比較できない可能性がある。
                    addAtt = item;
                    break;
                }
            }

            // データ比較できなかったら、一旦作る
            if (addAtt == null)
            {
                // The fallback is the loaded file itself. It is not added to
                // AdditionalAttachmentList, so later ID lookups do not find it.
                addAtt = temp;
            }

            return addAtt;
        }

        /// <summary>
        /// 場合2-①：同じフォルダの場合だが、ファイルが存在しない)
        /// さっきインポートされたファイルの検索
        /// </summary>
        /// <param name="pathData">プロトコルファイルに記載されている情報。</param>
        /// <returns></returns>
        AdditionalAttachment GetAdditionalAttachment_SameFolderNoExists(PathData pathData)
        {
            AdditionalAttachment addAtt = null;

            // 旧バージョンのPathDataにはDataHashが記録されていないことに注意。
            if ((pathData.DataVersion != null) && (pathData.DataHash != null))
            {
                // The same first-match-by-hash rule as for base attachments, applied to the
                // additional list.
                foreach (var item in this.additionalAttachmentList)
                {
                    if ((pathData.DataHash == item.XMLDataHash.ToString())
                        || ((item.LegacyHashList != null) && (item.LegacyHashList.Contains(pathData.DataHash))))
                    {
                        //DataVersionではなくType情報で比較することに注意。
                        //(バージョンを利用した比較では、DataHashを事前に保存できないので、正しく比較できない可能性がある。
                        addAtt = item;
                        break;
                    }
                }
            }
            return addAtt;
        }


        /// <summary>
        /// PathData情報を基づき、対応なCollectionAttachmentを返す
        /// </summary>
        public CollectionAttachment GetCollectionAttachment(PathData pathData, string protocolFolder)
        {
            if (pathData is null)
            {
                return null;
            }

            CollectionAttachment collectAtt = null;
            if (pathData.Target == ETargetFolder.System)
            {
                string path = Path.Combine(FolderUtil.GetSystemSettingFolder(true), pathData.Value);
                collectAtt = GetCollectionAttachment_System(pathData, path);
            }
            else if (pathData.Target == ETargetFolder.SameFolder)
            {
                var path = Path.Combine(protocolFolder, pathData.Value);
                if (File.Exists(path))
                {
                    var tempAtt = CollectionAttachment.Load(path);
                    // An existing file beside the protocol gives only its ID. The lookup by ID has
                    // no type filter and throws if two collection entries share that ID.
                    collectAtt = GetCollectionAttachmentFromID(tempAtt.ID);
                }
                else
                {
                    collectAtt = GetCollectionAttachment_SameFolderNoExists(pathData);
                }

            }
            return collectAtt;
        }

        /// <summary>
        /// 場合１:システム設定フォルダーのCollectionAttachmentの検索
        /// </summary>
        /// <param name="pathData">プロトコルファイルに記載されている情報。</param>
        /// <param name="path">検索場所のパス</param>
        /// <returns></returns>
        CollectionAttachment GetCollectionAttachment_System(PathData pathData, string path)
        {
            CollectionAttachment collection = null;

            if (File.Exists(path))
            {
                var temp = CollectionAttachment.Load(path);
                // Unlike the base and additional cases, LegacyHashList is not consulted here; only
                // the accept-anything case and an exact current-hash match are used.
                if ((pathData.DataVersion == null && pathData.DataHash == null)
                    || (temp.XMLDataHash.ToString() == pathData.DataHash))
                {
                    collection = temp;
                }
            }
            return collection;
        }


        /// <summary>
        /// 場合2-①：同じフォルダの場合だが、ファイルが存在しない)
        /// さっきインポートされたファイルの検索
        /// </summary>
        /// <param name="pathData">プロトコルファイルに記載されている情報。</param>
        /// <returns></returns>
        CollectionAttachment GetCollectionAttachment_SameFolderNoExists(PathData pathData)
        {
            CollectionAttachment collect = null;

            // 旧バージョンのPathDataにはDataHashが記録されていないことに注意。
            if ((pathData.DataVersion != null) && (pathData.DataHash != null))
            {
                foreach (var item in this.CollectionAttachmentList)
                {
                    // Only the current hash is compared, because collection attachments are not
                    // matched against legacy hashes here.
                    if (pathData.DataHash == item.XMLDataHash.ToString())
                    {
                        //DataVersionではなくType情報で比較することに注意。
                        //(バージョンを利用した比較では、DataHashを事前に保存できないので、正しく比較できない可能性がある。
                        collect = item;
                        break;
                    }
                }
            }
            return collect;
        }

        /// <summary>
        /// インストール時にフォルダ内のXMLを検索して、用意してほしいattachmentのXMLが見使えなかったら、default情報でXmlを作る
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static AttachmentsInformation GenDefault(string path, EMachineType machineType, EHandlingMachineType hmtype)
        {
            // The public entry always passes true, so defaults that are missing or older on disk
            // get written.
            return GenDefault(true, path, machineType, hmtype);
        }

        private static AttachmentsInformation GenDefault(bool doCreateDefaultFile, string checkPath, EMachineType machineType, EHandlingMachineType hmtype)
        {
            // FilterMode is left at its default on the new instance.
            AttachmentsInformation retInfo = new AttachmentsInformation();
            // The two ICM base attachments are part of every default set.
            List<Attachment> infos = new List<Attachment>()
            {
                Attachment.GenDefault_ICMAttachment(),
                Attachment.GenDefault_ICMAttachmentEnviroment(),
            };

            // The seven additional attachments listed here are created for every machine and
            // handling type.
            List<AdditionalAttachment> aAts = new List<AdditionalAttachment>()
            {
                AdditionalAttachment.GenDefault_3Dish(),
                AdditionalAttachment.GenDefault_4Slide(),
                AdditionalAttachment.GenDefault_CoverGlassChamber(),
                AdditionalAttachment.GenDefault_Dish60mm(),
                AdditionalAttachment.GenDefault_Left_Dish_Jig("Left_1Dish_Jig"),
                AdditionalAttachment.GenDefault_Center_Slide_Jig("Center_Slide_Jig"),
                AdditionalAttachment.GenDefault_Right_Slide_Jig("Right_Slide_Jig"),
            };

            // An SS2000-family handling unit adds two more additional attachments and then
            // converts all nine in place. The check is IsSS2000(), which is broader than the exact
            // SS2000 test used for collection attachments further down.
            if (hmtype.IsSS2000())
            {
                aAts.Add(AdditionalAttachment.GenDefault_3Dish2());
                aAts.Add(AdditionalAttachment.GenDefault_Cleaning());
                ConverToSS2000(aAts);
            }

            // The CQV additions come after the SS2000 conversion, so these three jigs keep their
            // coordinates unconverted on every handling type.
            if (machineType.IsCQV())
            {
                infos.Add(Attachment.GenDefault_CQAttachmentEnviroment());
                aAts.Add(AdditionalAttachment.GenDefault_Left_Dish_Jig_CQV());
                aAts.Add(AdditionalAttachment.GenDefault_Center_Slide_Jig_CQV());
                aAts.Add(AdditionalAttachment.GenDefault_Right_Slide_Jig_CQV());
            }

            // Each default gets its file path set, is merged into the list by that path, and is
            // written to checkPath if missing or older there.
            foreach (var item in infos)
            {
                retInfo.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            foreach (var item in aAts)
            {
                retInfo.CheckAndCreate(checkPath, item, doCreateDefaultFile);
            }

            // Collection attachments exist only for the SS2000 handling unit (EquipmentProvider loads
            // them for it). They go to their own
            // configuration folder rather than to checkPath.
            if (hmtype == EHandlingMachineType.SS2000)
            {
                // The five collection defaults are built for the exact SS2000 handling type only.
                List<CollectionAttachment> conllectionAtts = new List<CollectionAttachment>();
                conllectionAtts.Add(CollectionAttachment.GenDefault_Microplate(CollectionAttachmentType.MicroPlateStage, EHandlingSampleContainerType.MicroplateZBottom));
                conllectionAtts.Add(CollectionAttachment.GenDefault_PCR());
                conllectionAtts.Add(CollectionAttachment.GenDefault_PCRBlock100());
                conllectionAtts.Add(CollectionAttachment.GenDefault_PCRBlock200());
                conllectionAtts.Add(CollectionAttachment.GenDefault_DirectMS());
                string collectionConfigPath = FolderUtil.GetSystemConfigurationCollectionAttachment();
                foreach (var item in conllectionAtts)
                {
                    retInfo.CheckAndCreateAsCollectionAttachment(collectionConfigPath, item, doCreateDefaultFile);
                }
            }

            return retInfo;
        }


        /// <summary>
        /// Mutates the given defaults in place. Every holder's center has X and Y negated, a
        /// half-turn about the origin. For 3-dish IDs, columns 1 and 3 swap and the holders are
        /// re-sorted by column, so a holder at (12.5, -3) in column 1 becomes (-12.5, 3) in column
        /// 3 and moves to the end. For the 4-slide ID, each container site origin shifts by -0.4 in
        /// X and -0.3 in Y, and legacy hashes are dropped.
        /// </summary>
        static void ConverToSS2000(List<AdditionalAttachment> aAt)
        {
            foreach (var addOneAtt in aAt)
            {
                foreach (var holder in addOneAtt.HolderInfoList)
                {
                    holder.Center.X = -holder.Center.X;
                    holder.Center.Y = -holder.Center.Y;
                    if (AdditionalAttachment.Is3DishID(addOneAtt.ID))
                    {
                        switch (holder.WellColumn)
                        {
                            // The swap mirrors the column order so it matches the negated X
                            // centers; column 2 maps to itself, and any other value is left alone.
                            case 1:
                                holder.WellColumn = 3;
                                break;
                            case 2:
                                holder.WellColumn = 2;
                                break;
                            case 3:
                                holder.WellColumn = 1;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (addOneAtt.ID == AdditionalAttachment.ID_4Slide)
                    {
                        foreach (var cS in holder.ContainerSites)
                        {
                            // Site origins are only shifted, not negated like the holder centers.
                            cS.Origine.X -= 0.4m;
                            cS.Origine.Y -= 0.3m;
                        }
                    }
                }
                if (AdditionalAttachment.Is3DishID(addOneAtt.ID))
                {
                    // OrderBy keeps the original order among equal columns, and ToList puts a new
                    // list on the attachment.
                    var sortedList = addOneAtt.HolderInfoList.OrderBy(hi => hi.WellColumn);
                    addOneAtt.HolderInfoList = sortedList.ToList();
                }
                else if (addOneAtt.ID == AdditionalAttachment.ID_4Slide)
                {
                    addOneAtt.LegacyHashList = null; // Y方向がずれるため、旧ハッシュを使用しない
                }
            }
        }

        /// <summary>
        /// 試薬のXMLファイルの保存。
        /// </summary>
        /// <param name="atts">リンクされてる全部試薬。</param>
        /// <returns>検索場所の存在確認。</returns>
        bool AddAttachment(Attachment attachment)
        {
            // Replace-or-append keyed on ReadPath, returning true only when appended. The string
            // comparison is exact and ordinal, so paths that differ only in case or separators
            // become separate entries. Two null ReadPaths count as equal.
            bool newAdd = false;
            int? index = null;
            for (int i = 0; i < AttachmentList.Count; i++)
            {
                if (AttachmentList[i].ReadPath == attachment.ReadPath)
                {
                    index = i;
                    break;
                }
            }

            if (index != null)
            {
                // A replacement keeps the old entry's position in the list.
                AttachmentList[index.Value] = attachment;
            }
            //新規登録の場合
            else
            {
                AttachmentList.Add(attachment);
                newAdd = true;
            }
            return newAdd;
        }

        /// <summary>
        /// ディフォールト試薬のXMLファイルの保存。
        /// </summary>
        /// <param name="folder">保存場所。</param>
        /// <param name="item">試薬。</param>
        void CheckAndCreate(string folder, Attachment item, bool doCreateDefaultFile)
        {
            // The default file is named from FileInformation.Name plus .xml inside the given
            // folder.
            var filePath = Path.Combine(folder, item.FileInformation.Name + ".xml");

            // ReadPath is set before the merge so that the target file path is the merge key. The
            // list always gets this built-in default object, even when the file on disk is kept
            // because its version is equal or newer; the disk copy is only read to compare
            // versions.
            item.ReadPath = filePath;
            AddAttachment(item);
            if (doCreateDefaultFile)
            {
                if (!File.Exists(filePath))
                {
                    item.Save(filePath);
                }
                else
                {
                    try
                    {
                        Attachment att = Attachment.Load(filePath);
                        // Versions are compared as parsed decimals. With "1.2" on disk and "1.3"
                        // built in, the file is overwritten; with "1.3" on both, the file is kept.
                        if (decimal.Parse(att.FileInformation.Version) < decimal.Parse(item.FileInformation.Version))
                        {
                            item.Save(filePath);
                        }
                    }
                    catch (Exception e)
                    {
                        // A load error or an unparsable version is logged and the existing file is
                        // left as it is.
                        HandledException model = new HandledException()
                        {
                            Information = "CheckAndCreate Error," + filePath,
                            InnerException = e,
                        };
                        Provider.Current.WriteLog(model);
                    }
                }
            }
        }

        /// <summary>
        /// 追加試薬のXMLファイルの保存。
        /// </summary>
        /// <param name="atts">リンクされてる全部試薬。</param>
        /// <returns>検索場所の存在確認。</returns>
        bool AddAdditionalAttachment(AdditionalAttachment addAttachment)
        {
            bool newAdd = false;
            int? index = null;
            for (int i = 0; i < AdditionalAttachmentList.Count; i++)
            {
                if (AdditionalAttachmentList[i].ReadPath == addAttachment.ReadPath)
                {
                    index = i;
                    break;
                }
            }

            if (index != null)
            {
                AdditionalAttachmentList[index.Value] = addAttachment;
            }
            //新規登録の場合
            else
            {
                AdditionalAttachmentList.Add(addAttachment);
                newAdd = true;
            }
            return newAdd;
        }

        /// <summary>
        /// ディフォールト試薬のXMLファイルの保存。
        /// </summary>
        /// <param name="folder">保存場所。</param>
        /// <param name="item">試薬。</param>
        void CheckAndCreate(string folder, AdditionalAttachment item, bool doCreateDefaultFile)
        {
            var filePath = Path.Combine(folder, item.FileInformation.Name + ".xml");

            item.ReadPath = filePath;
            // The same path-keyed merge and version-gated write as the base overload, applied to
            // additional attachments.
            AddAdditionalAttachment(item);
            if (doCreateDefaultFile)
            {
                if (!File.Exists(filePath))
                {
                    item.Save(filePath);
                }
                else
                {
                    try
                    {
                        AdditionalAttachment aAtt = AdditionalAttachment.Load(filePath, false);
                        if (decimal.Parse(aAtt.FileInformation.Version) < decimal.Parse(item.FileInformation.Version))
                        {
                            item.Save(filePath);
                        }
                    }
                    catch (Exception e)
                    {
                        HandledException model = new HandledException()
                        {
                            Information = "CheckAndCreate Error," + filePath,
                            InnerException = e,
                        };
                        Provider.Current.WriteLog(model);
                    }
                }
            }
        }

        /// <summary>
        /// Replace-or-append by ReadPath for collection attachments, returning true only when
        /// appended.
        /// </summary>
        bool AddCollectionAttachment(CollectionAttachment attachment)
        {
            bool newAdd = false;
            int? index = null;
            for (int i = 0; i < CollectionAttachmentList.Count; i++)
            {
                if (CollectionAttachmentList[i].ReadPath == attachment.ReadPath)
                {
                    index = i;
                    break;
                }
            }
            if (index != null)
            {
                CollectionAttachmentList[index.Value] = attachment;
            }
            //新規登録の場合
            else
            {
                CollectionAttachmentList.Add(attachment);
                newAdd = true;
            }
            return newAdd;
        }

        void CheckAndCreateAsCollectionAttachment(string folder, CollectionAttachment item, bool doCreateDefaultFile)
        {
            // Collection defaults follow the same rule: the built-in object is always listed, and
            // the file is written when missing or when its parsed version is lower; errors are
            // logged.
            var filePath = Path.Combine(folder, item.FileInformation.Name + ".xml");

            item.ReadPath = filePath;
            AddCollectionAttachment(item);
            if (doCreateDefaultFile)
            {
                if (!File.Exists(filePath))
                {
                    item.Save(filePath);
                }
                else
                {
                    try
                    {
                        CollectionAttachment collAtt = CollectionAttachment.Load(filePath);
                        if (decimal.Parse(collAtt.FileInformation.Version) < decimal.Parse(item.FileInformation.Version))
                        {
                            item.Save(filePath);
                        }
                    }
                    catch (Exception e)
                    {
                        HandledException model = new HandledException()
                        {
                            Information = "CheckAndCreate Error," + filePath,
                            InnerException = e,
                        };
                        Provider.Current.WriteLog(model);
                    }
                }
            }
        }
    }
}
