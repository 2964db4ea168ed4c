/*
 * Implements a Windows Forms control that draws a byte model as three side-by-side sections of
 * addresses, hexadecimal digits and characters, and lets the user move a caret, select data and
 * overwrite it with the keyboard and mouse. Every caret and selection position is counted in
 * nibbles, two per byte. The caret sits at selectionStart_ + selectionLength_, and a negative
 * length means the selection runs backwards. Key and mouse handlers update these positions, write
 * edits through HexModel.ChangeData, raise ValueChanged or SelectionChanged and call Refresh,
 * after which OnPaint redraws everything from the current state. The vertical scroll bar's Value
 * drives firstLine_, the top visible line. The character width charSize_ that all hit testing uses
 * stays 0 until OnPaint first measures it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace PelreZo
{
	/// <summary>
	/// Hex editor user control
	/// </summary>
	/// <remarks>
	/// Contains a part to show the data in hexadecimal format, a part to show the data as text and a part to show memory addresses.
	/// Observes a HexModel object.
	/// </remarks>
	public class RALBETIAHexEdit : UserControl
	{
		#region fields
		
		/// <summary>
		/// How many chracters per byte. Always 2.
		/// </summary>
		const int CHARACTERS_PER_BYTE = 2;
		
		/// <summary>
		/// Default (fixed width) font is "Courier New".
		/// </summary>
		const string DEFAULT_FONT_NAME = "Courier New";
		
		/// <summary>
		/// Default font size is 8.
		/// This is not the same part as the font size on the screen.
		/// </summary>
		const int DEFAULT_FONT_SIZE = 8;
		
		/// <summary>
		/// Value of a nibble has changed delegate.
		/// </summary>
		ValueChangedDelegate valueChangedEventHandlers_;       
		
		/// <summary>
		/// Selected area has changed delegate.
		/// </summary>
		SelectionChangedDelegate selectionChangedEventHandlers_;
		
		/// <summary>
		/// Font of the text hexadecimal value / text.
		/// </summary>
		Font font_ = new Font(DEFAULT_FONT_NAME, DEFAULT_FONT_SIZE);
		
		/// <summary>
		/// Height of a line.
		/// </summary>
		int lineHeight_;
		
		/// <summary>
		/// Width of a single character.
		/// </summary>
		int charSize_;		
		
		/// <summary>
		/// First visible line.
		/// </summary>
		int firstLine_;
		
		/// <summary>
		/// Is the caret visible? True or false.
		/// </summary>
		bool caretVisible_ = true;
		
		/// <summary>
		/// Caret bitmap image.
		/// </summary>
		Bitmap caret_;
		
		/// <summary>
		/// Part of the control that has the input focus.
		/// </summary>
		View activeView_ = View.HEX_VIEW;
		
		/// <summary>
		/// Hex model that will be viewed.
		/// </summary>
		HexModel hexModel_;
		
		/// <summary>
		/// How many bytes per line.
		/// </summary>
		int bytesPerLine_ = 16;
		
		/// <summary>
		/// Read only or editable.
		/// </summary>
		bool readOnly_;
		
		/// <summary>
		/// Selection length in nibbles.
		/// </summary>
		int selectionLength_;
		
		/// <summary>
		/// Start of the selection in nibbles.
		/// </summary>
		int selectionStart_;
		
		/// <summary>
		/// Settings for the hex section.
		/// </summary>
		HexView hexView_;
		
		/// <summary>
		/// Settings for the hex address section.
		/// </summary>
		AddressView addressView_;
		
		/// <summary>
		/// Settings for the ascii section.
		/// </summary>
		AsciiView asciiView_;
		#endregion

		#region constructor
		
		/// <summary>
		/// Create new hex edit.
		/// </summary>
		public RALBETIAHexEdit()
		{
			// Creates the scroll bar and caret timer first, because the scroll bar setup below
			// dereferences verticalScrollBar.
			InitializeComponent();
			// The caret bitmap is exactly as tall as the font, which makes it two pixels shorter
			// than a line.
			initializeCaret(font_.Height);
			
			// Adds two pixels of spacing between lines; every row computation divides a pixel
			// offset or the control height by this value.
			this.lineHeight_ = font_.Height + 2;
			
			// Together these three styles make OnPaint draw the whole control in a back buffer, so
			// the frequent Refresh calls from the caret timer and input handlers repaint without
			// flicker.
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			
			// No model is attached yet at this point, so Maximum starts at 0; the HexModel setter
			// and DataChanged recompute it with the same formula.
			verticalScrollBar.Maximum = ((hexModel_ != null)? hexModel_.GetSize() : 0) / bytesPerLine_;
			// LargeChange is the number of whole lines that fit in the control, and PageUp and
			// PageDown move by this many lines.
			verticalScrollBar.LargeChange = this.Height / lineHeight_;
			if(verticalScrollBar.Maximum < 0)
				verticalScrollBar.Maximum = 0;
			// The three settings objects are read by every layout, paint and hit-test computation,
			// so they must exist before the first paint or input event.
			hexView_ = new HexView(this);
			addressView_ = new AddressView(this);
			
			asciiView_ = new AsciiView(this);
		}
		#endregion
		
		#region event definitions
		
		/// <summary>
		/// Changed value event structure.
		/// </summary>
		public delegate void ValueChangedDelegate(object sender, ValueChangedArgs arguments);
		
		/// <summary>
		/// Selection changed event handler structure.
		/// </summary>
		public delegate void SelectionChangedDelegate(object sender, SelectionChangedArgs args);
   
		/// <summary>
		/// Value changed event handler. Triggered when the value of a nibble changes. 
		/// </summary>
		public event ValueChangedDelegate ValueChanged
		{
			add
			{
				// The handlers are combined into valueChangedEventHandlers_, which stays null
				// until one is added; each place that raises the event checks it for null first.
				valueChangedEventHandlers_ += value;
			}
			remove
			{
				valueChangedEventHandlers_ -= value;
			}
		}
		
		/// <summary>
		/// Selection changed event hanlder. Triggered when the selection changes.
		/// </summary>
		public event SelectionChangedDelegate SelectionChanged
		{
			add
			{
				// Each place that raises SelectionChanged checks this field for null before
				// invoking it.
				selectionChangedEventHandlers_ += value;
			}
			remove
			{
				selectionChangedEventHandlers_ -= value;
			}
		}
		#endregion

		#region public member functions

		/// <summary>
		/// Part of the control that has the input focus.
		/// </summary>
		[Category("RALBETIAHexEdit")]
		[DefaultValue(typeof(View), "HEX_VIEW")]
		[Description("Part of the control that has the input focus.")]
		public View ActiveView
		{
			get
			{
				return this.activeView_;
			}
			set
			{
				// Switching sections changes where the caret is drawn and how the arrow keys step,
				// but positions stay in nibbles for both sections.
				this.activeView_ = value;				
				this.Refresh();		
			}
		}
		
		/// <summary>
		/// Number of bytes shown in each line.
		/// </summary>
		[Category("RALBETIAHexEdit")]
		[DefaultValue(16)]
		[Description("Number of bytes shown in each line.")]
		public int BytesPerLine
		{
			get
			{
				return this.bytesPerLine_;
			}
			set
			{
				// Zero or negative values are stored as 0, and the Refresh repaints with the new
				// line width at once.
				this.bytesPerLine_ = (value <= 0)? 0 : value;
				this.Refresh();
			}
		}
		
		/// <summary>
		/// Model that holds the data the control displays.
		/// </summary>
		[Category("RALBETIAHexEdit")]
		[Description("Model that holds the data the control displays.")]
		public HexModel HexModel
		{
			set
			{
				// The previous model stops notifying this control.
				if(hexModel_ != null)
					hexModel_.RemoveObserver(this);
				hexModel_ = value;
				if(hexModel_ != null)
				{
					int size = hexModel_.GetSize();
					verticalScrollBar.Maximum = size / bytesPerLine_;
                    verticalScrollBar.LargeChange = this.Height / lineHeight_;
					if(verticalScrollBar.Maximum < 0)
						verticalScrollBar.Maximum = 0;
					// Registering last means the scroll range is already set when this control
					// joins the model's observers.
					hexModel_.AddObserver(this);
				}
				this.Refresh();
			}
			get
			{
				return hexModel_;
			}
		}
		
		/// <summary>
		/// Specifies if the user can modifiy the data.
		/// </summary>
		[Category("RALBETIAHexEdit")]
		[DefaultValue(false)]
		[Description("Specifies if the user can modifiy the data.")]
		public bool ReadOnly
		{
			get
			{ 
				return this.readOnly_;
			}
			set
			{
				this.readOnly_ = value;
				this.Refresh();
			}
		}
		
		/// <summary>
		/// Number of nibbles currently selected.
		/// </summary>
		[Category("RALBETIAHexEdit")]
		[DefaultValue(0)]
		[Description("Number of nibbles currently selected.")]
		public int SelectionLength
		{
			get
			{
				return this.selectionLength_;
			}
			set
			{
				// This setter does not clamp. A negative length is a selection that runs backwards
				// from selectionStart_, with the caret at start plus length.
				this.selectionLength_ = value;
				this.Refresh();
			}
		}
		
		/// <summary>
		/// First selected nibble.
		/// </summary>
		[Category("RALBETIAHexEdit")]
		[DefaultValue(0)]
		[Description("First selected nibble.")]
		public int SelectionStart
		{
			get
			{
				return this.selectionStart_;
			}
			set
			{
				// Negative starts are clamped to 0; there is no check here against the data size.
				this.selectionStart_ = (value < 0)? 0 : value;
				this.Refresh();				
			}
		}

		/// <summary>
		/// Settings for the hexadecimal section.
		/// </summary>
		[Category("RALBETIAHexEdit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HexView HexView
		{
			get
			{
				return this.hexView_;
			}
			set
			{
				// The settings object is read on every paint and hit test, so a replacement takes
				// effect at the Refresh that follows.
				this.hexView_ = value;
				this.Refresh();
			}
		}

		/// <summary>
		/// Settings for the hexadecimal address section.
		/// </summary>
		[Category("RALBETIAHexEdit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AddressView AddressView
		{
			get
			{
				return this.addressView_;
			}
			set
			{
				this.addressView_ = value;
				this.Refresh(); 
			}
		}

		/// <summary>
		/// Settings for the ascii section.
		/// </summary>
		[Category("RALBETIAHexEdit")]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AsciiView AsciiView
		{
			get
			{
				return this.asciiView_;
			}
			set
			{
				this.asciiView_ = value;
				this.Refresh();
			}
		}
		
		/// <summary>
		/// Visibility disabled so a white background is always used.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color BackColor
		{
			get
			{
				// Always reports white and drops assignments. The backgrounds that are actually
				// drawn come from the BackgroundColor of each of the three settings objects.
				return Color.White;
			}
			set
			{ }
		}

		/// <summary>
		/// Visibility disabled so no background image is used.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Image BackgroundImage
		{ 
			get
			{
				// Always null. OnPaint fills its own backgrounds across the whole width, so no
				// image is drawn.
				return null;
			}
			set
			{ }
		}

		/// <summary>
		/// Visibility disabled so no background image is used.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override ImageLayout BackgroundImageLayout
		{
			get
			{
				return ImageLayout.None;
			}
			set
			{ }
		}

		/// <summary>
		/// Visibility disabled so font can't be changed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Font Font
		{
			get
			{
				// Returns the fixed Courier New font, and assignments are ignored. All column
				// arithmetic assumes the equal character widths of this fixed-width font.
				return font_;
			}
			set
			{ }
		}
	
		/// <summary>
		/// Visibility disabled so the text color can't be changed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override Color ForeColor
		{
			get
			{
				// Reports white, but drawing never uses it; text colours come from the FontColor
				// settings of each section.
				return Color.White;
			}
			set 
			{ }
		}
		/// <summary>
		/// Visibility disabled.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Padding Padding                   
		{
			get
			{
				// Declared without override, so it hides Control.Padding for callers typed as this
				// class. The getter still returns the base value, and the setter drops
				// assignments.
				return base.Padding;
			}
			set 
			{ }
		}
		#endregion
		
		#region event handler logic
		
		/// <summary>
		/// Notification method for when the Model has changed somehow.
		/// </summary>
		/// <param name="arg">Argument for what action has taken place in the Model.</param>
		public void DataChanged(DataChangedArguments arg)
		{
			// Showing the caret and restarting the timer gives a full blink interval of visible
			// caret after each change, instead of letting the change land in an off phase.
			caretVisible_ = true;
			caretTimer.Stop();
			caretTimer.Start();		
			
			// Uses the same Maximum computation as the HexModel setter, since the model size may
			// have changed.
			verticalScrollBar.Maximum = ((hexModel_ != null)? hexModel_.GetSize() : 0) / bytesPerLine_;
            verticalScrollBar.LargeChange = this.Height / lineHeight_;
			if(verticalScrollBar.Maximum < 0)
				verticalScrollBar.Maximum = 0;
			// When requested, the selection collapses to nibble 0 with zero length.
			if(arg.InvalidateSelection)
				selectionLength_ = selectionStart_ = 0;				
			
			this.Refresh();
		}
		
		/// <summary>
		/// Scrolls to the given byte and places the caret in front of it.
		/// </summary>
		/// <param name="offset">Offset of the byte to scroll to.</param>
		public void ScrollToByte(int offset)
		{
			// Offsets are clamped to [0, size]. An offset equal to size puts the caret just after
			// the last byte, where both KeyPress bounds checks ignore typing.
			int dataSize = hexModel_ != null ? hexModel_.GetSize() : 0;
			if(offset < 0)
				offset = 0;
			if(offset > dataSize)
				offset = dataSize;
				
			firstLine_ = offset / this.bytesPerLine_;
			// When the value differs, setting Value raises ValueChanged, and its handler assigns
			// the same value to firstLine_ again.
			verticalScrollBar.Value = firstLine_;
			this.selectionStart_ = CHARACTERS_PER_BYTE * offset;
		    this.selectionLength_ = 0;
            if (this.selectionChangedEventHandlers_ != null)
                this.selectionChangedEventHandlers_(this, new SelectionChangedArgs(this.selectionStart_,
                                                                                   this.selectionLength_));
			this.Refresh();
		}
		#endregion
		
		#region form event handlers

		/// <summary>
		/// Initialise values for the caret bitmap. The caret is always the same height as a line.
		/// </summary>
		/// <param name="height">Height of the caret.</param>
		private void initializeCaret(int height)
		{
			// The 12-pixel-wide bitmap carries one black vertical line at x = 5. OnPaint draws it
			// at x - 6, so the line falls one pixel left of the cell the caret precedes.
			caret_ = new Bitmap(12, height);
			using(Graphics caretGraphics = Graphics.FromImage(caret_))
				caretGraphics.DrawLine(Pens.Black, 5, 0, 5, height);
		}
		
		/// <summary>
		/// Repaint the caret periodically.
		/// </summary>
		/// <param name="sender">The timer object.</param>
		/// <param name="e">Event args.</param>
		private void caretTimer_Tick(object sender, System.EventArgs e)
		{
			// Each tick flips the blink phase and repaints the whole control. OnPaint draws the
			// caret only in the visible phase, and only while the control is focused and enabled.
			caretVisible_ = !caretVisible_;
			this.Refresh();
		}
		
		/// <summary>
		/// Adjust control when the size is changed.
		/// </summary>
		/// <param name="Object sender">Object firing the event.</param>
		/// <param name="EventArgs e">Event arguments.</param>
		private void RALBETIAHexEdit_SizeChanged(object sender, System.EventArgs e)
		{			
			// Guards the division below while lineHeight_ still holds 0, its value before the
			// constructor assigns it.
			if(lineHeight_ == 0)
			{
				verticalScrollBar.LargeChange = 0;
				return;
			}
			// Keeps the page size equal to the number of whole lines that fit. For example, a
			// height of 150 with 16-pixel lines gives 9.
			verticalScrollBar.LargeChange = this.Height / lineHeight_;
		}

		#endregion
		
		#region helper methods

		/// <summary>
		/// Convert the selected position into ( x | y )
		/// </summary>
		/// <param name="selPos">Selected position to convert</param>
		/// <param name="view">Hex or Ascii view.</param>
		/// <param name="charSize">Character size</param>
		/// <returns>A PointF object with it's ordinate ( x | y) properties.</returns>
		private PointF selPosToScreenCoordinates(int selPos, View view, int charSize)
		{			
			// MouseDown, MouseMove and OnPaint repeat this pixel layout: the address section is
			// AddressBytes times the character width plus its padding, and a hidden section takes
			// no width.
			int addressViewSize = this.addressView_.Visible ? 
									 this.addressView_.AddressBytes * this.charSize_ + this.addressView_.PaddingLeft + this.addressView_.PaddingRight : 0;
		   int hexViewStart = addressViewSize;
		   // The hex width is two characters per byte, plus one ColumnSpacing gap between adjacent
		   // byte groups (bytesPerLine_ / BytesPerColumn - 1 gaps), plus padding. For 16 bytes in
		   // groups of 4, that is 32 characters and 3 gaps.
		   int hexViewSize = this.hexView_.Visible ? CHARACTERS_PER_BYTE * this.bytesPerLine_ * this.charSize_ + 
		                             (this.bytesPerLine_ / this.hexView_.BytesPerColumn - 1) * this.hexView_.ColumnSpacing + this.hexView_.PaddingLeft + 
		                             this.hexView_.PaddingRight : 0;
		   int asciiViewStart = hexViewStart + hexViewSize;
		   
		   int visibleStart = CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_;
		   // The row is the distance from the first visible nibble in whole lines. For example,
		   // with 16 bytes per line, firstLine_ 2 and selPos 100, (100 - 64) / 32 = 1, so y is one
		   // lineHeight_.
		   int y = (selPos - visibleStart) / (CHARACTERS_PER_BYTE * this.bytesPerLine_) * this.lineHeight_;
		   if(view == View.HEX_VIEW)
		   {
				// column is the nibble index within the line, and one ColumnSpacing is added for
				// each completed byte group. Example: with 16 bytes per line, groups of 4,
				// charSize 7, spacing 10 and selPos 42, column is 10 and the offset is 10 * 7 +
				// (10 / 8) * 10 = 80 past the padding.
				int column = selPos % (CHARACTERS_PER_BYTE * this.bytesPerLine_);
		        int x = hexViewStart + this.hexView_.PaddingLeft + column * charSize;
				x += column / (this.hexView_.BytesPerColumn * CHARACTERS_PER_BYTE) * this.hexView_.ColumnSpacing;
		        
		        return new PointF(x, y);
			}
		   
		    int asciiX = asciiViewStart + this.asciiView_.PaddingLeft;
		    // In the text section each byte takes one cell charSize + 1 pixels wide, and both
		    // nibbles of a byte map to the same cell. For example, selPos 42 is byte 21, which is
		    // cell 5 of its line.
		    asciiX += ((selPos / CHARACTERS_PER_BYTE) % this.bytesPerLine_) * (charSize + 1);
		    
		    return new PointF(asciiX, y);
		}
		
		#endregion
		
		#region form event handlers

		/// <summary>
		/// Event handler for key press.
		/// </summary>
		/// <param name="sender">Object firing the event.</param>
		/// <param name="e">Event arguments.</param>
		private void RALBETIAHexEdit_KeyPress(object sender, KeyPressEventArgs e)
		{
			// With no model attached, nothing can be edited.
			if(hexModel_ == null)
				return;
			int dataSize = this.hexModel_.GetSize();
			// Control characters such as backspace and enter are not written; any other character
			// replaces one byte.
			if(this.activeView_ == View.ASCII_VIEW && !char.IsControl(e.KeyChar) && !this.readOnly_)
			{
				// Clearing bit 0 moves the caret back to the first nibble of its byte. For
				// example, caret nibble 7 becomes 6, which is byte 3, so the typed character
				// replaces the whole byte under the caret.
				int selStart = (this.selectionStart_ + this.selectionLength_) & ~1;
				// At the end position, 2 * dataSize, there is no byte to overwrite, so the key is
				// ignored.
				if(selStart < dataSize * CHARACTERS_PER_BYTE)
				{
					this.hexModel_.ChangeData(selStart / CHARACTERS_PER_BYTE, new byte[]{(byte)e.KeyChar});
					ValueChangedArgs vcArg = new ValueChangedArgs(selStart / CHARACTERS_PER_BYTE, e.KeyChar);
					if(this.valueChangedEventHandlers_ != null)
						this.valueChangedEventHandlers_(this, vcArg);
					// The caret moves to the first nibble of the next byte, and any selection is
					// dropped.
					this.selectionStart_ = selStart + CHARACTERS_PER_BYTE;
					this.selectionLength_ = 0;
					
					// The visible range ends at 2 * bytesPerLine_ * (firstLine_ + Height /
					// lineHeight_), and a caret past it scrolls down one line.
					if((this.selectionStart_ + this.selectionLength_) > CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + 
						this.Height / this.lineHeight_ * (CHARACTERS_PER_BYTE * this.bytesPerLine_))
					{
						this.firstLine_ ++;
						// Raising Value also raises ValueChanged, which sets firstLine_ from
						// Value, so both move one line down together while they are in step.
						this.verticalScrollBar.Value += 1;
					}
					
		            if(this.selectionChangedEventHandlers_ != null)
					    this.selectionChangedEventHandlers_(this, new SelectionChangedArgs(this.selectionStart_,
					                                                                       this.selectionLength_));
					this.Refresh();
				}
			}
			else if(this.activeView_ == View.HEX_VIEW && !this.readOnly_)
			{
				// Only 0-9 and a-f or A-F are accepted; any other key is ignored in the hex
				// section.
				if(char.IsDigit(e.KeyChar) || char.ToUpper(e.KeyChar) >= 'A' && char.ToUpper(e.KeyChar) <= 'F')
				{
					if(this.selectionStart_ + this.selectionLength_ < dataSize * CHARACTERS_PER_BYTE)
					{
						// Reads the byte under the caret so the nibble that is not being typed
						// over is kept.
						byte[] oldByte = hexModel_.GetData((this.selectionStart_ + this.selectionLength_) / CHARACTERS_PER_BYTE, 1);
						char newNibble;
						// newNibble holds the digit's value from 0 to 15. For example, 'c' gives
						// 'C' - 'A' + 10 = 12.
						if(char.IsDigit(e.KeyChar))
							newNibble = (char)(e.KeyChar - '0');
						else
							newNibble = (char)(char.ToUpper(e.KeyChar) - 'A' + 10);
						
						char oldNibble = Convert.ToChar(oldByte[0]);
						char newValue;
						// An even caret nibble is the high digit and an odd one is the low digit.
						// Example: with old byte 0x3C, typing 'a' at an even position gives (10 <<
						// 4) | 0xC = 0xAC, and at an odd position gives (0x3C & 0xF0) | 0xA =
						// 0x3A.
						if((this.selectionStart_ + this.selectionLength_) % CHARACTERS_PER_BYTE == 0)
							newValue = (char)((newNibble << 4) | (oldNibble & 0xF));
						else
							newValue = (char)((oldNibble & 0xF0) | (newNibble & 0xF));
						
					    this.hexModel_.ChangeData((this.selectionStart_ + this.selectionLength_) / CHARACTERS_PER_BYTE, new byte[]{ (byte)newValue });
					    ValueChangedArgs vcArgs = new ValueChangedArgs((this.selectionStart_ + this.selectionLength_) / CHARACTERS_PER_BYTE,
					                                                   newValue);
					    if(this.valueChangedEventHandlers_ != null)
					        this.valueChangedEventHandlers_(this, vcArgs);
					    // Advances one nibble, so two hex keys fill one byte and the caret then
					    // stands on the next byte.
					    this.selectionStart_ = this.selectionStart_ + this.selectionLength_ + 1;
						this.selectionLength_ = 0;						
						
						// This uses the same visible-range check as the text edit above, scrolling
						// one line when the caret passes the last whole visible line.
						if((this.selectionStart_ + this.selectionLength_) > CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + 
						this.Height / this.lineHeight_ * (CHARACTERS_PER_BYTE * this.bytesPerLine_))
						{
							this.firstLine_ ++;
							this.verticalScrollBar.Value += 1;
						}
						
				        if(this.selectionChangedEventHandlers_ != null)
						    this.selectionChangedEventHandlers_(this, new SelectionChangedArgs(this.selectionStart_,
						                                                                       this.selectionLength_));
						this.Refresh();
					}// End test for reaching the end of bytes
				}// End test for DIGIT || sym[A, F] 
			}// end HEX_VIEW				
		}
		
		/// <summary>
		/// Event handler for special keys (arrow keys, pageup/down, home, end, etc).
		/// </summary>
		/// <param name="sender">Object firing the event.</param>
		/// <param name="e">Event arguments.</param>
		private void RALBETIAHexEdit_KeyDown(object sender, KeyEventArgs e)
		{
			// Without Shift, any selection collapses to its caret end before the key acts, so a
			// plain arrow continues from where the selection ended.
			if(!e.Shift)
			{
				if(this.selectionLength_ != 0)
					selectionStart_ += this.selectionLength_;
				this.selectionLength_ = 0;
			}
			// With no model, dataSize is 0 and every end-of-data bound below becomes nibble 0.
			int dataSize = this.hexModel_ != null ? this.hexModel_.GetSize(): 0;
			if(e.KeyCode == Keys.Right)
			{
				if(e.Shift) // selection end						
				{
					// Extends the selection end by one nibble in hex, or by two (a whole byte) in
					// the text section, never past 2 * dataSize.
					if(this.selectionStart_ + this.selectionLength_ < dataSize * CHARACTERS_PER_BYTE)										
					{
						this.selectionLength_ ++;
						if(this.activeView_ == View.ASCII_VIEW &&
						   this.selectionStart_ + this.selectionLength_ < dataSize * CHARACTERS_PER_BYTE)
							this.selectionLength_ ++;
					}
				}
				else
				{
					// The caret stops at 2 * dataSize, just after the last byte; the text section
					// takes a second step to move by a whole byte.
					if(this.selectionStart_ < dataSize * CHARACTERS_PER_BYTE)										
					{
						this.selectionStart_ ++;
					}
					if(this.activeView_ == 	View.ASCII_VIEW && this.selectionStart_ < dataSize * CHARACTERS_PER_BYTE)
						this.selectionStart_ ++;		
				}
				
				// Scrolls one line once the caret reaches the first nibble after the visible
				// lines.
				if(this.selectionStart_ + this.selectionLength_ >= CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ +
				   this.Height / this.lineHeight_ * (CHARACTERS_PER_BYTE * this.bytesPerLine_))					
						verticalScrollBar.Value += 1;
			}// end right
			else if(e.KeyCode == Keys.Left) // selection start
			{
				if(e.Shift)
				{
					if(this.selectionStart_ + this.selectionLength_ == 0)						
						return;												
					// Goes through the SelectionLength property, which also repaints. The length
					// may become negative, extending the selection to the left of selectionStart_.
					this.SelectionLength -= 1;
					if(this.activeView_ == View.ASCII_VIEW && this.selectionStart_ + this.selectionLength_ > 0)
						this.selectionLength_ --;
				}
				else
				{
					// The caret never goes below nibble 0; the text section decrements twice to
					// move by a whole byte.
					if(this.selectionStart_ != 0)
						selectionStart_ --;
					if(this.activeView_ == View.ASCII_VIEW && this.selectionStart_ + this.selectionLength_ > 0)
						this.selectionStart_ --;
				}
				// Moving above the first visible nibble scrolls up one line.
				if(this.selectionStart_ + this.selectionLength_ < CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_)
					verticalScrollBar.Value -= 1;
			}// end left
			else if(e.KeyCode == Keys.Up)
			{
				if(e.Shift)
				{
					// A move that would pass nibble 0 is ignored. This return also skips the
					// DataChanged call and the SelectionChanged event at the end of the method.
					if((this.selectionStart_ + this.selectionLength_) - this.bytesPerLine_ * CHARACTERS_PER_BYTE < 0)					
						return;
					this.selectionLength_ -= this.bytesPerLine_ * CHARACTERS_PER_BYTE;
				}
				else
				{
					// The plain Up key likewise does nothing when the caret is on the first line.
					if(this.selectionStart_ - this.bytesPerLine_ * CHARACTERS_PER_BYTE < 0)
						return;
					this.selectionStart_ -= this.bytesPerLine_ * CHARACTERS_PER_BYTE;
				}
				if(this.selectionStart_ + this.selectionLength_ < CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_)
					verticalScrollBar.Value -= 1;
			}//end up
			else if(e.KeyCode == Keys.Down)
			{
				if(e.Shift)
				{
					// Adds one line (2 * bytesPerLine_ nibbles) and clamps the selection end to 2
					// * dataSize.
					this.selectionLength_ += bytesPerLine_ * CHARACTERS_PER_BYTE;
					if(this.selectionStart_ + this.selectionLength_ > CHARACTERS_PER_BYTE * dataSize)
					{
						this.selectionLength_ = CHARACTERS_PER_BYTE * dataSize - this.selectionStart_;														
					}					
					if(this.selectionStart_ + this.selectionLength_ > this.firstLine_ * (CHARACTERS_PER_BYTE * this.bytesPerLine_) + 
					   this.Height / this.lineHeight_ * (CHARACTERS_PER_BYTE * this.bytesPerLine_))
							verticalScrollBar.Value += 1;
				}
				else
				{
					// Example: with 16 bytes per line and a 100-byte model, caret 190 + 32 = 222
					// is clamped to 200.
					this.selectionStart_ += this.bytesPerLine_ * CHARACTERS_PER_BYTE;
					if(this.selectionStart_ > CHARACTERS_PER_BYTE * dataSize)
					{
						this.selectionStart_ = CHARACTERS_PER_BYTE * dataSize;						
					}
					if(this.selectionStart_ >= this.firstLine_ * (CHARACTERS_PER_BYTE * this.bytesPerLine_) + 
					   this.Height / this.lineHeight_ * (CHARACTERS_PER_BYTE * this.bytesPerLine_))					
						verticalScrollBar.Value += 1;
				}
			}//end down
			else if(e.KeyCode == Keys.PageDown)
			{
				if(e.Shift) // selection end						
				{
					// A page is LargeChange lines, and the selection end is clamped to the end of
					// the data.
					this.selectionLength_ += this.verticalScrollBar.LargeChange * this.bytesPerLine_ * CHARACTERS_PER_BYTE; 
					if(this.selectionStart_ + this.selectionLength_ > CHARACTERS_PER_BYTE * dataSize)										
						this.selectionLength_ = CHARACTERS_PER_BYTE * dataSize - this.selectionStart_;											
					// A scroll bar can reach at most Maximum - LargeChange + 1, so a page that
					// would go past that limit lands on it instead.
					if(verticalScrollBar.Value + verticalScrollBar.LargeChange > verticalScrollBar.Maximum - verticalScrollBar.LargeChange)
						verticalScrollBar.Value = verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1;
					else verticalScrollBar.Value += verticalScrollBar.LargeChange;
				}
				else
				{
					this.selectionStart_ += verticalScrollBar.LargeChange * bytesPerLine_ * CHARACTERS_PER_BYTE;
					if( this.selectionStart_ > CHARACTERS_PER_BYTE * dataSize)
					{
						this.selectionStart_ = CHARACTERS_PER_BYTE * dataSize;						
					}
					if(verticalScrollBar.Value + verticalScrollBar.LargeChange > verticalScrollBar.Maximum - verticalScrollBar.LargeChange)
						verticalScrollBar.Value = verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1;
					else verticalScrollBar.Value += verticalScrollBar.LargeChange;
				}
			}// end pagedown
			else if(e.KeyCode == Keys.PageUp)
			{
				if(e.Shift)
				{
					// When a page up would go before nibble 0, the selection end is clamped to
					// nibble 0.
					if(this.selectionStart_ + this.selectionLength_ - verticalScrollBar.LargeChange * bytesPerLine_ * CHARACTERS_PER_BYTE< 0)
					{
						this.selectionLength_ -= this.verticalScrollBar.LargeChange * this.bytesPerLine_ * CHARACTERS_PER_BYTE;
						if(this.selectionStart_ + this.selectionLength_ < 0)
							this.selectionLength_ = -this.selectionStart_;
					}
					else 
						this.selectionLength_ -= this.verticalScrollBar.LargeChange * this.bytesPerLine_ * CHARACTERS_PER_BYTE; 											
				}
				else
				{
					// The caret clamps to nibble 0 when a page would pass it.
					if(this.selectionStart_ - this.verticalScrollBar.LargeChange * this.bytesPerLine_ * CHARACTERS_PER_BYTE< 0)
						this.selectionStart_ = 0;
					else
						this.selectionStart_ -= this.verticalScrollBar.LargeChange * this.bytesPerLine_ * CHARACTERS_PER_BYTE;
				}
				// The scroll position clamps at 0 in the same way.
				if(verticalScrollBar.Value - verticalScrollBar.LargeChange < 0)
					verticalScrollBar.Value = 0;
				else verticalScrollBar.Value -= verticalScrollBar.LargeChange;
			}// end pageup
			else if(e.KeyCode == Keys.Tab)
			{
				// Tab moves to the text section only if it is visible; otherwise it returns to the
				// hex section if that is visible. If neither condition holds, the active section
				// stays as it was.
				if(this.activeView_ == View.HEX_VIEW && this.asciiView_.Visible)
					this.activeView_ = View.ASCII_VIEW;
				else
					if(this.hexView_.Visible)
					this.activeView_ = View.HEX_VIEW;
			}
			// An empty DataChangedArguments restarts the caret blink and recomputes the scroll
			// range after each handled key.
			DataChanged(new DataChangedArguments());
            if (this.selectionChangedEventHandlers_ != null)
                this.selectionChangedEventHandlers_(this, new SelectionChangedArgs(this.selectionStart_,
                                                                                   this.selectionLength_));
			this.Refresh();
		}
		
		/// <summary>
		/// Event handler for mouse down.
		/// </summary>
		/// <param name="sender">Object firing the event.</param>
		/// <param name="e">Event arguments.</param>
		private void RALBETIAHexEdit_MouseDown(object sender, MouseEventArgs e)
		{		

			// Uses the same section widths as OnPaint and selPosToScreenCoordinates; they depend
			// on charSize_ from the last paint.
			int addressViewSize = this.addressView_.Visible ? 
									 this.addressView_.AddressBytes * this.charSize_ + this.addressView_.PaddingLeft + this.addressView_.PaddingRight : 0;
			int hexViewStart = addressViewSize;
			
			int hexViewSize = this.hexView_.Visible ? CHARACTERS_PER_BYTE * this.bytesPerLine_ * this.charSize_ + 
		                             (this.bytesPerLine_ / this.hexView_.BytesPerColumn - 1) * this.hexView_.ColumnSpacing + this.hexView_.PaddingLeft + 
		                             this.hexView_.PaddingRight : 0;
		    int asciiViewStart = hexViewStart + hexViewSize;
					
			if(e.Button == MouseButtons.Left)
			{				
				// Clicks from the start of the hex section up to and including the text section
				// boundary count as hex.
				if(e.X >= hexViewStart && e.X <= asciiViewStart && this.hexView_.Visible)
				{
					this.activeView_ = View.HEX_VIEW;
					// columnWidth is one byte group plus its trailing gap. Example: charSize_ 7,
					// groups of 4 bytes and spacing 10 give 66. A point 80 pixels into the section
					// is group 1 with remainder 14, which is nibble 2, so the offset is 1 * 8 + 2
					// = 10 nibbles into the line.
					int columnWidth = charSize_ * CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn + this.hexView_.ColumnSpacing;
					int xInHexView = e.X - hexViewStart - this.hexView_.PaddingLeft;
					int column = xInHexView / columnWidth;
					int nibble = (xInHexView - column * columnWidth) / charSize_;
					// A click in the left padding yields a negative nibble, which is raised to 0.
					// A click in the gap after a group is capped at 2 * BytesPerColumn, which is
					// the first nibble of the next group.
					if(nibble < 0)
						nibble = 0;
					if(nibble > CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn)
						nibble = CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn;
					int offset = column * CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn + nibble;
					// Adds the first visible nibble and the clicked row. For example, with
					// firstLine_ 2, the second row on screen and 16 bytes per line, the result is
					// 64 + 32 + 10 = 106.
					selectionStart_ = CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + e.Y / this.lineHeight_ * CHARACTERS_PER_BYTE * this.bytesPerLine_ +
					                  offset;
				}
				else if(e.X >= asciiViewStart && this.asciiView_.Visible)
				{
					this.activeView_ = View.ASCII_VIEW;
					// A click in the text section selects the first nibble of the byte whose
					// charSize_ + 1 wide cell contains the point.
					selectionStart_ = CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + e.Y / this.lineHeight_ * CHARACTERS_PER_BYTE * this.bytesPerLine_ + 
					                  CHARACTERS_PER_BYTE * ((e.X - asciiViewStart - asciiView_.PaddingLeft) / (this.charSize_ + 1));
				}
				int dataSize = hexModel_ != null ? this.hexModel_.GetSize() : 0;
					
				// Positions beyond the data, such as a click below the last line, are clamped to 2
				// * dataSize.
				if(this.selectionStart_ < 0)   // Selection boundary check
				    this.selectionStart_ = 0;
			    if(this.selectionStart_ > CHARACTERS_PER_BYTE * dataSize)
				    this.selectionStart_ = CHARACTERS_PER_BYTE * dataSize;
			    // A left click always starts a new, empty selection at the caret, which MouseMove
			    // then extends.
			    this.selectionLength_ = 0;
			    
	            if(this.selectionChangedEventHandlers_ != null)
			        this.selectionChangedEventHandlers_(this, new SelectionChangedArgs(this.selectionStart_,
			                                                                           this.selectionLength_));
				this.Refresh();
			}
		}

		/// <summary>
		/// Event handler for mouse move.
		/// </summary>
		/// <param name="sender">Object firing the event.</param>
		/// <param name="e">Event arguments.</param>
		private void RALBETIAHexEdit_MouseMove(object sender, MouseEventArgs e)
		{			
			int addressViewSize = addressView_.Visible ? 
									 addressView_.AddressBytes * this.charSize_ + addressView_.PaddingLeft + addressView_.PaddingRight : 0;
			int hexViewStart = addressViewSize;
			int hexViewSize = hexView_.Visible ? CHARACTERS_PER_BYTE * this.bytesPerLine_ * this.charSize_ + 
		                             (this.bytesPerLine_ / this.hexView_.BytesPerColumn - 1) * this.hexView_.ColumnSpacing + this.hexView_.PaddingLeft + 
		                             this.hexView_.PaddingRight : 0;
		    int asciiViewStart = hexViewStart + hexViewSize;
			// The text section is one charSize_ + 1 cell per byte plus its padding.
			int asciiViewSize = this.asciiView_.Visible ? this.bytesPerLine_ * (this.charSize_ + 1) + this.asciiView_.PaddingLeft + this.asciiView_.PaddingRight : 0;
			// Moves outside the sections horizontally are ignored entirely, including the
			// scrolling below.
			if(e.X < hexViewStart || e.X > asciiViewStart + asciiViewSize + asciiView_.PaddingLeft)
				return;
			// Clamping to the control's bounds means a drag outside it still maps to the top or
			// bottom visible row.
			int adjustedY = e.Y < 0 ? 0 : e.Y > this.Height ? this.Height : e.Y;
			int adjustedX = e.X < 0 ? 0 : e.X > this.Width ? this.Width : e.X;
			// While lines remain above, each move event with the pointer above the control scrolls
			// up one line, whatever the button state.
			if(e.Y < 0 && this.firstLine_ != 0)
			{
				this.firstLine_ --;
				verticalScrollBar.Value -= 1;
			}			
			if(e.Button == MouseButtons.Left)
			{
				int selEnd = 0; 
				if(adjustedX >= hexViewStart &&
				   adjustedX <= asciiViewStart && this.hexView_.Visible)
				{
					this.activeView_ = View.HEX_VIEW;
					int columnWidth = charSize_ * CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn + this.hexView_.ColumnSpacing;
					int xInHexView = adjustedX - hexViewStart - this.hexView_.PaddingLeft;
					int column = xInHexView / columnWidth;
					int nibble = (xInHexView - column * columnWidth) / charSize_;
					if(nibble < 0)
						nibble = 0;
					if(nibble > CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn)
						nibble = CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn;
					int offset = column * CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn + nibble;
					selEnd = CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + adjustedY / this.lineHeight_ * CHARACTERS_PER_BYTE * this.bytesPerLine_ +
					                  offset;
		        }
				else if(adjustedX >= asciiViewStart &&  this.asciiView_.Visible)
				{
					this.activeView_ = View.ASCII_VIEW;
					selEnd = CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + adjustedY / this.lineHeight_ * CHARACTERS_PER_BYTE * this.bytesPerLine_ + 
					         CHARACTERS_PER_BYTE * ((adjustedX - asciiViewStart - asciiView_.PaddingLeft) / (this.charSize_ + 1));
				}
				int dataSize = hexModel_ != null ? this.hexModel_.GetSize() : 0;
				
				if(selEnd < 0)   // Selection boundary check
				    selEnd = 0;
			    if(selEnd > CHARACTERS_PER_BYTE * dataSize)
				    selEnd = CHARACTERS_PER_BYTE * dataSize;			    
			    // The length is measured from the fixed start to the pointer, so dragging left
			    // gives a negative length.
			    this.selectionLength_ = selEnd - this.selectionStart_;
			    if(this.selectionStart_ + this.selectionLength_ < 0)
			    	this.selectionLength_ = -this.selectionStart_;
			    // A selection end at or past the last whole visible line scrolls down one line per
			    // move event; an end above the first visible nibble scrolls up, unless the view is
			    // already at the top.
			    if(this.selectionStart_ + this.selectionLength_ >= CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + 
			       CHARACTERS_PER_BYTE * (this.Height / this.lineHeight_)  * this.bytesPerLine_)
			    {
			    	this.firstLine_ ++;
			    	verticalScrollBar.Value += 1;
			    }
			    else
			    	if(this.selectionStart_ + this.selectionLength_ < CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ &&
			    	   this.firstLine_ != 0)
				    {
						this.firstLine_ --;
				    	verticalScrollBar.Value -= 1;
				    }
			
	            if(this.selectionChangedEventHandlers_ != null)
			        this.selectionChangedEventHandlers_(this, new SelectionChangedArgs(this.selectionStart_,
			                                                                           this.selectionLength_));
				this.Refresh();
			}// End test for Left Button is Pressed
		}
		#endregion
		
		#region on input
		
		/// <summary>
		/// Checks if a key is or part of an input key.
		/// </summary>
		/// <param name="keyData">Pressed key.</param>
		protected override bool IsInputKey(Keys keyData)
		{
			// Returning true for these keys, with or without Shift, makes them reach KeyDown
			// instead of being used to move focus to another control.
			switch(keyData)
			{
				case Keys.Tab:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
				case Keys.PageUp | Keys.Shift:
				case Keys.PageDown | Keys.Shift:
				case Keys.Left | Keys.Shift:
				case Keys.Up | Keys.Shift:
				case Keys.Right | Keys.Shift:
				case Keys.Down | Keys.Shift:
					return true;
				default:
					return base.IsInputKey(keyData);
			}
		}
		#endregion
		#region on paint
		
		/// <summary>
		/// Repaints the the control.
		/// </summary>
		/// <param name="args">Paint event arguments</param>
		protected override void OnPaint(PaintEventArgs args)
		{
			base.OnPaint(args);
			// Load slice of the memory region we are going to paint
			byte[] data = null;
			// Fetches the visible lines plus one for the partly shown bottom line. For example, a
			// 150-pixel control with 16-pixel lines asks for (9 + 1) * 16 = 160 bytes starting at
			// byte firstLine_ * 16.
			if(hexModel_ != null)
				data = hexModel_.GetData(this.firstLine_ * bytesPerLine_, (this.Height / this.lineHeight_ + 1) * bytesPerLine_);
			// With no model, an empty array lets the loops below draw only the background.
			if(data == null)
				data = new byte[0];
			
			// Calculate the format of the memory address based on the properties
			string addressFormat = null;
			// Fill the size of memory address according to the size
			// declared on addressView_
			if(this.addressView_.NumberFormat == NumberFormatOptions.HEXADECIMAL)
			{
				// Builds a format string such as "{0:X8}" for 8 address digits, so addresses are
				// zero-padded to AddressBytes digits in the chosen case.
				addressFormat = string.Format( addressView_.Case == CaseOptions.UPPER_CASE ? "{{0:X{0}}}" : "{{0:x{0}}}",
				                              addressView_.AddressBytes);
			}
		    else
				{
					// The decimal form, for example "{0:d8}", also zero-pads to AddressBytes
					// digits.
					addressFormat = string.Format("{{0:d{0}}}", addressView_.AddressBytes);
				}
		    
            // The width of "00" minus the width of "0" is the advance of one character without
            // measuring overhead. This is the only place charSize_ is set, and the input handlers
            // reuse it.
            SizeF oneSize = args.Graphics.MeasureString("0", this.font_, 0, StringFormat.GenericTypographic);
            SizeF twoSize = args.Graphics.MeasureString("00", this.font_, 0, StringFormat.GenericTypographic);
            this.charSize_ = (int)(twoSize.Width - oneSize.Width);
            
            // Draw background
            int addressViewStart = 0;
            // The address section starts at 0, the hex section follows it, and the text section
            // follows the hex section.
            int hexViewStart = this.addressView_.Visible ? 
									this.addressView_.AddressBytes * this.charSize_ + this.addressView_.PaddingLeft + this.addressView_.PaddingRight : 0;
			int hexViewSize = this.hexView_.Visible ? CHARACTERS_PER_BYTE * this.bytesPerLine_ * this.charSize_ + 
		                              (this.bytesPerLine_ / this.hexView_.BytesPerColumn - 1) * this.hexView_.ColumnSpacing + this.hexView_.PaddingLeft + 
		                               this.hexView_.PaddingRight : 0;
		    int asciiViewStart = hexViewStart + hexViewSize;
			
			if(this.addressView_.Visible)
			    using(Brush backgroundBrush = new SolidBrush(this.addressView_.BackgroundColor))
			        args.Graphics.FillRectangle(backgroundBrush, 
			                                    addressViewStart, 0, hexViewStart, this.Height);
			if(this.hexView_.Visible)
			    using(Brush backgroundBrush = new SolidBrush(this.hexView_.BackgroundColor))
			        args.Graphics.FillRectangle(backgroundBrush, hexViewStart,
			                                    0 , hexViewSize, this.Height);
			// The text background is filled across the rest of the width whether or not that
			// section is visible.
			using(Brush backgroundBrush = new SolidBrush(this.asciiView_.BackgroundColor))
			    args.Graphics.FillRectangle(backgroundBrush, asciiViewStart, 0, 
			                                this.Width, this.Height);
			                                      
			// Black separator lines are drawn only between two visible neighbouring sections.
			if(this.addressView_.Visible && this.hexView_.Visible)
			    args.Graphics.DrawLine(Pens.Black, hexViewStart, 0, hexViewStart, this.Height);
			if(this.hexView_.Visible && this.asciiView_.Visible)
			    args.Graphics.DrawLine(Pens.Black, asciiViewStart, 0, asciiViewStart, this.Height);
			
			// Draw the highlight background for the selection
			int selLength = this.selectionLength_ < 0 ? -this.selectionLength_ : this.selectionLength_;
			// Normalises a backward selection: start 10 with length -4 becomes start 6 with length
			// 4.
			int selStart = this.selectionLength_ < 0 ? this.selectionStart_ + this.selectionLength_ : this.selectionStart_;
			Brush hexBrush = new SolidBrush(this.hexView_.HighlightColor);
			Brush asciiBrush = new SolidBrush(this.asciiView_.HighlightColor);
			if(selStart + selLength >= CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_  ||
			   selStart + selLength <= CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + CHARACTERS_PER_BYTE * this.bytesPerLine_ *
			   this.Height / this.lineHeight_)
			{
			    // Drops the part of the selection that lies above the first visible nibble.
			    if(selStart < CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_)
			    {
				    selLength -= CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ - selStart;
				    selStart = CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_;
			    }
			    // A long selection is cut to 2 * bytesPerLine_ * (visible lines + 1) nibbles,
			    // which is enough to reach the partly shown bottom line.
			    if(selLength > CHARACTERS_PER_BYTE * this.firstLine_ * this.bytesPerLine_ + CHARACTERS_PER_BYTE * this.bytesPerLine_ * this.Height / this.lineHeight_)
			    	selLength = CHARACTERS_PER_BYTE * this.bytesPerLine_ * ((this.Height / this.lineHeight_) + 1);
			    // Each selected nibble fills one hex character cell and its byte's text cell, so
			    // each byte's text cell is filled twice.
			    for(int i = 0; i < selLength; i ++)
			    {
				    // When a nibble starts a new byte group inside a line, the gap before it is
				    // filled as well, so a selection across groups is drawn without breaks. Gaps
				    // at line starts are skipped.
				    if(i != 0 && (selStart + i) % (CHARACTERS_PER_BYTE * this.bytesPerLine_) != 0 && (selStart + i) % (CHARACTERS_PER_BYTE * this.bytesPerLine_) %
				       (CHARACTERS_PER_BYTE * this.hexView_.BytesPerColumn) == 0 && this.hexView_.Visible)
				    {
				    	PointF prevPoint = selPosToScreenCoordinates(selStart + i - 1, View.HEX_VIEW, this.charSize_);
				    	args.Graphics.FillRectangle(hexBrush, prevPoint.X + this.charSize_, prevPoint.Y,
				    	                            this.hexView_.ColumnSpacing, this.font_.Height);
			    	}
				    if(this.hexView_.Visible)
				    {
					    // The hex cell is one character wide and one font height tall, placed with
					    // the same math the caret uses.
					    PointF hexPoint = selPosToScreenCoordinates(selStart + i, View.HEX_VIEW, this.charSize_);
				    	args.Graphics.FillRectangle(hexBrush, hexPoint.X, hexPoint.Y, this.charSize_, this.font_.Height);
				    }
				    if(this.asciiView_.Visible)
				    {
				    	PointF asciiPoint = selPosToScreenCoordinates(selStart + i, View.ASCII_VIEW, this.charSize_);
					    args.Graphics.FillRectangle(asciiBrush, asciiPoint.X, asciiPoint.Y, this.charSize_ + 1,
					                                this.font_.Height);
				    }
			    }
			}
			// The highlight brushes are disposed right after use; the text brushes below are
			// created fresh for each paint.
			hexBrush.Dispose();
			asciiBrush.Dispose();
			// Draw User Data
			PointF startHexPoint = new PointF(this.addressView_.PaddingLeft, 0);
			PointF startTextPoint = new PointF(0, 0);
			
		    Brush firstColorBrush = new SolidBrush(this.hexView_.FontColor);
			Brush secondColorBrush = new SolidBrush(this.hexView_.FontColor2);			
			Brush addressBrush = new SolidBrush(this.addressView_.FontColor);
			Brush textBrush = new SolidBrush(this.asciiView_.FontColor);
			// The loop draws the lines that hold data, down to the partly visible line at the
			// bottom of the control.
			for(int i = 0; i < data.Length && (i < this.Height / this.lineHeight_ * bytesPerLine_ || startHexPoint.Y <= this.Height) ; i+= this.BytesPerLine)
			{
					
				// The address is the absolute byte offset of the line, firstLine_ * bytesPerLine_
				// + i, drawn at the address section's left padding.
				if(this.addressView_.Visible)
				    args.Graphics.DrawString(string.Format(addressFormat, this.firstLine_ * bytesPerLine_ + i), font_,
				                         addressBrush, startHexPoint, StringFormat.GenericTypographic);
				// The hex and text pens restart at their section's left edge on every line.
				startHexPoint.X = hexViewStart + this.hexView_.PaddingLeft;
				startTextPoint.X = asciiViewStart + asciiView_.PaddingLeft;
				
				for(int j = 0; j < BytesPerLine && i + j < data.Length; j++)
				{
					if(this.hexView_.Visible)
					{
					    Brush diffColorBrush = null;
					    // Byte groups alternate colours: even-numbered groups use FontColor and
					    // odd-numbered groups use FontColor2.
					    if(j / this.hexView_.BytesPerColumn != 0 && (j / this.hexView_.BytesPerColumn) % 2 == 1)					
						    diffColorBrush = secondColorBrush;
					    else					
						    diffColorBrush = firstColorBrush;
					    // A ColumnSpacing gap is added before each group after the first, matching
					    // the hit-test and selection layout.
					    if(j != 0 && j % this.hexView_.BytesPerColumn == 0)					
						    startHexPoint.X += this.hexView_.ColumnSpacing;
					    if(this.hexView_.Case == CaseOptions.UPPER_CASE)					
						    args.Graphics.DrawString(string.Format("{0:X2}", data[i + j]), font_, diffColorBrush,
						                             startHexPoint, StringFormat.GenericTypographic);
					    else
						    args.Graphics.DrawString(string.Format("{0:x2}", data[i + j]), font_, diffColorBrush,
						                             startHexPoint, StringFormat.GenericTypographic);
					    startHexPoint.X += this.charSize_ * CHARACTERS_PER_BYTE;
				    }
				    
				    if(this.asciiView_.Visible)
				    {
					    // Control bytes are printed as a dot, so each byte in the grid keeps
					    // exactly one glyph.
					    if(!char.IsControl((char) data[i + j]))					
						    args.Graphics.DrawString(new string((char) data[i + j], 1), font_, textBrush, startTextPoint,
						                             StringFormat.GenericTypographic);
					    else					
						    args.Graphics.DrawString(".", font_, textBrush, startTextPoint, StringFormat.GenericTypographic);
					    // Text cells are charSize_ + 1 wide, the same width that the mouse and
					    // selection code assume.
					    startTextPoint.X += this.charSize_ + 1;
				    }
				}
				// Resets X to the address padding, where the next line's address is drawn.
				startHexPoint.X = this.addressView_.PaddingLeft;
                startHexPoint.Y += this.lineHeight_;
				startTextPoint.Y += this.lineHeight_;
	        }
			firstColorBrush.Dispose();
			secondColorBrush.Dispose();
			addressBrush.Dispose();
			textBrush.Dispose();
			
			// The caret is drawn only in the visible blink phase while the control is enabled and
			// focused, at the caret nibble selectionStart_ + selectionLength_ in the active
			// section.
			if(this.caretVisible_ && this.Enabled && this.Focused)
			{
				if(this.activeView_ == View.HEX_VIEW)
				{
				    PointF hexCoordinates = this.selPosToScreenCoordinates(
				                                        this.selectionStart_ + this.selectionLength_, View.HEX_VIEW, this.charSize_);
				    // The -6 offset places the bitmap's line, which sits at x = 5, one pixel
				    // before the cell.
				    args.Graphics.DrawImage(this.caret_, hexCoordinates.X - 6, hexCoordinates.Y);
				    return;
			    }
				PointF ascCoordinates = this.selPosToScreenCoordinates( this.selectionStart_ + this.selectionLength_, 
				                                                        View.ASCII_VIEW, this.charSize_);
				args.Graphics.DrawImage(this.caret_, ascCoordinates.X - 6, ascCoordinates.Y);
		    }
		}
		#endregion
		#region vertical scroll event
		/// <summary>
		/// Event handler for change in the value of the scrollbar.
		/// </summary>
		/// <param name="sender">Object firing the event.</param>
		/// <param name="e">Event arguments.</param>
		void verticalScrollBar_ValueChanged(object sender, System.EventArgs e)
		{
            // The scroll bar is the source of firstLine_: each Value change, whether from the bar
            // or from code, resets the top line and repaints.
            this.firstLine_ = this.verticalScrollBar.Value;
			this.Refresh();
		}
		#endregion

		#region enums
	
		/// <summary>
		/// Active view.
		/// </summary>
		public enum View
		{
			/// <summary>
			/// HEX_VIEW is the section that accepts hex digits and steps by nibbles; ASCII_VIEW
			/// accepts characters and steps by whole bytes.
			/// </summary>
			HEX_VIEW = 0x01,
			ASCII_VIEW = 0x02
		}
		#endregion

		#region component designer generated code
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// components owns caretTimer, which InitializeComponent creates with it, so
					// disposing components also releases the timer.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Creates the scroll bar and a caret timer that is enabled with a 600 ms interval, so
		/// blinking starts at once. Also connects the mouse, key, size and scroll handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.verticalScrollBar = new System.Windows.Forms.VScrollBar();
			this.caretTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// verticalScrollBar
			// 
			this.verticalScrollBar.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.verticalScrollBar.Location = new System.Drawing.Point(134, 0);
			this.verticalScrollBar.Name = "verticalScrollBar";
			this.verticalScrollBar.Size = new System.Drawing.Size(16, 150);
			this.verticalScrollBar.TabIndex = 0;
			this.verticalScrollBar.ValueChanged += new System.EventHandler(this.verticalScrollBar_ValueChanged);
			// 
			// caretTimer
			// 
			this.caretTimer.Enabled = true;
			this.caretTimer.Interval = 600;
			this.caretTimer.Tick += new System.EventHandler(this.caretTimer_Tick);
			// 
			// RALBETIAHexEdit
			// 
			this.Controls.Add(this.verticalScrollBar);
			this.DoubleBuffered = true;
			this.Name = "RALBETIAHexEdit";
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RALBETIAHexEdit_MouseMove);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.RALBETIAHexEdit_KeyPress);
			this.SizeChanged += new System.EventHandler(this.RALBETIAHexEdit_SizeChanged);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RALBETIAHexEdit_MouseDown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RALBETIAHexEdit_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion	
		
		#region components
		/// <summary>
		/// Its Value is the top line index, and its Maximum is the last line index, derived from
		/// the model size.
		/// </summary>
		private System.Windows.Forms.VScrollBar verticalScrollBar;	
		/// <summary>
		/// Ticks every 600 ms to toggle caretVisible_; DataChanged stops and restarts it.
		/// </summary>
		private System.Windows.Forms.Timer caretTimer;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion
	}
}
