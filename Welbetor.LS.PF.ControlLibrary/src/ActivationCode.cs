/*
 * Encodes an activation code as bytes and decodes it back. The layout is a 6-byte ID (the first 3
 * bytes are the short MID, the next 3 the short GUID), then the start and end dates as day counts,
 * then the product number and version packed together. FromBinary reads the dates as 16-bit values
 * at offsets 6 and 8, and the number and version as a 32-bit value at offset 10, so a buffer needs
 * at least 14 bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Welbetor.LS.PF.ControlLibrary
{
	public class ActivationCode
	{
		public const int SHORT_MID_LEN  = 3;
		public const int SHORT_GUID_LEN = 3;
		public const int DATE_LEN = 2;

        public byte[] ID { get; set; }

		public DateTime Start { get; set; }
		public DateTime End { get; set; }
        protected byte Number { get; set;}
		/// <summary>
		/// The product a decoded code must name (CQVActivationCode sets it); IsUsable compares Number with it.
		/// </summary>
		protected EApplicationCode TargetSoftware { get; set; }
		public Version Version  { get; set; }

		public virtual byte[] ToBinary()
		{
			var bin = new List<byte>();

			bin.AddRange(ID);
			
			// Date
			bin.AddRange(BitConverter.GetBytes(Start.ConvertToDay()));
			bin.AddRange(BitConverter.GetBytes(End.ConvertToDay()));

			bin.AddRange(BitConverter.GetBytes(VersionUtil.ToBinary(Number,Version)));
			return bin.ToArray();
		}

		public byte[] ShortMID
		{
			get
			{
				return ID.SubArray(0, SHORT_MID_LEN);
			}
		}

		public byte[] ShortGUID
		{
			get
			{
				return ID.SubArray(SHORT_MID_LEN, SHORT_GUID_LEN);
			}
		}
		
		public bool IsUsable()
		{
			// Compares the product number decoded from the code with the expected product, which a
			// derived class sets.
			return this.Number == (byte)this.TargetSoftware;
		}

		protected void FromBinary(byte[] bin)
		{
			// MID and GUID
			this.ID = new byte[6];
			// Assumes the ID is exactly 6 bytes, matching ShortMID plus ShortGUID.
			Array.Copy(bin, 0, this.ID, 0, this.ID.Length);

			// Date
			this.Start = BitConverter.ToUInt16(bin, this.ID.Length).ConvertFromDay();
			this.End = BitConverter.ToUInt16(bin, this.ID.Length + 2).ConvertFromDay();
			
			//Version
			byte number;
			Version version;
			VersionUtil.FromBinary(BitConverter.ToUInt32(bin, this.ID.Length + 2 + 2), out number, out version);
			Number = number;
            Version = version;
		}
	}
}
