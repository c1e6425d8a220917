/*
 * Extends the base activation record with one byte of option flags appended after the 14-byte base
 * layout. Each flag property reads or writes one bit of an 8-bit array. FromBinary refreshes that
 * byte only for records whose software number matches the current application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.ActivationView
{
    public class CQVActivationCode : ActivationCode
    {
        #region Constants
        private const int BIT_ARRAY_LENGTH = 8;
        #endregion

        #region Property
        BitArray bitarray = new BitArray(BIT_ARRAY_LENGTH);

        public CQVActivationCode()
        {
            // Stamps the current application's code, so a freshly built record passes IsUsable.
            this.Number = (byte)TargetSoftware;
        }

        public byte ApplicationCode
        {
            get { return this.Number; }
        }

        private static byte[] BitArrayToByteArray(BitArray bits)
        {
            // Rounds the bit count up to whole bytes: 8 bits give (8 - 1) / 8 + 1 = 1 byte.
            byte[] ret = new byte[(bits.Length - 1) / 8 + 1];
            bits.CopyTo(ret, 0);
            return ret;
        }

        /// <summary>
        /// The values are bit positions 0, 1, 3, 4 and 5; position 2 has no member.
        /// </summary>
        private enum IndexOfCQVOption : byte
        {
            UndefineTerm,
            Offline,
            Fast100 = 3,
            CEBrightField,
            ImagingRangeSearch,
        }

        public bool IsUndefineTermEnabled
        {
            get { return this.bitarray[(byte)IndexOfCQVOption.UndefineTerm]; }
            set { this.bitarray[(byte)IndexOfCQVOption.UndefineTerm] = value; }
        }

        public bool UseOffline
        {
            get { return this.bitarray[(byte)IndexOfCQVOption.Offline]; }
            set { this.bitarray[(byte)IndexOfCQVOption.Offline] = value; }
        }

        public bool IsFast100Enabled
        {
            get { return this.bitarray[(byte)IndexOfCQVOption.Fast100]; }
            set { this.bitarray[(byte)IndexOfCQVOption.Fast100] = value; }
        }

        public bool IsCEBrightFieldEnabled
        {
            get { return this.bitarray[(byte)IndexOfCQVOption.CEBrightField]; }
            set { this.bitarray[(byte)IndexOfCQVOption.CEBrightField] = value; }
        }

        public bool IsImagingRangeSearchEnabled
        {
            get { return this.bitarray[(byte)IndexOfCQVOption.ImagingRangeSearch]; }
            set { this.bitarray[(byte)IndexOfCQVOption.ImagingRangeSearch] = value; }
        }

        public override byte[] ToBinary()
        {
            List<byte> binaries = new List<byte>();
            byte[] arrayBit = BitArrayToByteArray(bitarray);
            binaries.AddRange(arrayBit);

            // The option byte goes last, where FromBinary expects it at offset 14.
            return base.ToBinary().Concat(binaries.ToArray()).ToArray();
        }

        public override void FromBinary(byte[] bin)
        {
            base.FromBinary(bin);
            // For a non-matching record, the flags keep their earlier values.
            if (this.IsUsable())
            {
                byte[] bit = new byte[1];
                // Offset 14 is the 6 ID bytes plus two 2-byte days plus the 4-byte packed version.
                // BitArray maps bit i to the i-th least significant bit of that byte.
                Array.Copy(bin, 14, bit, 0, bit.Length);
                bitarray = new BitArray(bit);
            }
        }
        #endregion
    }
}
