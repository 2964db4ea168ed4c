using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace PelreZo
{
	/// <summary>
	/// Class wich holds all properties of the HexView in the HexEdit component
	/// and manages the raising of events if one of these properties is changed.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class HexView: EditViewBase
	{
		/// <summary>
		/// Bytes grouped into one column of the hex pane; must be at least 1.
		/// </summary>
		int bytesPerColumn_ = 2;
		/// <summary>
		/// Gap between columns; zero is rejected along with negatives.
		/// </summary>
		int columnSpacing_ = 8;
		CaseOption case_;
		/// <summary>
		/// The second font colour for alternate columns, so neighbouring groups can be told apart.
		/// </summary>
		Color fontColor2_ = Color.Navy;

		/// <summary>
		/// Initializes a new instance of the HexView
		/// </summary>
		public HexView()
		{
			// The setters run in the constructor, but no handler can be attached yet, so no events
			// fire here.
			FontColor = Color.Firebrick;
			FontColor2 = Color.Navy;
			HighlightColor = Color.Yellow;
			BackgroundColor = Color.White;
		}
		
		event EventHandler<EventArgs> bytesPerColumnChanged_;
		public event EventHandler<EventArgs> BytesPerColumnChanged
		{
			add { bytesPerColumnChanged_ += value; }
			remove { bytesPerColumnChanged_ -= value; }
		}
		
		event EventHandler<EventArgs> columnSpacingChanged_;
		public event EventHandler<EventArgs> ColumnSpacingChanged
		{
			add { columnSpacingChanged_ += value; }
			remove { columnSpacingChanged_ -= value; }
		}
		
		event EventHandler<EventArgs> caseChanged_;
		public event EventHandler<EventArgs> CaseChanged
		{
			add { caseChanged_ += value; }
			remove { caseChanged_ -= value; }
		}
		
		event EventHandler<EventArgs> fontColor2Changed_;
		public event EventHandler<EventArgs> FontColor2Changed
		{
			add { fontColor2Changed_ += value; }
			remove { fontColor2Changed_ -= value; }
		}
		
		/// <summary>
		/// Sets the number of bytes in a column of the HexView.
		/// Raises on change the BytesPerColumnChanged event.
		/// Gets/Sets the number of bytes in a column for the HexView.
		/// </summary>
		[DefaultValue(2), Description("Number of bytes per column in the HexView."),
		Category("NetHex"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int BytesPerColumn
		{
			get { return bytesPerColumn_; }
			set 
			{
				// Invalid values throw before the field changes, so the event is not raised.
				if (value <= 0)
					throw new ArgumentException("BytesPerColumn must be > 0");
				bytesPerColumn_ = value;
				if (bytesPerColumnChanged_ != null)
					bytesPerColumnChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets the space between the columnos used on the HexView.
		/// Raises on change the ColumnSpacingChanged event.
		/// Gets/Sets the space between the columnos used on the HexView.
		/// </summary>
		[DefaultValue(8), Description("Space between two columns in the HexView."),
		 Category("NetHex"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ColumnSpacing
		{
			get { return columnSpacing_; }
			set 
			{
				if (value <= 0)
					throw new ArgumentException("ColumnSpacing must be > 0");
				columnSpacing_ = value; 
				if (columnSpacingChanged_ != null)
					columnSpacingChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets the case used to display the HexView.
		/// Raises on change the CaseChanged event.
		/// Gets/Sets the case used to display the HexView.
		/// </summary>
		[DefaultValue(typeof(CaseOption), "Uppercase"), Category("NetHex"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CaseOption Case
		{
			get { return case_; }
			set 
			{ 
				case_ = value;
				if (caseChanged_ != null)
					caseChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets a new FontColor2 to draw the text on the HexView.
		/// Gets the FontColor2 to draw the text on the HexView.
		/// Can be used by main application to draw text. Pair of bytes are shown with diferent colors.
		/// </summary>
		[DefaultValue(typeof(Color), "Navy"), Category("NetHex"),
	     Description("Color used in the HexView for text in odd columns."),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color FontColor2
		{
			get { return fontColor2_; }
			set { 
				fontColor2_ = value;
				if (fontColor2Changed_ != null)
					fontColor2Changed_(this, new EventArgs());
			}
		}
	}
}
