/*
 * Event data pairing a position with the character value at it; both are fixed at construction and
 * read-only.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using PelreZo.Properties;

namespace PelreZo
{
	public class ValueChangedArgs:EventArgs
	{
		private int position_;
		private char data_;

		public ValueChangedArgs(int position, char data)
		{
			position_ = position;
			data_ = data;
		}

		public int Position
		{
			get { return position_; }
		}

		public char Data
		{
			get { return data_; }
		}
	}
}
