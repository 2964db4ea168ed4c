/*
 * Base of the view settings objects: it keeps an optional parent control, plus visibility,
 * background and text colours, and left and right padding. Every setter stores its value and then
 * calls Refresh on the parent when one was given. This is how a change made in code or in the
 * designer reaches the screen.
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
	public class ViewBase
	{
		/// <summary>
		/// It may be null, e.g. when a view is built by a designer converter; all setters check for
		/// that before refreshing.
		/// </summary>
		protected Control parent_;
		private bool visible_=true;
		private Color backgroundColor_ = Color.White;
		private Color fontColor_ = Color.Firebrick;
		private int paddingLeft_ = 10;
		private int paddingRight_ = 10;

		public ViewBase(Control parent)
		{
			parent_ = parent;
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		public bool Visible
		{
			get { return visible_; }
			set 
			{	
				visible_ = value;
				if (parent_ != null)
					parent_.Refresh();
			}
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		public Color BackgroundColor
		{
			get { return backgroundColor_; }
			set
			{
				backgroundColor_ = value;
				if (parent_ != null)
					parent_.Refresh();
			}
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		public Color FontColor
		{
			get { return fontColor_; }
			set
			{
				fontColor_ = value;
				if (parent_ != null)
					parent_.Refresh();
			}
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		public int PaddingLeft
		{
			get { return paddingLeft_; }
			set
			{
				// Negative padding is stored as 0, e.g. -5 becomes 0, and the same holds for
				// PaddingRight.
				paddingLeft_ = (value<0?0:value);
				if (parent_ != null)
					parent_.Refresh();
			}
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		public int PaddingRight
		{
			get { return paddingRight_; }
			set
			{
				paddingRight_ = (value<0?0:value);
				if (parent_ != null)
					parent_.Refresh();
			}
		}
	}
}
