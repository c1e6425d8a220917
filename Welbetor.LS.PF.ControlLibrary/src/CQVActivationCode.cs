using System.Windows;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// This class manages activation code for CQV Software.
    /// Activation code is issued as a 24-character ASCII code.
    /// </summary>
    public class CQVActivationCode : ActivationCode
    {
        /// <summary>
        /// Values corresponding to the job function/option
        /// </summary>
        /// <remarks>
        /// Since activation code are managed as byte arrays,
        /// bit array length is same as 1 byte.
        /// </remarks>
        private const int BIT_ARRAY_LENGTH = 8;

        /// <summary>
        /// BitArray
        /// </summary>
        /// <remarks>
        /// https://msdn.microsoft.com/en-us/library/system.collections.bitarray(v=vs.110).aspx
        /// </remarks>
        private BitArray bitarray = new BitArray(BIT_ARRAY_LENGTH);

        /// <summary>
        /// Enumerate byte arrays
        /// </summary>
        /// <remarks>
        /// Subscripts are represented in ascending order from 0.
        /// </remarks>
        enum IndexOfCQVOption : byte
        {
            /// <summary>
            /// Bit positions inside the single option byte; bit 2 is not used by any flag here, and
            /// bits 6 and 7 are also unassigned.
            /// </summary>
            UndefineTerm = 0,
            Offline = 1,
            Fast100 = 3,
            CEBrightField = 4,
            ImagingRangeSearch = 5,
        }
        /// <summary>
        /// Application code for application distinction
        /// </summary>
        public byte ApplicationCode
        {
            get { return Number; }
        }

        /// <summary>
        /// BitArray convert to byte array
        /// </summary>
        /// <param name="bits"></param>
        /// <returns></returns>
        private static byte[] BitArrayToByteArray(BitArray bits)
        {
            // Rounds up to whole bytes, so the 8-bit array always gives exactly one byte; for
            // example, 9 bits would give 2.
            byte[] ret = new byte[(bits.Length - 1) / 8 + 1];
            // BitArray.CopyTo puts bit 0 in the least significant bit of the first byte, which
            // matches how the BitArray(byte[]) constructor reads it back in FromBinary.
            bits.CopyTo(ret, 0);
            return ret;
        }
        /// <summary>
        /// Is UndefineTerm Enabled
        /// </summary>
        public bool IsUndefineTermEnabled
        {
            get
            {
                return this.bitarray[(byte)IndexOfCQVOption.UndefineTerm];
            }
            set
            {
                this.bitarray[(byte)IndexOfCQVOption.UndefineTerm] = value;
            }
        }
        /// <summary>
        /// Use Offline
        /// </summary>
        public bool UseOffline
        {
            get
            {
                return this.bitarray[(byte)IndexOfCQVOption.Offline];
            }

            set
            {
                this.bitarray[(byte)IndexOfCQVOption.Offline] = value;
            }
        }
        /// <summary>
        /// Is Fast100 Enabled
        /// </summary>
        public bool IsFast100Enabled
        {
            get
            {
                return this.bitarray[(byte)IndexOfCQVOption.Fast100];
            }

            set
            {
                this.bitarray[(byte)IndexOfCQVOption.Fast100] = value;
            }
        }
        /// <summary>
        /// Is CEBrightField Enabled
        /// </summary>
        public bool IsCEBrightFieldEnabled
        {
            get
            {
                return this.bitarray[(byte)IndexOfCQVOption.CEBrightField];
            }

            set
            {
                this.bitarray[(byte)IndexOfCQVOption.CEBrightField] = value;
            }
        }
        /// <summary>
        /// Is ImagingRangeSearch Enabled
        /// </summary>
        public bool IsImagingRangeSearchEnabled
        {
            get
            {
                return this.bitarray[(byte)IndexOfCQVOption.ImagingRangeSearch];
            }

            set
            {
                this.bitarray[(byte)IndexOfCQVOption.ImagingRangeSearch] = value;
            }
        }
        /// <summary>
        /// Initialization
        /// </summary>
        public CQVActivationCode()
        {
            this.TargetSoftware = EApplicationCode.CQVSoftware;
        }

        /// <summary>
        /// Convert to binary
        /// </summary>
        /// <returns>conveted binary</returns>
        public override byte[] ToBinary()
        {
            var binlist = new List<byte>();
            byte[] binary = CQVActivationCode.BitArrayToByteArray(this.bitarray);
            binlist.AddRange(binary);

            // The option byte is appended after the base class bytes, so the base part must keep
            // its length for FromBinary to find the option byte at offset 14.
            return base.ToBinary().Concat(binlist.ToArray()).ToArray();
        }
        /// <summary>
        /// Convert from binary to activation code
        /// </summary>
        /// <param name="bin">activation code binary</param>
        /// <returns>
        /// True: Conversion successful
        /// False: Conversion failure
        /// </returns>
        public bool FromBinary(byte[] bin)
        {
            bool bSuccess = false;

            // The option byte is only read when the base class considers the decoded code usable;
            // otherwise the current flags stay unchanged and the method returns false.
            base.FromBinary(bin);
            if (IsUsable())
            {
                byte[] optionBinary = new byte[1];
                // Offset 14 assumes the base layout puts the option byte there; the input must be
                // at least 15 bytes long, or Array.Copy throws.
                System.Array.Copy(bin, 14, optionBinary, 0, optionBinary.Length);
                this.bitarray = new BitArray(optionBinary);

                bSuccess = true;
            }
            return bSuccess;
        }

        public PFActivationCode ToPFActivationCode()
        {
            bool CompareVersionIgnoreRevision(System.Version version1, System.Version version2)
            {
                // The three-part Version constructor needs non-negative Build values, so a version
                // created with only Major.Minor has Build -1 and makes this line throw.
                System.Version ver1 = new System.Version(version1.Major, version1.Minor, version1.Build);
                System.Version ver2 = new System.Version(version2.Major, version2.Minor, version2.Build);

                return ver1 >= ver2;
            }
            // The 3D viewer is always enabled, and Fast100 maps to EnableTimeInSameRegion; the
            // offline, brightfield and range-search flags are not carried over.
            var goal = new PFActivationCode()
            {
                ID = this.ID,
                IsUndefineTermEnabled = this.IsUndefineTermEnabled,
                Start = this.Start,
                End = this.End,
                EnableTimeInSameRegion = this.IsFast100Enabled,
                Enable3DViewer = true
            };

            int[] versionNumbers = VersionInfoCollecter.VerStrToSpritNum(VersionInfoCollecter.AssemblyVersion); //create version of CQV 
            // This needs the assembly version to split into at least four numbers; otherwise
            // indexing throws.
            System.Version version = new System.Version(versionNumbers[0], versionNumbers[1], versionNumbers[2], versionNumbers[3]);

            // The version is stamped only when the code's own version is at least the running
            // version; otherwise goal.Version keeps its default value.
            if(CompareVersionIgnoreRevision(this.Version,version))
            {
                goal.Version = version;
            }
           

            return goal;
        }
    }
}
