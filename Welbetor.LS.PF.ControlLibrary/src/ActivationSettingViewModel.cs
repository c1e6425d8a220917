/*
 * Drives a license activation screen for a WPF window. Initialize builds the status text tables
 * and picks this machine's MID from its physical network adapters. It then reads the encrypted
 * license XML files in InfoFolderPath and ranks them by checking each stored activation code. The
 * best code is decrypted and checked against MID, application code, version and term, and the
 * result sets ActivationStatus, the message texts and a replaced ActivationModeViewModel. Codes
 * typed into ActivationCode go through the same checks. SaveActivationInfo writes the current
 * license state back to disk, or marks it removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Management;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// Bindable view model for the activation window; the owner window is released by Dispose.
    /// </summary>
    public class ActivationSettingViewModel : ViewModelBase , IDisposable
    {
        #region -------- Definitions --------

        /// <summary>
        /// Status and message texts shown for each status; SetStatus reads from it and also writes
        /// error details into the stored entries.
        /// </summary>
        Dictionary<EActivationStatus , ActivationInfomationMessage> activationMessageDic = new Dictionary<EActivationStatus , ActivationInfomationMessage> ();

        /// <summary>
        /// Short status label for each status; WillBeExpired deliberately shares the LICENSED
        /// label.
        /// </summary>
        Dictionary<EActivationStatus , string> activationStatusDic = new Dictionary<EActivationStatus , string> ();

        /// <summary>
        /// MID shown to the user and written into new license files; set by SetMID or by a matched
        /// MID in SetActivationCode.
        /// </summary>
        CodeHolder firstMid = new CodeHolder ();

        /// <summary>
        /// Removal code for the current activation; rebuilt from firstMid and the code's ShortGUID
        /// whenever a matching MID is found.
        /// </summary>
        CodeHolder removalCodeHld = new CodeHolder ();
        /// <summary>
        /// ユーザーが入力した1つ目のストリング（起動時は最新のアクティベーション情報）
        /// </summary>
        CodeHolder activationCodeHld = new CodeHolder ();

        /// <summary>
        /// Current mode view; UpdateActivationMode replaces it with a new instance instead of
        /// changing it.
        /// </summary>
        ActivationModeViewModel activationModeViewModel = new ActivationModeViewModel ();

        /// <summary>
        /// Holds only the most recent error text; SendError overwrites it and SetStatus copies it
        /// into the message detail.
        /// </summary>
        string errorbuf = string.Empty;

        /// <summary>
        /// Receives each error text; it starts as an empty action so SendError can call it before a
        /// handler is attached.
        /// </summary>
        public Action<string> SendErrorAct = (string v) => { };

        #endregion
        #region -------- Initialize --------
        #region -- Launch View --

        /// <summary>
        /// Fills the two static entropy arrays used to unprotect license files and key data, so it
        /// must run before any file is loaded or code decrypted; the values are shared by every
        /// instance.
        /// </summary>
        void SetOptionalEntropy ()
        {
            CodeHolder holder4license = new CodeHolder ();
            holder4license.SetFromMrHBase64 ( "WlddRlez5zPteHPYek++ply+8lySe1ptePUv5z5fpz5ipliU" );
            optionalEntropyForLicense = holder4license.Source;
            CodeHolder holder4key = new CodeHolder ();
            holder4key.SetFromMrHBase64 ( "5zpERUQTpPetWld1pF++eCJz8lPA5zet5PXDezbTWlQueUQT" );
            optionalEntropyForKey = holder4key.Source;
        }


        /// <summary>
        /// Initialize instance.
        /// </summary>
        public void Initialize ()
        {
            // While this flag is set, the ActivationCode setter does not re-check codes, so
            // assigning the stored code during startup does not start a second evaluation.
            this.isInitializing = true;

            try
            {
                // Entropy must exist before LoadValidLicenseInfos and LoadActivationCode run
                // below.
                this.SetOptionalEntropy ();

                #region Set MessageDictionary
                // Dictionary.Add throws on an existing key, so Initialize is meant to run once per
                // instance.
                activationMessageDic.Add ( EActivationStatus.Locked , new ActivationInfomationMessage ()
                {
                    Status = "Software License is locked." ,
                    Message = "Please contact distributor for Activation Code." ,
                } );
                activationMessageDic.Add ( EActivationStatus.Licensed , new ActivationInfomationMessage () );
                activationMessageDic.Add ( EActivationStatus.WillBeExpired , new ActivationInfomationMessage ()
                {
                    Status = "Software License will be expired." ,
                    Message = "Please contact distributor for license renewal." ,
                } );
                activationMessageDic.Add ( EActivationStatus.Expired , new ActivationInfomationMessage ()
                {
                    Status = "Software License is expired." ,
                    Message = "Please contact distributor for Activation Code." ,
                } );
                #endregion

                #region Set StatusDictionary
                // Every status used by SetStatus needs an entry in both dictionaries, or the
                // lookup there throws.
                activationStatusDic.Add ( EActivationStatus.Locked , "LOCKED" );
                activationStatusDic.Add ( EActivationStatus.Licensed , "LICENSED" );
                activationStatusDic.Add ( EActivationStatus.WillBeExpired , "LICENSED" );
                activationStatusDic.Add ( EActivationStatus.Expired , "LICENSE IS EXPIRED" );
                #endregion

                //初期表示エラーバッファをクリア
                this.ClearErrorBuf ();

                LicenseInfo licenseinfo = null;

                // With no usable MID, no license can match, so the else branch goes straight to
                // the Locked state.
                if ( this.SetMID () )
                {
                    // Decodes a stored base64 activation code and decrypts it into a
                    // PFActivationCode; gives null when decryption fails.
                    Func<LicenseInfo , PFActivationCode> load = (lic) =>
                    {
                        var codeHolder = new CodeHolder ();
                        codeHolder.SetFromMrHBase64 ( lic.ActivationCode );
                        return LoadActivationCode ( codeHolder );
                    };
                    // Null-tolerant wrapper of load, so an empty ranking does not dereference a
                    // missing license.
                    Func<LicenseInfo , PFActivationCode> getacti = ( li ) =>
                    {
                        PFActivationCode pfcode = null;
                        if ( li != null )
                        {
                            pfcode = load.Invoke ( li );
                        }
                        return pfcode;
                    };

                    // Pairs every valid license with its decrypted code; a missing folder yields
                    // null, which becomes an empty sequence here.
                    var codes = from li in ( this.LoadValidLicenseInfos () ?? Enumerable.Empty<LicenseInfo> () )
                                select new
                                {
                                    li = li ,
                                    aa = getacti.Invoke ( li )
                                };

                    // Each pair gets the status that CheckActivationCode computes, which also sets
                    // DaysLeft and reports errors as it goes.
                    var activiedLicenseInfos = from a in codes
                                               select new
                                               {
                                                   li = a.li ,
                                                   status = this.CheckActivationCode ( a.aa )
                                               };

                    // Orders candidates by status through the comparer, so the first element is
                    // the best-ranked license; the query is deferred and is re-evaluated by each
                    // FirstOrDefault below.
                    ActivationStatusComparer comparer = new ActivationStatusComparer ();
                    activiedLicenseInfos = activiedLicenseInfos.OrderBy ( n => n.status , comparer );

                    // An empty ranking leaves licenseinfo null, which later leads to the Locked
                    // state.
                    if ( activiedLicenseInfos.FirstOrDefault() == null || activiedLicenseInfos.FirstOrDefault().li == null)
                        licenseinfo = null;
                    else
                        licenseinfo = activiedLicenseInfos.FirstOrDefault().li;

                    // Discards errors from ranking the other candidates, so the displayed detail
                    // comes only from checking the chosen license.
                    ClearErrorBuf ();
                    PFActivationCode pfacti = null;

                    string license_activationcode = string.Empty;

                    // The clock check can still reject the best license, for example when its
                    // LastUpdateDate lies more than a day ahead of the current time.
                    if ( licenseinfo != null && CheckLicenseInfo ( licenseinfo ) )
                    {
                        license_activationcode = licenseinfo.ActivationCode;

                        pfacti = load.Invoke ( licenseinfo );
                    }

                    // The status must be set first, because UpdateActivationMode reads
                    // ActivationStatus to choose the mode.
                    this.SetActivationCode ( pfacti );
                    this.UpdateActivationMode ( true , pfacti );


                    // Only an unlocked license has its stored code copied into the text box, in
                    // hyphenated form; isInitializing keeps the setter from re-checking it.
                    if ( this.ActivationStatus != EActivationStatus.Locked )
                    {
                        if ( !string.IsNullOrEmpty ( license_activationcode ) )
                        {
                            this.activationCodeHld.SetFromMrHBase64 ( license_activationcode );
                            this.ActivationCode = this.activationCodeHld.HifenedMrHBase64;
                        }
                    }
                    else
                    {
                        // When locked, firstMid is taken again from the first MID in hardware
                        // order.
                        this.SetMID ();
                    }

                    // Saving at startup refreshes LastUpdateDate in the license file; the mode
                    // here is EnterApplication, so the removal branch of the save is not used.
                    if ( this.IsActivationStatusLicensed )
                    {
                        this.SaveActivationInfo ();
                    }
                }
                else
                {
                    // No MID: status becomes Locked and the mode becomes Unlock.
                    this.SetActivationCode ( null );
                    this.UpdateActivationMode ( true , null );
                }
            }
            finally
            {
                this.isInitializing = false;
            }
        }

        /// <summary>
        /// Static entropy arrays filled by SetOptionalEntropy and shared by all instances.
        /// </summary>
        private static byte[] optionalEntropyForLicense = null;
        private static byte[] optionalEntropyForKey = null;

        #endregion
        #region -- MID Related --

        bool SetMID ()
        {
            // Collects every 6-byte physical address as a candidate MID, then keeps only those
            // confirmed by WMI hardware data.
            bool ret = false;
            // MIDの設定
            this.midbytes = ( from nic in NetworkInterface.GetAllNetworkInterfaces ()
                              let ba = nic.GetPhysicalAddress ().GetAddressBytes ()
                              where ba.Length == 6
                              select ba ).ToList ();
            // Machines with no 6-byte address cannot be licensed; the method returns false.
            if ( midbytes.Count () == 0 )
            {
                SendError ( "Current MID is null." );
            }
            else
            {
                var networkadapters = GetNetworkHardwareInfo ();

                // Builds a sort key with the adapter class in the second byte and the MAC in the
                // last six; reversing on little-endian machines makes ToInt64 read it big-endian.
                // For a PCI adapter (1) with MAC 00-11-22-33-44-55 the key is 0x0001001122334455,
                // so PCI adapters sort before USB (2), other (3) and unknown (0xFF), then by MAC
                // value.
                Func<byte , byte[] , long> convert = ( a , b ) =>
                {
                    byte[] bytes = new byte[ 8 ];
                    bytes[ 1 ] = a;
                    Array.Copy ( b , 0 , bytes , 2 , b.Length );

                    bytes = ( BitConverter.IsLittleEndian )
                                   ? bytes.Reverse ().ToArray ()
                                   : bytes;

                    return BitConverter.ToInt64 ( bytes , 0 );
                };
                // When WMI returns no adapters, the unfiltered addresses are kept in the order
                // NetworkInterface reported them.
                if ( networkadapters.Count > 0 )
                {
                    // Joins each address with the WMI rows that have the same MAC and a known
                    // class, then sorts by the key; a MAC that matches several rows appears once
                    // for each.
                    midbytes = ( from src in midbytes
                                 from ippnp in networkadapters
                                 select new
                                 {
                                     src = src ,
                                     ippnp = ippnp ,
                                     clone = (byte[])src.Clone ()
                                 } into a
                                 where a.ippnp[ 0 ] != null && a.ippnp[ 1 ] != null
                                    && a.clone.SequenceEqual ( (byte[])a.ippnp[ 0 ] )
                                 select new
                                 {
                                     a = a ,
                                     c = convert.Invoke ( (byte)a.ippnp[ 1 ] , a.clone )
                                 } into d
                                 orderby d.c
                                 select d.a.src ).ToList ();
                }
                // A failed match leaves no MID, so the method returns false and firstMid keeps its
                // earlier value.
                if ( midbytes.Count () == 0 )
                {
                    SendError ( "Selected MID cannot match with hardware information." +
                                "Current MID is null." );
                }
                else
                {
                    // The first entry after sorting is the MID shown and stored.
                    this.firstMid.Source = midbytes.First ();
                    ret = true;
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns one two-element row for each physical adapter, ordered by WMI Index: slot 0
        /// holds the MAC bytes and slot 1 holds the adapter class byte.
        /// </summary>
        private static List<object[]> GetNetworkHardwareInfo ()
        {
            // Excludes adapters made by Microsoft and devices under the ROOT\ PNP branch, so
            // virtual and software adapters never count as hardware.
            using ( var searcher = new ManagementObjectSearcher ( @"SELECT * 
                                     FROM   Win32_NetworkAdapter 
                                     WHERE  Manufacturer != 'Microsoft' 
                                            AND NOT PNPDeviceID LIKE 'ROOT\\%'" ) )
            {
                var moc = from p in searcher.Get ().Cast<ManagementObject> () orderby Convert.ToUInt32 ( p.Properties[ "Index" ].Value ) select p;
                var ret = new List<object[]> ();

                foreach ( var mo in moc.ToList () )
                {
                    // A slot stays null if the adapter lacks that property; SetMID skips such
                    // rows.
                    var net = new object[2];
                    foreach ( var prop in mo.Properties )
                    {
                        if ( prop.Name.Contains ( "MACAddress" ) )
                        {
                            var bytes = new byte[0];
                            if ( prop.Value != null )
                            {
                                bytes = PhysicalAddress.Parse (
                                                        prop.Value.ToString ().Replace ( ":" , "" ) ).GetAddressBytes ();
                            }
                            net[ 0 ] = bytes;
                        }
                        else if ( prop.Name.Contains ( "PNPDeviceID" ) )
                        {
                            // Class 0xFF means there was no PNPDeviceID value; 1 is PCI, 2 is USB
                            // and 3 is any other bus, and PCI is checked first.
                            byte pnp = 0xff;
                            if ( prop.Value != null )
                            {
                                string pnpstr = prop.Value.ToString ();
                                if ( pnpstr.Contains ( "PCI" ) )
                                {
                                    pnp = 0x01;
                                }
                                else if ( pnpstr.Contains ( "USB" ) )
                                {
                                    pnp = 0x02;
                                }
                                else
                                {
                                    pnp = 0x03;
                                }
                            }
                            net[ 1 ] = pnp;
                        }
                    }
                    ret.Add ( net );
                }
                return ret;
            }
        }

        #endregion
        #region -- Load Activation Code from File --

        /// <summary>
        /// Directory path of license information.
        /// </summary>
        public string InfoFolderPath { get; set; }

        #region -- Load License Information --

        /// <summary>
        /// Load from xml files in folder path.
        /// </summary>
        /// <param name="folderpath">Folder path of license information.</param>
        /// <returns>Loaded Information.</returns>
        private static IEnumerable<LicenseInfo> LoadLicenceInfos ( string folderpath )
        {
            // Only top-level .xml files are read; GetFiles throws if the folder is missing, so
            // callers check for it first.
            string[] xmls = Directory.GetFiles ( folderpath ,"*.xml" );

            // Reads one file, unprotects it with the license entropy and deserializes the result,
            // recording the source path so a later save overwrites the same file.
            Func<string , LicenseInfo> getData = ( d ) =>
            {
                LicenseInfo info = null;
                if ( File.Exists ( d ) )
                {
                    DataProtection dp = DataProtection.Deserialize ( File.ReadAllText ( d , Encoding.UTF8 ) );
                    dp.Unprotect ( optionalEntropyForLicense );
                    info = LicenseInfo.Deserialize ( dp.UserData );
                    info.FilePath = d;
                }
                return info;
            };

            // The query is deferred, so every enumeration of the result reads and decrypts the
            // files again.
            var licenceInfos = from a in ( from x in xmls select new { d = x , li = getData ( x ) } )
                               where a.li != null
                               select a.li;

            return licenceInfos;
        }

        /// <summary>
        /// Loaded license information.
        /// </summary>
        IEnumerable<LicenseInfo> loadedLicenceInfos = null;
        /// <summary>
        /// Get Valid license information.
        /// </summary>
        /// <returns>Valid license information.</returns>
        private IEnumerable<LicenseInfo> LoadValidLicenseInfos ()
        {
            // Reports the error and returns null; Initialize treats null as no licenses.
            if ( !Directory.Exists ( this.InfoFolderPath ) )
            {
                SendError ( "Activation directory does not exist." );
                return null;
            }
            DateTime now = DateTime.Now;
            // Cached so SaveActivationInfo and SetActivationCodeFromUI can find a stored license
            // by its activation code.
            this.loadedLicenceInfos = LoadLicenceInfos ( this.InfoFolderPath );

            // Keeps licenses that are valid, not removed, and created strictly before the current
            // time.
            var licenceInfos = from a in ( from d in this.loadedLicenceInfos
                                           select new { d = d , dif = now - d.CreatedDate } )
                               where now - a.d.CreatedDate == a.dif
                                  && a.d.IsValid 
                                  && !a.d.IsRemoved
                                  && a.dif.Ticks > 0
                               select a.d;

            return licenceInfos;
        }
        #endregion
        #region -- Check License Information & Time Attack Check --

        /// <summary>
        /// Check license information and Memorized Last Update Date Time.
        /// </summary>
        /// <param name="info">Target license information.</param>
        /// <returns>license information status.</returns>
        private bool CheckLicenseInfo ( LicenseInfo info )
        {
            bool ret = false;
            DateTime now = DateTime.Now;
            // Fails when LastUpdateDate is more than one day after the current time; with a last
            // update two days ahead, now plus one day minus that date is minus one day, so the
            // check fails.
            if ( ( now.AddDays ( 1d ) - info.LastUpdateDate ).Ticks < 0 )
            {
                SendError ( "Clock check error." +
                            "Date time now: " + now.ToShortDateString () +
                            ", Last update time: " + info.LastUpdateDate.ToShortDateString () );
            }
            else
            {
                ret = true;
            }
            return ret;
        }


        #endregion
        #endregion
        #region -- Update View --

        /// <summary>
        /// Builds a new mode view from the current status. Only the startup path, with a decoded
        /// code, can leave Unlock; a typed code always keeps Unlock.
        /// </summary>
        void UpdateActivationMode ( bool isFromLoading , PFActivationCode acti )
        {
            ActivationModeViewModel vm = new ActivationModeViewModel ();
            vm.ActivationMode = EActivationSettingMode.Unlock;

            // A null code means nothing decoded, so the mode stays Unlock.
            if ( acti != null )
            {
                if ( isFromLoading )
                {
                    switch ( this.ActivationStatus )
                    {
                        case EActivationStatus.Expired:
                            vm.ActivationMode = EActivationSettingMode.RemoveLicense;
                            vm.HasRemovalData = true;
                            break;
                        case EActivationStatus.Licensed:
                        case EActivationStatus.WillBeExpired:
                            vm.ActivationMode = EActivationSettingMode.EnterApplication;
                            vm.HasRemovalData = true;
                            break;
                        case EActivationStatus.Locked:
                        default:
                            vm.ActivationMode = EActivationSettingMode.Unlock;
                            break;
                    }
                }
            }
            // HasFirstLicensedData is true only for a license found at startup; HasLicensedData is
            // true for any licensed status.
            vm.HasFirstLicensedData = this.IsActivationStatusLicensed & isFromLoading;
            vm.HasLicensedData = this.IsActivationStatusLicensed;

            this.ActivationModeViewModel = vm;

            // IsContinueOK is computed from the mode view, so it is raised after the view is
            // replaced.
            this.RaisePropertyChanged ( "IsContinueOK" );
        }


        #endregion
        #region -- Update Activation Code --

        /// <summary>
        /// Checks the code's fields in order and stops at the first failure, writing its text into
        /// message. Version must hold a string that new Version can parse, or the constructor
        /// throws.
        /// </summary>
        bool CheckPFActivationCode ( PFActivationCode acti , ref string message )
        {
            bool ret = false;
            // Versions compare exactly, so a code issued for 1.2 does not match 1.2.0.
            var cursion = new Version ( this.Version );

            if ( 2 != acti.ApplicationCode )
            {
                message = "Matched application code does not exist.";
            }
            else if ( cursion != acti.Version )
            {
                message = "Matched version does not exist.";
            }
            else if ( !acti.IsUndefineTermEnabled )
            { 
                // A fixed-term code whose End is before Start is rejected; an unlimited-term code
                // skips the date check.
                if ( ( acti.End - acti.Start ).TotalDays < 0 )
                {
                    message = "Activated total days is less than zero.";
                }
                else
                {
                    ret = true;
                }
            }
            else 
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns Locked for null, an unmatched MID or invalid fields; otherwise Expired,
        /// WillBeExpired or Licensed from the term. Errors go through SendError, and DaysLeft is
        /// set as a side effect.
        /// </summary>
        EActivationStatus CheckActivationCode ( PFActivationCode acti )
        {
            EActivationStatus status = EActivationStatus.Locked;
            if ( acti == null )
            {
                return status;
            }

            // At least one current MID must produce the code's ShortMID.
            if ( this.GetMathcedMid ( acti ).Count () == 0 )
            {
                SendError ( "Matched MID does not exist." );
                status = EActivationStatus.Locked;
            }
            else
            {
                string buf = string.Empty;
                if ( !CheckPFActivationCode ( acti , ref buf ) )
                {
                    SendError ( buf );
                    status = EActivationStatus.Locked;
                }
                else 
                {
                    if ( !acti.IsUndefineTermEnabled )
                    {
                        DateTime now = DateTime.Now;

                        // A term that has not started yet is reported as Expired, not Locked.
                        if ( ( now - acti.Start ).Ticks < 0 )
                        {
                            status = EActivationStatus.Expired;
                            return status;
                        }

                        this.DaysLeft = 0;

                        // End counts as a whole day. If End is midnight of day D and now is noon
                        // of day D-9, end is midnight of D+1 and elaps is 9.5 days.
                        DateTime end = acti.End + TimeSpan.FromDays ( 1d );
                        TimeSpan elaps = end - now;

                        if ( elaps.Ticks < 0 )
                        {
                            status = EActivationStatus.Expired;
                            return status;
                        }

                        // Within a month of the end, the status becomes WillBeExpired. In the
                        // example above, now plus one month lies after end, so DaysLeft becomes
                        // floor(9.5) = 9.
                        DateTime todayMonthAdd = now.AddMonths ( 1 );
                        TimeSpan endLessThanMonthAdd = end - todayMonthAdd;

                        if ( endLessThanMonthAdd.Ticks < 0 )
                        {
                            this.DaysLeft = Convert.ToInt32 ( Math.Floor ( elaps.TotalDays ) );
                            status = EActivationStatus.WillBeExpired;
                            return status;
                        }
                    }

                    status = EActivationStatus.Licensed;
                }
            }
            return status;
        }

        /// <summary>
        /// Returns the current MIDs whose activation ID, built with the code's ShortGUID, begins
        /// with the code's three-byte ShortMID; the result is deferred and is evaluated again on
        /// each use.
        /// </summary>
        IEnumerable<byte[]> GetMathcedMid ( PFActivationCode acti )
        {
            var code = from mb in this.midbytes
                       select new
                       {
                           mb = mb ,
                           aid = LicenseCodeUtil.CreateActiovationIDCode ( mb , acti.ShortGUID )
                       };
            var merged = from a in code
                         where a.aid.Source.Take ( 3 ).SequenceEqual ( acti.ShortMID )
                         select a.mb;
            return merged;
        }

        /// <summary>
        /// Set and check pfactivationcode
        /// </summary>
        private void SetActivationCode ( PFActivationCode acti )
        {
            // Applies the status from the code. When a MID matches, that MID replaces firstMid and
            // the removal code is rebuilt. Property notifications fire even on early exit.
            try
            {
                this.SetStatus ( this.CheckActivationCode ( acti ) );
                // With no code, the status is Locked and the MID and removal code are left as they
                // are.
                if ( acti == null )
                {
                    return;
                }

                //現在のMIDとActivation Codeにマッチするものの内1つ表示する
                var merged = this.GetMathcedMid ( acti );
                if ( merged.Count () > 0 )
                {
                    this.firstMid.Source = merged.First ();
                    this.RaisePropertyChanged ( "MID" );

                    // The removal code depends on the shown MID, so it must be rebuilt after
                    // firstMid changes.
                    this.removalCodeHld = LicenseCodeUtil.CreateRemovalCode ( this.firstMid.Source , acti.ShortGUID);

                }

                this.lastUpdateDateTime = DateTime.Now;
                // Stored as the activation time that SaveActivationInfo writes for licensed
                // statuses.
                this.IsDaysLeftVisible = this.ActivationStatus == EActivationStatus.WillBeExpired;
            }
            finally
            {
                this.RaisePropertyChanged ( "IsActivationStatusLicensed" );
            }
        }
        #endregion
        #region -- Status Related --

        /// <summary>
        /// WillBeExpired still counts as licensed.
        /// </summary>
        public bool IsActivationStatusLicensed
        {
            get
            {
                return this.ActivationStatus == EActivationStatus.Licensed ||
                       this.ActivationStatus == EActivationStatus.WillBeExpired;
            }
        }

        #endregion
        #region -- Load Activation Code from Resource --

        /// <summary>
        /// Decrypts an activation code with the key pair held as an embedded resource. It returns
        /// null when decryption raises a CryptographicException, and otherwise parses the plaintext
        /// bytes into a PFActivationCode.
        /// </summary>
        private static PFActivationCode LoadActivationCode ( CodeHolder activationcode )
        {

            KeyPair kp = null;
            Assembly assy = System.Reflection.Assembly.GetExecutingAssembly ();
            string resPath = "Welbetor.LS.PF.ControlLibrary.Activation.Resources.";
            List<string> resurces = new List<string> ();
            resurces.Add ( resPath + "20160225_KB.xml" );
            // Each listed resource is read in turn and the last one read sets the key pair; a
            // single resource is listed.
            foreach ( string res in resurces )
            {
                using ( var stream = assy.GetManifestResourceStream ( res ) )
                using ( var reader = new StreamReader ( stream , Encoding.UTF8 ) )
                {
                    kp = KeyPairUtil.GetKeyPair (reader.ReadToEnd (), optionalEntropyForKey);
                }
            }

            byte[] bytes = null;
            try
            {
                // Uses the private key with the receiver's public key and the nonce bytes to
                // decrypt the code's raw bytes.
                using ( var ecdh = new ECDiffieHellmanCng ( kp.Key ) )
                {
                    bytes = UtilDiffieHellman.Decrypt ( ecdh , kp.ReceiverPublicKey , Encoding.UTF8.GetBytes ( kp.nonce ) , activationcode.Source );
                }
            }
            catch ( CryptographicException )
            {
                bytes = null;
            }

            PFActivationCode ret = null;
            if ( bytes != null )
            {
                ret = new PFActivationCode ();
                ret.FromBinary ( bytes );
            }



            return ret;
        }

        #endregion
        #region -- User Operation Related Activation Code Save --
        /// <summary>
        /// Save Activation information.
        /// </summary>
        public void SaveActivationInfo ()
        {
            // Flags and result are reset first, so callers see the outcome of this call only.
            this.IsCancelRemove = false;

            this.ActivatedResult = null;

            // Removal needs a Yes answer; any other answer sets IsCancelRemove and writes nothing.
            if ( this.ActivationModeViewModel.ActivationMode == EActivationSettingMode.RemoveLicense)
            {
                StringBuilder sb = new StringBuilder ();
                sb.AppendLine ( "License will be permanently removed from this computer!" );
                sb.AppendLine ( "Would you like to continue?" );
                if ( MessageBox.Show ( this.Owner, sb.ToString () , string.Empty , MessageBoxButton.YesNo 
                                                                                 , MessageBoxImage.Question 
                                                                                 , MessageBoxResult.Yes ) != MessageBoxResult.Yes )
                {
                    this.IsCancelRemove = true;
                    return;
                }
            }

            // Without the folder nothing is written, and the error is reported.
            if ( !Directory.Exists ( this.InfoFolderPath ) )
            {
                SendError ( "Activation directory does not exist." );
                return;
            }
            DateTime now = DateTime.Now;

            LicenseInfo licinfo = null;
            IEnumerable<LicenseInfo> hitinfo;
            // Reuses the stored license with the same activation code, so its file is rewritten in
            // place rather than a new file being created.
            if ( this.loadedLicenceInfos != null && this.loadedLicenceInfos.Count () > 0 )
            {
                hitinfo = from a in this.loadedLicenceInfos
                         where a.ActivationCode == this.activationCodeHld.MrHBase64
                         select a;
                if ( hitinfo.Count () > 0 )
                {
                    licinfo = hitinfo.FirstOrDefault ();
                }
            }

            // A new file name is built from the current time formatted with LICENSE_FORMAT, so
            // that format must be set before saving.
            if ( licinfo == null )
            {
                licinfo = new LicenseInfo
                {
                    FilePath = Path.Combine ( this.InfoFolderPath , now.ToString ( LICENSE_FORMAT ) + "_LicenseInfo.xml" ) ,
                    CreatedDate = now ,
                    MID = this.firstMid.MrHBase64 ,
                    ActivationCode = this.activationCodeHld.MrHBase64 ,
                    RemovalCode = this.removalCodeHld.MrHBase64 ,
                };
            }
            // Stamping LastUpdateDate here is what the clock check in CheckLicenseInfo compares
            // against.
            licinfo.LastUpdateDate = now;
            switch ( this.ActivationStatus )
            {
                case EActivationStatus.Licensed:
                    licinfo.ActivatedTime = this.lastUpdateDateTime;
                    break;
                case EActivationStatus.WillBeExpired:
                    licinfo.ActivatedTime = this.lastUpdateDateTime;
                    break;
            }
            // Removal marks the record invalid and removed, so LoadValidLicenseInfos skips it
            // later and a typed code for it is refused.
            licinfo.IsValid = ! ( this.ActivationModeViewModel.ActivationMode == EActivationSettingMode.RemoveLicense);
            licinfo.IsRemoved = this.ActivationModeViewModel.ActivationMode == EActivationSettingMode.RemoveLicense;

            // The serialized license is protected with the license entropy before it is written as
            // UTF-8 text.
            DataProtection dataProtection = new DataProtection ()
            {
                UserData = licinfo.Serialize ()
            };
            dataProtection.Protect ( optionalEntropyForLicense );
            File.WriteAllText ( licinfo.FilePath , dataProtection.Serialize () , Encoding.UTF8 );


            // The rights listed equal Modify plus Synchronize. Only an Everyone rule with exactly
            // that set counts; otherwise a Modify rule for Everyone is added and written back.
            bool everyoneAccessValidate = false;
            var info = File.GetAccessControl ( licinfo.FilePath );
            foreach ( FileSystemAccessRule rule in info.GetAccessRules ( true ,true ,typeof ( NTAccount ) ) )
            {
                if ( ( rule.IdentityReference as NTAccount ).Value == "Everyone" 
                    && rule.FileSystemRights == ( FileSystemRights.ReadData | FileSystemRights.WriteData
                                                                            | FileSystemRights.AppendData
                                                                            | FileSystemRights.ReadExtendedAttributes
                                                                            | FileSystemRights.WriteExtendedAttributes
                                                                            | FileSystemRights.ExecuteFile
                                                                            | FileSystemRights.ReadAttributes
                                                                            | FileSystemRights.WriteAttributes
                                                                            | FileSystemRights.Delete
                                                                            | FileSystemRights.ReadPermissions
                                                                            | FileSystemRights.Synchronize ) )
                {
                    everyoneAccessValidate = true;
                    break;
                }
            }
            if ( !everyoneAccessValidate )
            {
                FileSystemAccessRule everyoneRwxRule = new FileSystemAccessRule ( new NTAccount ( "Everyone" ) , FileSystemRights.Modify , AccessControlType.Allow );
                info.AddAccessRule ( everyoneRwxRule );
                File.SetAccessControl ( licinfo.FilePath , info );
            }

            // Removal shows the removal code for the user to keep; any other mode decrypts the
            // current code into ActivatedResult.
            if ( this.ActivationModeViewModel.ActivationMode == EActivationSettingMode.RemoveLicense )
            {
                StringBuilder sb = new StringBuilder ();
                sb.AppendLine ( "License successfully removed.Please save removal code." );
                this.ShowRemovalCodeDialog ( sb , this.removalCodeHld.HifenedMrHBase64 );
            }

            else
            {
                this.ActivatedResult = LoadActivationCode ( this.activationCodeHld );
            }

        }

        public bool IsCancelRemove { get; set; }

        /// <summary>
        /// Shows the message and code modally over Owner, and disposes the dialog's view model when
        /// the dialog closes.
        /// </summary>
        void ShowRemovalCodeDialog ( StringBuilder sb , string removalcode )
        {
            using ( RemovalCodeViewModel rm = new RemovalCodeViewModel () )
            {
                rm.Message = sb.ToString ();
                rm.RemovalCode = removalcode;
                RemovalCodeDialog removalCodeDialog = new RemovalCodeDialog ()
                {
                    Owner = this.Owner ,
                    DataContext = rm ,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                removalCodeDialog.ShowDialog ();
            }
        }

        public ActivationCode ActivatedResult { get; set; }


        /// <summary>
        /// Format string for the timestamp part of new license file names.
        /// </summary>
        public string LICENSE_FORMAT { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Parent window for the message box and the removal dialog; cleared by Dispose.
        /// </summary>
        public Window Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }
        Window owner;
        #region -------- UI Operation --------
        public bool UnlockApplication
        {
            get { return this.unlockApplication; }
            set
            {
                this.unlockApplication = value;
                this.RaisePropertyChanged ( "UnlockApplication" );
            }
        }
        bool unlockApplication;

        public bool RemoveLicense
        {
            get { return this.removeLicense; }
            set
            {
                this.removeLicense = value;
                this.RaisePropertyChanged ( "RemoveLicense" );
            }
        }
        bool removeLicense;
        public bool EnterApplication
        {
            get { return this.enterApplication; }
            set
            {
                this.enterApplication = value;
                this.RaisePropertyChanged ( "EnterApplication" );
            }
        }
        bool enterApplication;

        public string Version
        {
            get { return this.version; }
            set
            {
                this.version = value;
                this.RaisePropertyChanged ( "Version" );
            }
        }
        string version;

        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                this.RaisePropertyChanged ( "Message" );
            }
        }
        string message;

        public string Status
        {
            get { return this.status; }
            set
            {
                this.status = value;
                this.RaisePropertyChanged ( "Status" );
            }
        }
        string status;

        public string LicenseStatus
        {
            get { return this.licenseStatus; }
            set
            {
                this.licenseStatus = value;
                this.RaisePropertyChanged ( "LicenseStatus" );
            }
        }
        string licenseStatus;

        /// <summary>
        /// Candidate MIDs in hardware order, refreshed by each SetMID call and used by
        /// GetMathcedMid.
        /// </summary>
        List<byte[]> midbytes;

        /// <summary>
        /// 表示用
        /// </summary>
        public string MID
        {
            // Shows the MID in hyphenated form; setting it parses hyphenated text back into
            // firstMid.
            get { return this.firstMid.HifenedMrHBase64; }
            set
            {
                this.firstMid.SetFromHifenedMrHBase64 ( value );
                this.RaisePropertyChanged ( "MID" );
            }
        }
        #endregion
        #region -------- Model Value --------

        public int DaysLeft
        {
            get { return this.daysLeft; }
            set
            {
                this.daysLeft = value;
                this.RaisePropertyChanged ( "DaysLeft" );
            }
        }
        private int daysLeft;


        /// <summary>
        /// The text is stored before evaluation, so the binding keeps what the user typed even if
        /// it does not decode.
        /// </summary>
        public string ActivationCode
        {
            get { return this.activationCode; }
            set
            {
                this.activationCode = value;
                // Outside Initialize, every assignment re-checks the code and updates status and
                // mode.
                this.SetActivationCodeFromUI ( value );
                this.RaisePropertyChanged ( "ActivationCode" );
            }
        }
        private string activationCode;

        /// <summary>
        /// Read-only hyphenated removal code from the current holder.
        /// </summary>
        public string RemovalCode
        {
            get
            {
                return this.removalCodeHld.HifenedMrHBase64;
            }
        }


        /// <summary>
        /// Checks a typed code against stored licenses, decrypts it when allowed, then applies
        /// status and mode. A code already removed from this machine, or one whose stored license
        /// fails the clock check, is treated as no code.
        /// </summary>
        private void SetActivationCodeFromUI ( string value )
        {
            if ( !this.isInitializing )
            {
                PFActivationCode pfacti = null;
                this.ClearErrorBuf ();
                // Text that fails to parse, or that parses to no bytes, skips the lookup and
                // decryption, so pfacti stays null.
                if ( this.activationCodeHld.SetFromHifenedMrHBase64 ( value )
                    && this.activationCodeHld.Source != null )
                {
                    bool alreadyRemoved = false;
                    bool Invalid = false;
                    // The stored-license lookups need a prior Initialize that loaded the folder;
                    // without it, any decodable code is tried.
                    if ( this.loadedLicenceInfos != null && this.loadedLicenceInfos.Count () > 0 )
                    {

                        var removedCode = from a in this.loadedLicenceInfos
                                          where a.ActivationCode == this.activationCodeHld.MrHBase64
                                             && a.IsRemoved
                                          select a;

                        if ( removedCode.Count () > 0 )
                        {
                            alreadyRemoved = true;

                            StringBuilder sb = new StringBuilder ();
                            sb.Append ( "The activation code has already been removed from the machine." );
                            SendError ( sb.ToString () );

                            CodeHolder rm = new CodeHolder ();

                            var str = removedCode.First ().RemovalCode;
                            // The removal dialog appears once per removal code, so repeated edits
                            // of the same removed code do not show it again.
                            if ( this.showActivationCodeRemoveMessageCache != str )
                            {
                                rm.SetFromMrHBase64 ( str );
                                this.ShowRemovalCodeDialog ( sb , rm.HifenedMrHBase64 );
                                this.showActivationCodeRemoveMessageCache = str;
                            }

                        }

                        // Refuses a code when its stored license has a LastUpdateDate more than a
                        // day ahead of the current time.
                        var invalidaded = from a in this.loadedLicenceInfos
                                          where a.ActivationCode == this.activationCodeHld.MrHBase64
                                             && !this.CheckLicenseInfo ( a )
                                          select a;
                        if ( invalidaded.Count () > 0 )
                        {
                            Invalid = true;
                        }
                    }
                    if ( !alreadyRemoved && !Invalid )
                    {
                        pfacti = LoadActivationCode ( this.activationCodeHld );
                    }
                }
                // MIDs are read again on each entry, so an adapter change shows at once; without a
                // MID the code counts as absent.
                if ( !this.SetMID () )
                {
                    pfacti = null;
                }
                this.SetActivationCode ( pfacti );


                // isFromLoading false keeps the mode at Unlock and HasFirstLicensedData false,
                // even for a valid code.
                this.UpdateActivationMode ( false , pfacti );
            }
        }
        #endregion
        #region -------- UI Bind Value --------
        /// <summary>
        /// ActivationCode の入力状態によりActivation Settingアプリのモード変更するView
        /// </summary>
        public ActivationModeViewModel ActivationModeViewModel
        {
            get { return this.activationModeViewModel; }
            set
            {
                // Replacing the view raises only this property; UpdateActivationMode raises
                // IsContinueOK separately.
                this.activationModeViewModel = value;

                this.RaisePropertyChanged ( "ActivationModeViewModel" );
            }
        }

        public EActivationStatus ActivationStatus
        {
            get { return this.activationStatus; }
            set
            {
                this.activationStatus = value;

                this.RaisePropertyChanged ( "ActivationStatus" );
            }
        }
        private EActivationStatus activationStatus;

        /// <summary>
        /// Sets the status and its texts from the dictionaries filled in Initialize. A pending
        /// error becomes the Detail of the shared message entry for that status.
        /// </summary>
        private void SetStatus ( EActivationStatus nextStatus )
        {
            this.ActivationStatus = nextStatus;

            ActivationInfomationMessage info = this.activationMessageDic[ nextStatus ];
            if ( !string.IsNullOrEmpty ( errorbuf ) )
            {
                info.Detail = errorbuf;
            }
            this.Message = info.ToString ();
            this.Status = this.activationStatusDic[ nextStatus ];
        }



        public bool IsDaysLeftVisible
        {
            get { return this.isDaysLeftVisible; }
            set
            {
                this.isDaysLeftVisible = value;


                this.RaisePropertyChanged ( "IsDaysLeftVisible" );
            }
        }
        bool isDaysLeftVisible;

        #region -- Window View Related --

        /// <summary>
        /// Set by the host to force the window open even when licensed.
        /// </summary>
        public bool IsForceShowDialog { get; set; }

        /// <summary>
        /// アクティベーション処理ウィンドウの表示判断
        /// </summary>
        public bool IsShowDialog
        {
            // The window opens for every status except Licensed, including WillBeExpired, unless
            // forced.
            get
            {
                return    this.IsForceShowDialog
                       || ( this.ActivationStatus != EActivationStatus.Licensed );
            }
        }

        /// <summary>
        /// アクティベーションウィンドウで続行を決定したか
        /// </summary>
        public bool IsContinueOK
        {
            // Delegates to the mode view and is false while none is set.
            get
            {
                bool ret = false;
                if ( this.ActivationModeViewModel != null )
                {
                    ret = this.ActivationModeViewModel.CanContinueExecute ();
                }
                return ret;
            }
        }




        #endregion
        #endregion
        #region -------- Internal Value --------
        private bool isInitializing;

        /// <summary>
        /// Removal code whose dialog was last shown, used to avoid showing it twice.
        /// </summary>
        private string showActivationCodeRemoveMessageCache;
        #endregion
        #region -------- Event Handler --------

        /// <summary>
        /// Records the error as the pending detail and forwards it; the null check covers a caller
        /// that clears SendErrorAct.
        /// </summary>
        public void SendError ( string str)
        {
            this.errorbuf = str;
            if ( this.SendErrorAct != null )
            {
                this.SendErrorAct ( str );
            }
        }

        /// <summary>
        /// Clearing before a new evaluation keeps older errors out of the next status message.
        /// </summary>
        private void ClearErrorBuf ()
        {
            this.errorbuf = string.Empty;
        }
        #endregion
        #region -------- 2016/02/23 --------
        /// <summary>
        /// Time of the last applied activation code; saved as ActivatedTime for licensed statuses.
        /// </summary>
        private DateTime lastUpdateDateTime;

        /// <summary>
        /// Only releases the owner window reference; the holders and dictionaries are left as they
        /// are.
        /// </summary>
        public void Dispose ()
        {
            this.owner = null;
        }




        #endregion
    }
}
