using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace PelreZo
{
	/// <summary>
	/// Base class for the properties shared by HexView and AsciiView
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class ViewBase
	{
		bool visible_ = true;
		Color backgroundColor_ = Color.White;
		Color fontColor_ = Color.Firebrick;
		/// <summary>
		/// Padding in pixels on each side of the pane; negatives throw.
		/// </summary>
		int paddingLeft_ = 10;		
		int paddingRight_ = 10;

		event EventHandler<EventArgs> visibleChanged_;
		public event EventHandler<EventArgs> VisibleChanged
		{
			add { visibleChanged_ += value; }
			remove { visibleChanged_ -= value; }
		}
		event EventHandler<EventArgs> backgroundColorChanged_;
		public event EventHandler<EventArgs> BackgroundColorChanged
		{
			add { backgroundColorChanged_ += value; }
			remove { backgroundColorChanged_ -= value; }
		}
		event EventHandler<EventArgs> fontColorChanged_;
		public event EventHandler<EventArgs> FontColorChanged
		{
			add { fontColorChanged_ += value; }
			remove { fontColorChanged_ -= value; }
		}
		event EventHandler<EventArgs> paddingLeftChanged_;
		public event EventHandler<EventArgs> PaddingLeftChanged
		{
			add { paddingLeftChanged_ += value; }
			remove { paddingLeftChanged_ -= value; }
		}
		event EventHandler<EventArgs> paddingRightChanged_;
		public event EventHandler<EventArgs> PaddingRightChanged
		{
			add { paddingRightChanged_ += value; }
			remove { paddingRightChanged_ -= value; }
		}
		
		/// <summary>
		/// Sets the visibility of the view to be shown.
		/// Raises on change the VisibleChanged event.
		/// Gets/Sets true to show or false to hide the view.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Visible
		{
			get { return visible_; }
			set
			{
				visible_ = value;
				if (visibleChanged_ != null)
					visibleChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets a new BackgroundColor to draw the background of the view.
		/// Raises on change the BackgroundColorChanged event.
		/// Gets/Sets the BackgroundColor to draw the background of the view.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BackgroundColor
		{
			get { return backgroundColor_; }
			set
			{
				backgroundColor_ = value;
				if(backgroundColorChanged_ != null)
					backgroundColorChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets a new ForeColor to draw the text of the view.
		/// Raises on change the FontColorChanged event.
		/// Gets/Sets the ForeColor to draw the text of the view.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color FontColor
		{
			get { return fontColor_; }
			set
			{
				fontColor_ = value;
				if (fontColorChanged_ != null)
					fontColorChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets the space in pixel used as padding at the left side of the view.
		/// Raises on change the PaddingLeftChanged event.
		/// Gets/Sets the length of the left padding in pixel.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int PaddingLeft
		{
			get { return paddingLeft_; }
			set 
			{
				// Negative values throw here, so the clamp below never changes the value.
				if(value < 0)
					throw new ArgumentException("PaddingLeft can't be less than 0");
				paddingLeft_ = value < 0 ? 0 : value;
				if (paddingLeftChanged_ != null)
					paddingLeftChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets the space in pixel left as the rightpadding of the view.
		/// Raises on change the PaddingRightChanged event.
		/// Gets/Sets the rightpadding in pixel.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int PaddingRight
		{
			get { return paddingRight_; }
			set
			{
				// Negative values throw here, so the clamp below never changes the value.
				if(value < 0)
					throw new ArgumentException("PaddingRight can't be less than 0");
				paddingRight_ = value < 0 ? 0 : value;
				if (paddingRightChanged_ != null)
					paddingRightChanged_(this, new EventArgs());
			}
		}
	}
}
