/*
 * Activation code for product number 2 that adds a field of 16 option flags to the base layout.
 * Each option property reads or writes one bit of a BitArray, indexed by the private enum.
 * ToBinary appends those bits, packed into bytes, after the base fields. FromBinary decodes the
 * base fields and reloads the flags from offset 14 only when the decoded number is 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Welbetor.LS.PF.ControlLibrary
{
    public class PFActivationCode : ActivationCode
    {
        /// <summary>
        /// 16 bits cover the 13 defined options and leave three bits unused. Packed, they take 2
        /// bytes.
        /// </summary>
        private const int BIT_ARRAY_LENGTH = 16;

        BitArray bitarray = new BitArray(BIT_ARRAY_LENGTH);

        public PFActivationCode()
        {
            // Identifies the product. FromBinary accepts only codes that carry this same value.
            Number = 2;
        }

        public bool IsUndefineTermEnabled { get { return bitarray[(byte)InfexOfPFOption.UndefineTerm]; } set { bitarray[(byte)InfexOfPFOption.UndefineTerm] = value; } }
        public bool Enable3DViewer { get { return bitarray[(byte)InfexOfPFOption.ThreeDViewer]; } set { bitarray[(byte)InfexOfPFOption.ThreeDViewer] = value; } }
        public bool EnableDeepLearning { get { return bitarray[(byte)InfexOfPFOption.DeepLearning]; } set { bitarray[(byte)InfexOfPFOption.DeepLearning] = value; } }
        public bool EnableDeepLearningTool { get { return bitarray[(byte)InfexOfPFOption.EnableDeepLearningTool]; } set { bitarray[(byte)InfexOfPFOption.EnableDeepLearningTool] = value; } }
        public bool EnableNoAnalysisMode { get { return bitarray[(byte)InfexOfPFOption.NoAnalysisMode]; } set { bitarray[(byte)InfexOfPFOption.NoAnalysisMode] = value; } }
        public bool EnableTimeInSameRegion { get { return bitarray[(byte)InfexOfPFOption.EnableTimeInSameRegion]; } set { bitarray[(byte)InfexOfPFOption.EnableTimeInSameRegion] = value; } }
        public bool EnableTracking { get { return bitarray[(byte)InfexOfPFOption.EnableTracking]; } set { bitarray[(byte)InfexOfPFOption.EnableTracking] = value; } }
        public bool EnableGate { get { return bitarray[(byte)InfexOfPFOption.EnableGate]; } set { bitarray[(byte)InfexOfPFOption.EnableGate] = value; } }
        public bool EnableMachineLearning { get { return bitarray[(byte)InfexOfPFOption.EnableMachineLearning]; } set { bitarray[(byte)InfexOfPFOption.EnableMachineLearning] = value; } }
        public bool EnableDeepAreaFinder { get { return bitarray[(byte)InfexOfPFOption.EnableDeepAreaFinder]; } set { bitarray[(byte)InfexOfPFOption.EnableDeepAreaFinder] = value; } }
        public bool EnableDeepDetection { get { return bitarray[(byte)InfexOfPFOption.EnableDeepDetection]; } set { bitarray[(byte)InfexOfPFOption.EnableDeepDetection] = value; } }
        public bool EnableCEBrightField { get { return bitarray[(byte)InfexOfPFOption.EnableCEBrightField]; } set { bitarray[(byte)InfexOfPFOption.EnableCEBrightField] = value; } }
        public bool EnableDeepImageGate { get { return bitarray[(byte)InfexOfPFOption.EnableDeepImageGate]; } set { bitarray[(byte)InfexOfPFOption.EnableDeepImageGate] = value; } }

        /// <summary>
        /// Member order fixes each option's bit index in the serialized bytes, so reordering or
        /// inserting members changes the meaning of existing codes.
        /// </summary>
        private enum InfexOfPFOption : byte
        {
            UndefineTerm,
            ThreeDViewer,
            DeepLearning,
            EnableDeepLearningTool,
            NoAnalysisMode,
            EnableTimeInSameRegion,
            EnableTracking,
            EnableGate,
            EnableMachineLearning,
            EnableDeepAreaFinder,
            EnableDeepDetection,
            EnableCEBrightField,
            EnableDeepImageGate
        }

        public byte ApplicationCode { get { return Number; } }
        private static byte[] BitArrayToByteArray(BitArray bits)
        {
            // Rounds up to whole bytes: 16 bits give (16 - 1) / 8 + 1 = 2 bytes. BitArray.CopyTo
            // puts bit 0 into the lowest bit of the first byte.
            byte[] ret = new byte[(bits.Length - 1) / 8 + 1];
            bits.CopyTo(ret, 0);
            return ret;
        }

        public override byte[] ToBinary()
        {
            List<byte> bin = new List<byte>();
            byte[] bitbyte = BitArrayToByteArray(bitarray);
            bin.AddRange(bitbyte);

            return (base.ToBinary().Concat(bin.ToArray()).ToArray());
        }


        /// <summary>
        /// Public decoder that reports whether the bytes belong to this product, using the
        /// protected base decoder for the shared fields.
        /// </summary>
        public bool FromBinary(byte[] bin)
        {
            bool isok = false;
            base.FromBinary(bin);
            // For any other number, the flags are left as they were and false is returned,
            // although the base fields have already been overwritten.
            if (Number == 2)
            {
                // Flag length follows the input size. A 16-byte code gives 16 / 8 = 2 bytes read
                // from offset 14, which is 16 flags.
                byte[] binlist = new byte[bin.Length / 8];

                //bitfield
                Array.Copy(bin, 14, binlist, 0, binlist.Length);
                // Replacing the BitArray discards any flags set before this call.
                bitarray = new BitArray(binlist);

                isok = true;
            }

            return isok;
        }

    }
}
