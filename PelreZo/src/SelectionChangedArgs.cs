/*
 * Event data fixing the start and length of a selection at construction; both are read-only and
 * passed on exactly as given, with no range check.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using PelreZo.Properties;

namespace PelreZo
{
	public class SelectionChangedArgs:EventArgs
	{
		private int selectionStart_;
		private int selectionLength_;

		public SelectionChangedArgs(int selectionStart, int selectionLength)
		{
			selectionStart_ = selectionStart;
			selectionLength_ = selectionLength;
		}

		public int SelectionStart
		{
			get { return selectionStart_; }
		}

		public int SelectionLength
		{
			get { return selectionLength_; }
		}
	}
}
