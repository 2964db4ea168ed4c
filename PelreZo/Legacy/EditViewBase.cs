/*
 * Adds a highlight colour, yellow by default, to the shared view settings for views that show
 * editable data.
 */
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using PelreZo.Properties;

namespace PelreZo
{
	[TypeConverter (typeof (ExpandableObjectConverter))]
	public class EditViewBase:ViewBase
	{
		private Color highlightColor_ = Color.Yellow;

		public EditViewBase(Control parent):base(parent)
		{
		}

		[Category ("RALBETIAHexEdit")]
		[DefaultValue (typeof(Color), "Yellow")]
		[Description ("Background used in the HexView for highlighted text.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		public Color HighlightColor
		{
			get { return highlightColor_; }
			set 
			{	
				// The repaint only happens when the view was built with a control; otherwise the
				// value is just stored.
				highlightColor_ = value;
				if (parent_ != null)
					parent_.Refresh();
			}
		}
	}
}
