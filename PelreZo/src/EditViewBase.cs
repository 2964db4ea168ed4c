using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace PelreZo
{
	/// <summary>
	/// Base class for HexView and AsciiView, which are both allowed
	/// to edit.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EditViewBase: ViewBase 
	{

		/// <summary>
		/// Initializes a new isntance of EditViewBase.
		/// </summary>
		public EditViewBase()
		{
		}

		/// <summary>
		/// Highlight background for the editable panes; setting it always raises
		/// HighlighColorChanged, a name spelled as declared.
		/// </summary>
		Color highlightColor_ = Color.Yellow;
		
		/// <summary>
		/// Sets a new color and raises the HighlighColorChanged event.
		/// Gets the highlight color.
		/// </summary>
		[DefaultValue(typeof(Color), "Yellow"), Category("NetHex"),
		 Description("Background used in the HexView for highlighted text."),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color HighlightColor
		{
			get { return highlightColor_; }
			set
			{
				highlightColor_ = value;
				if (highlighColorChanged_ != null)
					highlighColorChanged_(this, new EventArgs());
			}
		}
		
		event EventHandler<EventArgs> highlighColorChanged_;
		public event EventHandler<EventArgs> HighlighColorChanged
		{
			add { highlighColorChanged_ += value; }
			remove { highlighColorChanged_ -= value; }
		}
	}
}
