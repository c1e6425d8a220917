/*
 * Holds one license activation record and converts it to and from a fixed binary layout: the ID
 * bytes, a start day, an end day, then a packed software number and version. ToBinary and
 * FromBinary must keep the same field order and offsets, and subclasses extend the layout by
 * appending bytes after it. IsUsable accepts a decoded record only when its software number
 * matches the application code chosen from the running assembly's product name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// ライセンス認証クラス
    /// </summary>
    public class ActivationCode
    {
        #region Constants

        /// <summary>
        /// MIDの長さ
        /// </summary>
        public const int SHORT_MID_LEN = 3;

        /// <summary>
        /// GUIDの長さ
        /// </summary>
        public const int SHORT_GUID_LEN = 3;
        /// <summary>日付の長さ</summary>
        public const int DATE_LEN = 2;

        #endregion

        #region Public Properties

        /// <summary>
        /// Evaluated when each instance is constructed, so a record compares against the product of
        /// the assembly loaded at that time.
        /// </summary>
        protected virtual EApplicationCode TargetSoftware { set; get; } = GetCurrentApplicationCode();
        /// <summary>
        /// ファイルIDを取得、設定する
        /// </summary>
        public byte[] ID { get; set; }
        /// <summary>
        /// ライセンス開始日の取得・設定
        /// </summary>
        public DateTime Start { get; set; }
        /// <summary>
        /// ライセンス終了日の取得・設定
        /// </summary>
        public DateTime End { get; set; }
        /// <summary>
        /// ソフトウェアの種類を取得・設定する
        /// </summary>
        protected byte Number { get; set; }
        /// <summary>
        /// バージョンの取得・設定
        /// </summary>
        public Version Version { get; set; }
        #endregion

        #region Public MethodCode
        /// <summary>
        /// バイナリで取得
        /// </summary>
        /// <returns>バイナリ</returns>
        public virtual byte[] ToBinary()
        {
            // Writes ID, then the start and end day values, then the packed number and version.
            // FromBinary reads these back at offsets 0, 6, 8 and 10, so ID must hold exactly
            // SHORT_MID_LEN + SHORT_GUID_LEN (6) bytes for the offsets to line up. BitConverter
            // uses the machine byte order on both sides.
            List<byte> binaries = new List<byte>();
            binaries.AddRange(this.ID);
            binaries.AddRange(System.BitConverter.GetBytes(DateTimeUtil.ConvertToDay(this.Start)));
            binaries.AddRange(System.BitConverter.GetBytes(DateTimeUtil.ConvertToDay(this.End)));
            binaries.AddRange(System.BitConverter.GetBytes(VersionUtil.ToBinary(this.Number, this.Version)));
            return binaries.ToArray();
        }

        /// <summary>
        /// 短縮版のファイルIDを取得する
        /// </summary>
        /// <returns>短縮版のMID</returns>
        public byte[] ShortMID
        {
            // Sliced from ID offset 0. ShortGUID takes the next SHORT_GUID_LEN bytes, so together
            // they span the 6-byte ID.
            get { return this.ID.SubArray(0, SHORT_MID_LEN); }
        }

        /// <summary>
        /// 短縮版のGUIDを取得する
        /// </summary>
        public byte[] ShortGUID
        {
            get { return this.ID.SubArray(SHORT_MID_LEN, SHORT_GUID_LEN); }
        }

        /// <summary>
        /// バイナリから設定
        /// </summary>
        /// <param name="bin">バイナリ</param>
        public virtual void FromBinary(byte[] bin)
        {
            this.ID = new byte[SHORT_MID_LEN + SHORT_GUID_LEN];
            Array.Copy(bin, 0, this.ID, 0, ID.Length);

            // The days are read as 16-bit values at offsets 6 and 8, right after the 6-byte ID.
            this.Start = DateTimeUtil.ConvertFromDay(BitConverter.ToUInt16(bin, ID.Length));
            this.End = DateTimeUtil.ConvertFromDay(BitConverter.ToUInt16(bin, ID.Length + 2));

            byte number;
            Version version;
            // The 32-bit value at offset 10 unpacks into the software number and version. If bin
            // is shorter than 14 bytes, BitConverter throws.
            VersionUtil.FromBinary(BitConverter.ToUInt32(bin, ID.Length + 2 + 2), out number, out version);
            this.Number = number;
            this.Version = version;
        }

        /// <summary>
        /// ライセンス使用可能か確認
        /// </summary>
        /// <returns>確認結果</returns>
        public virtual bool IsUsable()
        {
            // Only the decoded software number is compared; the dates and version are not checked
            // here.
            return this.Number == (byte)this.TargetSoftware;
        }

        #region static

        /// <summary>
        /// 現在読み込んでいるアセンブリのアプリケーションコードを取得
        /// </summary>
        public static EApplicationCode GetCurrentApplicationCode()
        {
            // An exact, case-sensitive match on the product string; any other product, including
            // null, falls back to CQ1Software.
            string product = Util.VersionInfoCollecter.AssemblyProductRaw;
            if (product == "CQ Software")
            {
                return (EApplicationCode.CQVSoftware);
            }
            else if (product == "SS2000 Software")
            {
                return (EApplicationCode.SS2KSoftware);
            }
            return EApplicationCode.CQ1Software;
        }

        /// <summary>
        /// アプリケーションコードを対応するタイトルにするための辞書
        /// </summary>
        public static Dictionary<EApplicationCode, string> CodeToTitleDic = new Dictionary<EApplicationCode, string>()
        {
            { EApplicationCode.CQ1Software, "CQ1" },
            { EApplicationCode.SS2KSoftware, "SS2000" },
            { EApplicationCode.CQVSoftware, "CQ" },
        };


        #endregion

        #endregion
    }
}
