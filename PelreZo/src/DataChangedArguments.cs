/*
 * Carries one flag with each data-change notification, telling the receiving control whether its
 * current selection must be dropped.
 */
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using PelreZo.Properties;

namespace PelreZo
{
	public class DataChangedArguments
	{
		private bool invalidateSelection_;

		/// <summary>
		/// Defaults to keeping the selection.
		/// </summary>
		public DataChangedArguments():this(false)
		{
		}

		public DataChangedArguments(bool invalidateSelection)
		{
			invalidateSelection_ = invalidateSelection;
		}

		public bool InvalidateSelection
		{
			get { return invalidateSelection_; }
		}
	}
}
