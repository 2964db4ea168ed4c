/*
 * Pairs one run of bytes with the offset of its first byte, and orders chunks by that offset.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using PelreZo.Properties;

namespace PelreZo
{
	public class HexChunk:IComparable
	{
		private int offset_;
		private byte[] data_;

		public int Offset
		{
			get { return offset_; }
			set { offset_ = value; }
		}

		public int Length
		{
			// Length is read from the array each time, so it follows any array assigned through
			// Data.
			get { return data_.Length; }
		}

		public byte[] Data
		{
			get { return data_; }
			set { data_ = value; }
		}

		public HexChunk(int offset, byte[] data)
		{
			data_ = data;
			offset_ = offset;
		}
        
		/// <summary>
		/// Objects whose exact type is not HexChunk make this chunk compare as greater.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj.GetType() == typeof(HexChunk))
			{
				HexChunk newChunk = (HexChunk) obj;
				return offset_.CompareTo(newChunk.Offset);
			}
			else
				return 1;
		}
	}
}
