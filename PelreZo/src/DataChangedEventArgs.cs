/*
 * Tells DataChanged listeners whether the change should also clear the current selection.
 */
using System;

namespace PelreZo
{
	public class DataChangedEventArgs : EventArgs
	{
		private bool clearSelection_;
		
		public bool ClearSelection
		{
			get { return clearSelection_; }
		}

		public DataChangedEventArgs(bool clearSelection)
		{
			clearSelection_ = clearSelection;
		}
	}
}
