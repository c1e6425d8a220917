/*
 * Holds the application's current settings: language, system, user, compatibility, stitch and
 * flat-field parameters. Assigning System or StitchParameter also pushes values into static state
 * elsewhere. The system setting sets the image-stack GC count, the free disk margins and the
 * thread-pool minimums, and the stitch setting goes to StitchHelper. The file also defines an
 * equality wrapper for folder-dividing choices and the language setting with its defaults.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Schema;

using Welbetor.LS.ICM;

using Welbetor.LS.ICM.Model.Models;
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.FrameWorkService;
namespace Welbetor.LS.ICM.Model.Models {
    public class SettingProvider {
        /// <summary>
        /// Starts from GenDefault, which is English with EN and JP selectable.
        /// </summary>
        private UsingLanguage usingLanguage = UsingLanguage.GenDefault();
        private CompatibleCV1000Setting compatibleCV1000 = new CompatibleCV1000Setting();
        public UsingLanguage UsingLanguage {
            get{ return usingLanguage; }
            set{ usingLanguage = value; }
        }
        //システム設定
        private SystemSetting system;
        public SystemSetting System {
            get {
                return system;
            }
            set {
                system = value;
                // Runs on every assignment; a null setting is stored but leaves the static values
                // as they were.
                SetSystemSettingParam();
            }
        }
        //ユーザ設定
        private UserSetting user;
        public UserSetting User {
            get {
                return user;
            }
            set {
                user = value;
            }
        }
        public CompatibleCV1000Setting CompatibleCV1000 {
            get {
                return compatibleCV1000;
            }
            set {
                compatibleCV1000 = value;
            }
        }
        //スティッチ設定
        private StitchParameter stitchParameter;
        public StitchParameter StitchParameter {
            get {
                return stitchParameter;
            }
            set {
                stitchParameter = value;
                // Every assignment, including null, is passed on to StitchHelper.
                StitchHelper.SetCameraAperature(stitchParameter);
            }
        }
        //FF補正設定
        private FlatFieldCalibrationParameter flatFieldCalibrationParameter;
        public FlatFieldCalibrationParameter FlatFieldCalibrationParameter {
            get {
                return flatFieldCalibrationParameter;
            }
            set {
                flatFieldCalibrationParameter = value;
            }
        }
        /// <summary>
        /// SystemSettingプロパティへのExportセッターの入り口です
        /// </summary>
        private void SetSystemSettingParam() {
            if (system == null)
                return;
            // -----------------------------------
            //GC抑制ガイド
            var params6210 = system.OtherSystemParameters;
            // Copies the GC suppression count into a static field of ImageStackMerge. The drive
            // margins below turn gigabytes into bytes for EstimateIndexCalculater, so 20 GB
            // becomes 20 × 1e9 = 2e10.
            ImageStackMerge.runningGCCorrectCount = params6210.NumberOfSuppressGCWithImageStackMerge;
            // -----------------------------------
            //キャパシティ監視ガイド(=見積容量)
            EstimateIndexCalculater.FreeMarginSystemDrive = params6210.SystemDriveMarginGB * 1e9;
            EstimateIndexCalculater.FreeMarginDataDrive = params6210.DataDriveMarginGB * 1e9;
            // -----------------------------------
            // スレッド最低個数
            Provider.Current.WriteLog(
              new TraceLog() {
                  Information = string.Format(
                      "ThreadPoolMinThreads - SystemMinThread:{0}, SystemIOMinThread:{1}",
                      MinThreadParameter.system_work_min_thread, MinThreadParameter.system_io_min_thread
                  )
              }
            );
            // Applies the normal minimums. The guard there returns early if normal mode was the
            // last one applied, so a later System assignment in the same mode leaves the pool
            // untouched.
            SetThreadPoolMinThreads();
        }

        /// <summary>
        /// Last mode applied to the thread pool: null before the first call, then the isFastTime
        /// value of the latest call that got past the guard.
        /// </summary>
        private bool? isPreviousMinThreadSetting;

        /// <summary>
        /// Example: calls with false, false, true, false apply the normal minimums, skip, apply the
        /// fast-time ones, then apply the normal ones again.
        /// </summary>
        public void SetThreadPoolMinThreads(bool isFastTime = false) {

            //上書き
            if (isPreviousMinThreadSetting.HasValue && isPreviousMinThreadSetting.Value == isFastTime) {
                return;
            }

            // Inside this class the name System resolves to the System property, so these calls go
            // through the current SystemSetting's MinThreadParameter.
            if (isFastTime) {
                System.MinThreadParameter.SetThreadPoolMinThreadsForFastTime();
            } else {
                System.MinThreadParameter.SetThreadPoolMinThreads();
            }

            int minThread, minIOThread;
            // The logged numbers come from MinThreadParameter.GetSystemThreadPoolMinThreads after
            // the change, not from the setting object.
            MinThreadParameter.GetSystemThreadPoolMinThreads(out minThread, out minIOThread);
            Provider.Current.WriteLog(
              new TraceLog() {
                  Information = string.Format(
                       "ThreadPoolMinThreads - MinThread:{0}, IOMinThread:{1}",
                       minThread, minIOThread
                  )
              }
            );

            //上書き
            isPreviousMinThreadSetting = isFastTime;
        }
    }
    public class EnumeratValueOfEFolderDividingMethod : EnumeratValue<EFolderDividingMethod> {
        /// <summary>
        /// Copies Value and Attribute from any EnumeratValue of the same enum into this subclass,
        /// which adds value-based equality.
        /// </summary>
        public EnumeratValueOfEFolderDividingMethod(EnumeratValue<EFolderDividingMethod> source) {
            Value = source.Value;
            Attribute = source.Attribute;
        }
        /// <summary>
        /// Hash and equality both use Value only, so two wrappers with the same enum value but
        /// different captions are equal and hash alike.
        /// </summary>
        public override int GetHashCode() {
            return Value.GetHashCode();
        }

        public override bool Equals(object obj) {
            // Only this wrapper type or a subclass can be equal; a plain EnumeratValue with the
            // same Value is not.
            if (!(obj is EnumeratValueOfEFolderDividingMethod))
                return false;
            EnumeratValueOfEFolderDividingMethod iP = (EnumeratValueOfEFolderDividingMethod)obj;
            return Value.Equals(iP.Value);
        }
        public override string ToString() {
            // Shows the attribute's caption, not the enum name.
            return Attribute.Caption;
        }
    }
    public class UsingLanguage : EnumeratableSettingItemBase<string> {
        public static UsingLanguage GenDefault() {
            // The default and the current value are both "EN", and the selectable values come from
            // the two-entry list.
            return new UsingLanguage() {
                Default = "EN",
                Value = "EN",
                SelectableValues = EnumeratValue<string>.GenValues(new List<string>() { "EN", "JP" }),
                Attribute = new ItemAttr() {
                    Name = "UsingLanguage",
                    Caption = "Language",
                    Description = "Using Language",
                },
            };
        }
    }
}
