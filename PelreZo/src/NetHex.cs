/*
 * Draws a hex editor control with up to three columns (addresses, hex digits and ASCII text) and
 * turns keyboard and mouse input into caret movement, selection and byte edits on an IHexModel.
 * Positions are counted in nibbles, two per byte. selectionStart_ plus selectionLength_ is the
 * caret, and the length goes negative when the selection runs backwards. firstLine_ is the top
 * visible line and follows the vertical scroll bar through its ValueChanged handler, so the
 * handlers scroll by changing the scroll bar's Value. OnPaint measures the character width into
 * charSize_ and lays out the columns; the mouse handlers and selPosToScreenCoordinates repeat the
 * same width arithmetic, so all of them must change together.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PelreZo
{
    /// <summary>
    /// A hex editor component
    /// </summary>
    public partial class NetHex : UserControl
    {
        /// <summary>
        /// Creates a new NetHex control.
        /// </summary>
        public NetHex()
        {
            // Creates the scroll bar and the caret timer; updateScrollBar below reads and writes
            // the scroll bar, so this call has to come first.
            InitializeComponent();
            // Font returns the fixed font_ field, which its initializer has already set by now, so
            // the caret bitmap matches the text height.
            initializeCaret(Font.Height);
            // Rows are two pixels taller than the font. This value must be set before
            // updateScrollBar, which divides the control height by it.
            lineHeight_ = Font.Height + 2;
            // All drawing is done in OnPaint with double buffering, so the text, highlight and
            // caret are painted in one pass without flicker.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            updateScrollBar();
            // hexModel_ already holds the default ChunkHexModel from its field initializer, so the
            // first model's changes reach this control without going through the HexModel setter.
            hexModel_.DataChanged += new EventHandler<DataChangedEventArgs>(hexModel__DataChanged);
            // The three views are set through their property setters, so each setter repaints and
            // raises its change event during construction.
            HexView = new HexView();
            AddressView = new AddressView();
            AsciiView = new AsciiView();
            updateAddressViewHandlers();
            updateHexViewHandlers();
            updateAsciiViewHandlers();
        }

        /// <summary>
        /// Sets or gets the part of the control that has the input focus.
        /// </summary>
        [DefaultValue(View.HexView), Category("NetHex"), Description("Part of the control that has the input focus.")]
        public View ActiveView
        {
            get
            {
                return activeView_;
            }
            set
            {
                // No range check is done here. Repainting moves the caret into the newly active
                // column.
                activeView_ = value;
                Refresh();
                if (activeViewChanged_ != null)
                {
                    activeViewChanged_(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Specifies the number of bytes shown in each line of the Hex and Ascii views.
        /// </summary>
        [DefaultValue(16), Category("NetHex"), Description("Number of bytes shown in each line.")]
        public int BytesPerLine
        {
            get
            {
                return bytesPerLine_;
            }
            set
            {
                // BytesPerLine is a divisor in updateScrollBar, in the layout arithmetic and in
                // every nibble-to-row conversion, so zero or a negative value is rejected before
                // anything is stored.
                if (value <= 0)
                    throw new ArgumentException("BytesPerLine must be > 0");

                bytesPerLine_ = value;
                // The line length changes the scroll range, which clamps the first line.
                updateScrollBar();
                Refresh();
                if (bytesPerLineChanged_ != null)
                {
                    bytesPerLineChanged_(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Holds the data displayed by the control.
        /// </summary>
        [Category("NetHex"), Description("Model that holds the data the control displays.")]
        public IHexModel HexModel
        {
            get
            {
                return hexModel_;
            }
            set
            {
                // Every later use dereferences hexModel_ without a check, so the setter refuses
                // null.
                if (value == null) 
                    throw new ArgumentNullException("HexModel can't be null");

                // The previous model drops its subscription, so only the new model refreshes this
                // control.
                hexModel_.DataChanged -= new EventHandler<DataChangedEventArgs>(hexModel__DataChanged);
                hexModel_ = value;
                // The scroll range is recalculated from the new model's Size before the repaint.
                updateScrollBar();
                hexModel_.DataChanged += new EventHandler<DataChangedEventArgs>(hexModel__DataChanged);
                Refresh();
                if (hexModelChanged_ != null)
                {
                    hexModelChanged_(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Specifies wheter the user can change the data or not.
        /// </summary>
        [DefaultValue(false), Category("NetHex"), Description("Specifies if the user can modifiy the data.")]
        public bool ReadOnly
        {
            get
            {
                return readOnly_;
            }
            set
            {
                // Only NetHex_KeyPress reads this flag. Caret movement and selection in
                // NetHex_KeyDown and in the mouse handlers still work while the control is
                // read-only.
                readOnly_ = value;
                Refresh();
                if (readOnlyChanged_ != null)
                {
                    readOnlyChanged_(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Specifies the number of nibbles that are currently selected.
        /// </summary>
        [DefaultValue(0), Category("NetHex"), Description("Number of nibbles currently selected.")]
        public int SelectionLength
        {
            get
            {
                return selectionLength_;
            }
            set
            {
                // Any value is accepted. A negative length means the caret, at SelectionStart +
                // SelectionLength, sits before the anchor; OnPaint turns this back into a forward
                // range before highlighting.
                selectionLength_ = value;
                Refresh();
                if (selectionChanged_ != null)
                {
                    selectionChanged_(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Specifies the first nibble that is selected.
        /// </summary>
        [DefaultValue(0), Category("NetHex"), Description("First selected nibble.")]
        public int SelectionStart
        {
            get
            {
                return selectionStart_;
            }
            set
            {
                // Only the lower bound is checked here. The keyboard and mouse handlers clamp
                // their own positions to 2 * HexModel.Size.
                if (value < 0)
                {
                    throw new ArgumentException("Value of SelectionStart must be >= 0");
                }
                selectionStart_ = value;
                Refresh();
                if (selectionChanged_ != null)
                {
                    selectionChanged_(this, new EventArgs());
                }
            }
        }


        /// <summary>
        /// Gets or sets the HexView object.
        /// </summary>
        [Category("NetHex"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HexView HexView
        {
            get
            {
                return hexView_;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("HexView can't be null");

                // Handlers attached to the replaced view are left in place; RefreshHandler ignores
                // the events of a view that this control no longer shows.
                hexView_ = value;
                // Subscribes RefreshHandler to the new view's change events, so later edits of its
                // colors, padding or layout repaint the control.
                updateHexViewHandlers();
                Refresh();
                if (hexViewChanged_ != null)
                {
                    hexViewChanged_(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets or sets the AddressView object.
        /// </summary>
        [Category("NetHex"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AddressView AddressView
        {
            get
            {
                return addressView_;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("AddressView can't be null");

                addressView_ = value;
                updateAddressViewHandlers();
                Refresh();
                if (addressViewChanged_ != null)
                {
                    addressViewChanged_(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets or sets the AsciiView object.
        /// </summary>
        [Category("NetHex"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AsciiView AsciiView
        {
            get
            {
                return asciiView_;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("AsciiView can't be null");

                asciiView_ = value;
                updateAsciiViewHandlers();
                Refresh();
                if (asciiViewChanged_ != null)
                {
                    asciiViewChanged_(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Disabled Property.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            // The getter always returns White and the setter does nothing. The visible colors come
            // from each view's BackgroundColor and FontColor.
            get { return Color.White; }
            set
            {
            }
        }

        /// <summary>
        /// Disabled Property.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override Image BackgroundImage
        {
            get { return null; }
            set
            {
            }
        }

        /// <summary>
        /// Disabled Property.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override ImageLayout BackgroundImageLayout
        {
            get { return ImageLayout.None; }
            set
            {
            }
        }

        /// <summary>
        /// Disabled Property.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override Font Font
        {
            // The getter always returns font_ and the setter ignores its value. Layout, character
            // measuring and the caret height all depend on this single font.
            get { return font_; }
            set
            {
            }
        }

        /// <summary>
        /// Disabled Property.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override Color ForeColor
        {
            get { return Color.White; }
            set
            {
            }
        }

        /// <summary>
        /// Disabled Property.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        new public Padding Padding
        {
            // Padding is kept per view through PaddingLeft and PaddingRight. The control-level
            // setter ignores its value.
            get { return base.Padding; }
            set
            {
            }
        }

        /// <summary>
        /// Raised when data has been modified in the NetHex control.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> ValueChanged
        {
            add
            {
                // The add and remove accessors store handlers in private delegate fields. The
                // shown code raises ValueChanged only after a byte is written in NetHex_KeyPress.
                valueChanged_ += value;
            }
            remove
            {
                valueChanged_ -= value;
            }
        }

        /// <summary>
        /// Raised when the selection has been changed in the NetHex control.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> SelectionChanged
        {
            add
            {
                // Raised by the SelectionStart and SelectionLength setters, by the key and mouse
                // handlers, and twice by DataChanged when it clears the selection.
                selectionChanged_ += value;
            }
            remove
            {
                selectionChanged_ -= value;
            }
        }

        /// <summary>
        /// Raised when the ActiveView property has been changed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> ActiveViewChanged
        {
            add
            {
                activeViewChanged_ += value;
            }
            remove
            {
                activeViewChanged_ -= value;
            }
        }

        /// <summary>
        /// Raised when the BytesPerLine property has been changed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> BytesPerLineChanged
        {
            add
            {
                bytesPerLineChanged_ += value;
            }
            remove
            {
                bytesPerLineChanged_ -= value;
            }
        }

        /// <summary>
        /// Raised when the HexModel property has been changed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> HexModelChanged
        {
            add
            {
                hexModelChanged_ += value;
            }
            remove
            {
                hexModelChanged_ -= value;
            }
        }

        /// <summary>
        /// Raised when the ReadOnly property has been changed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> ReadOnlyChanged
        {
            add
            {
                readOnlyChanged_ += value;
            }
            remove
            {
                readOnlyChanged_ -= value;
            }
        }

        /// <summary>
        /// Raised when the Hexview property has been changed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> HexViewChanged
        {
            add
            {
                hexViewChanged_ += value;
            }
            remove
            {
                hexViewChanged_ -= value;
            }
        }

        /// <summary>
        /// Raised when the AddressView property has been changed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> AddressViewChanged
        {
            add
            {
                addressViewChanged_ += value;
            }
            remove
            {
                addressViewChanged_ -= value;
            }
        }

        /// <summary>
        /// Raised when the AsciiView property has been changed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<EventArgs> AsciiViewChanged
        {
            add
            {
                asciiViewChanged_ += value;
            }
            remove
            {
                asciiViewChanged_ -= value;
            }
        }

        /// <summary>
        /// The model's event args decide whether the current selection is reset.
        /// </summary>
        private void hexModel__DataChanged(object sender, DataChangedEventArgs e)
        {
            DataChanged(e.ClearSelection);
        }

        private void DataChanged(bool invalidateSelection)
        {
            // Resets the blink cycle so the caret shows at once after every input and stays on for
            // a full timer interval.
            caretVisible_ = true;
            caretTimer.Stop();
            caretTimer.Start();
            // The model's size may have changed, so the scroll range is recalculated.
            updateScrollBar();

            if (invalidateSelection)
            {
                // The right-hand assignment runs first. Each setter repaints and raises
                // SelectionChanged, so clearing the selection raises that event twice.
                SelectionLength = SelectionStart = 0;
            }
            Refresh();
        }

        /// <summary>
        /// Scrolls to the specified byte.
        /// </summary>
        /// <param name="offset">The number of the byte that the control should scroll to.</param>
        public void ScrollToByte(int offset)
        {
            int size = HexModel.Size;
            // An offset equal to Size is allowed; it puts the caret just past the last byte, where
            // new data would go.
            if (offset < 0 || offset > size)
            {
                throw new ArgumentException(Constants.InvalidOffset);
            }
            firstLine_ = offset / BytesPerLine;
            // Setting Value raises the scroll bar's ValueChanged, which copies it into firstLine_
            // again and repaints.
            verticalScrollBar.Value = firstLine_;
            selectionStart_ = CHARACTERS_PER_BYTE * offset;
            // The fields are written directly, so no SelectionChanged event is raised for this
            // jump.
            selectionLength_ = 0;
            Refresh();
        }

        private void updateScrollBar()
        {
            verticalScrollBar.Maximum = HexModel.Size / BytesPerLine;
            // LargeChange is the number of whole rows that fit, such as 150 / 15 = 10. Page Up and
            // Page Down move by this amount.
            verticalScrollBar.LargeChange = this.Height / lineHeight_;
            // Clamps a negative result, as from a negative Size, so the scroll bar range is never
            // inverted.
            if (verticalScrollBar.Maximum < 0)
            {
                verticalScrollBar.Maximum = 0;
            }
        }

        /// <summary>
        /// Every listed change of the address view triggers a repaint through RefreshHandler.
        /// </summary>
        private void updateAddressViewHandlers()
        {
            AddressView.BackgroundColorChanged += new EventHandler<EventArgs>(RefreshHandler);
            AddressView.FontColorChanged += new EventHandler<EventArgs>(RefreshHandler);
            AddressView.PaddingLeftChanged += new EventHandler<EventArgs>(RefreshHandler);
            AddressView.PaddingRightChanged += new EventHandler<EventArgs>(RefreshHandler);
            AddressView.VisibleChanged += new EventHandler<EventArgs>(RefreshHandler);
            AddressView.CaseChanged += new EventHandler<EventArgs>(RefreshHandler);
            AddressView.NumberFormatChanged += new EventHandler<EventArgs>(RefreshHandler);
            AddressView.AddressBytesChanged += new EventHandler<EventArgs>(RefreshHandler);
        }

        private void updateHexViewHandlers()
        {
            HexView.BackgroundColorChanged += new EventHandler<EventArgs>(RefreshHandler);
            HexView.BytesPerColumnChanged += new EventHandler<EventArgs>(RefreshHandler);
            HexView.CaseChanged += new EventHandler<EventArgs>(RefreshHandler);
            HexView.ColumnSpacingChanged += new EventHandler<EventArgs>(RefreshHandler);
            HexView.FontColor2Changed += new EventHandler<EventArgs>(RefreshHandler);
            HexView.FontColorChanged += new EventHandler<EventArgs>(RefreshHandler);
            HexView.HighlighColorChanged += new EventHandler<EventArgs>(RefreshHandler);
            HexView.PaddingLeftChanged += new EventHandler<EventArgs>(RefreshHandler);
            HexView.PaddingRightChanged += new EventHandler<EventArgs>(RefreshHandler);
            HexView.VisibleChanged += new EventHandler<EventArgs>(RefreshHandler);
        }

        private void updateAsciiViewHandlers()
        {
            AsciiView.BackgroundColorChanged += new EventHandler<EventArgs>(RefreshHandler);
            AsciiView.FontColorChanged += new EventHandler<EventArgs>(RefreshHandler);
            AsciiView.HighlighColorChanged += new EventHandler<EventArgs>(RefreshHandler);
            AsciiView.PaddingLeftChanged += new EventHandler<EventArgs>(RefreshHandler);
            AsciiView.PaddingRightChanged += new EventHandler<EventArgs>(RefreshHandler);
            AsciiView.VisibleChanged += new EventHandler<EventArgs>(RefreshHandler);
        }

        /// <summary>
        /// Views can be replaced while their old handlers stay attached, so only events from the
        /// three views the control currently holds cause a repaint.
        /// </summary>
        private void RefreshHandler(object sender, EventArgs e)
        {
            if (sender == hexView_ || sender == addressView_ || sender == asciiView_)
                Refresh();
        }

        /// <summary>
        /// Describes a view that the contol has.
        /// </summary>
        public enum View { 
            /// <summary>
            /// Represents the Hex view.
            /// </summary>
            HexView, 
            /// <summary>
            /// Represents the Ascii view.
            /// </summary>
            AsciiView,
        };

        /// <summary>
        /// Each byte is shown as two hex digits, so every selection position is a nibble index:
        /// byte n covers nibbles 2n and 2n + 1.
        /// </summary>
        private const int CHARACTERS_PER_BYTE = 2;
        private const string DEFAULT_FONT_NAME = "Courier New";
        private const int DEFAULT_FONT_SIZE = 8;

        /// <summary>
        /// Backing delegates for the custom event accessors. Each is null-checked before it is
        /// invoked.
        /// </summary>
        private EventHandler<EventArgs> valueChanged_;
        private EventHandler<EventArgs> selectionChanged_;
        private EventHandler<EventArgs> activeViewChanged_;
        private EventHandler<EventArgs> bytesPerLineChanged_;
        private EventHandler<EventArgs> hexModelChanged_;
        private EventHandler<EventArgs> readOnlyChanged_;
        private EventHandler<EventArgs> hexViewChanged_;
        private EventHandler<EventArgs> addressViewChanged_;
        private EventHandler<EventArgs> asciiViewChanged_;

        /// <summary>
        /// The only font the control draws with. The Font property returns it and refuses
        /// replacement.
        /// </summary>
        private Font font_ = new Font(DEFAULT_FONT_NAME, DEFAULT_FONT_SIZE);
        /// <summary>
        /// Matches the DefaultValue(16) attribute on BytesPerLine.
        /// </summary>
        private int bytesPerLine_ = 16;
        private IHexModel hexModel_ = new ChunkHexModel();
        /// <summary>
        /// Pixel height of one row (font height + 2). It divides the control height to get the
        /// number of visible rows.
        /// </summary>
        private int lineHeight_;
        /// <summary>
        /// Pixel width of one character, measured in OnPaint. Hit testing and layout between paints
        /// use the last measured value.
        /// </summary>
        private int charSize_;
        /// <summary>
        /// Index of the top visible line, kept equal to the scroll bar's Value by
        /// verticalScrollBar_ValueChanged.
        /// </summary>
        private int firstLine_;
        private Bitmap caret_;
        /// <summary>
        /// Toggled by the caret timer; OnPaint draws the caret only while it is true.
        /// </summary>
        private bool caretVisible_ = true;
        private View activeView_;
        private bool readOnly_;
        /// <summary>
        /// Signed nibble count from selectionStart_ to the caret; it is negative when the user
        /// selected backwards.
        /// </summary>
        private int selectionLength_;
        /// <summary>
        /// Nibble index of the selection anchor. It also serves as the caret when the length is
        /// zero.
        /// </summary>
        private int selectionStart_;
        private HexView hexView_;
        private AddressView addressView_;
        private AsciiView asciiView_;

        /// <summary>
        /// Builds a 12-pixel-wide transparent bitmap with one black vertical line at x = 5. OnPaint
        /// offsets it by -6 so the line falls just left of the caret position.
        /// </summary>
        private void initializeCaret(int height)
        {
            caret_ = new Bitmap(12, height);
            using (Graphics caretGraphics = Graphics.FromImage(caret_))
                caretGraphics.DrawLine(Pens.Black, 5, 0, 5, height);
        }

        /// <summary>
        /// Flips the caret phase and repaints. The designer sets the timer to fire every 600 ms,
        /// which gives the blink.
        /// </summary>
        private void caretTimer_Tick(object sender, EventArgs e)
        {
            caretVisible_ = !caretVisible_;
            Refresh();
        }

        /// <summary>
        /// lineHeight_ is zero until the constructor assigns it, so an early resize skips the
        /// division.
        /// </summary>
        private void NetHex_SizeChanged(object sender, EventArgs e)
        {
            if (lineHeight_ == 0)
            {
                verticalScrollBar.LargeChange = 0;
                return;
            }
            // Keeps the page size equal to the number of whole rows after a resize.
            verticalScrollBar.LargeChange = this.Height / lineHeight_;
        }

        /// <summary>
        /// Maps a nibble position to the top-left pixel of its cell in the hex or ASCII column.
        /// OnPaint uses it to place highlight cells and the caret. Column widths are computed from
        /// charSize_, while positions within a column use the charSize argument.
        /// </summary>
        private PointF selPosToScreenCoordinates(int selPos, View view, int charSize)
        {
            int addressViewSize = AddressView.Visible ?
                AddressView.AddressBytes * charSize_ + AddressView.PaddingLeft + AddressView.PaddingRight :
                0;

            int hexViewStart = addressViewSize;
            // Hex column width is two digits per byte, plus one ColumnSpacing gap between byte
            // groups, plus padding. For example, 16 bytes per line, 4 bytes per column, charSize 7
            // and spacing 5 give 224 + 3 * 5 = 239 pixels before padding.
            int hexViewSize = hexView_.Visible ?
                CHARACTERS_PER_BYTE * BytesPerLine * charSize_ + (BytesPerLine / hexView_.BytesPerColumn - 1) * hexView_.ColumnSpacing + hexView_.PaddingLeft + hexView_.PaddingRight :
                0;
            int asciiViewStart = hexViewStart + hexViewSize;

            // Nibble index of the first digit on the top visible line.
            int firstNibbleInFirstLine = CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine;

            // Row offset from the top line times row height. For example, firstLine_ 0, 16 bytes
            // per line and selPos 42 give 42 / 32 = row 1, one lineHeight_ down.
            int yCoord = ((selPos - firstNibbleInFirstLine) / (CHARACTERS_PER_BYTE * BytesPerLine)) * lineHeight_;

            switch (view)
            {
                case View.HexView:
                {
                    // Digit index within its row, from 0 to 2 * BytesPerLine - 1.
                    int posOnRow = selPos % (CHARACTERS_PER_BYTE * BytesPerLine);
                    int xCoord = hexViewStart + hexView_.PaddingLeft + posOnRow * charSize;
                    // Adds one ColumnSpacing for each byte group already passed. With 4 bytes per
                    // column, a group spans 8 nibbles, so position 10 in the row is past one gap.
                    xCoord += (posOnRow / (hexView_.BytesPerColumn * CHARACTERS_PER_BYTE)) * hexView_.ColumnSpacing;
                    return new PointF(xCoord, yCoord);
                }
                case View.AsciiView:
                default:
                    // Both nibbles of a byte map to the same ASCII cell. Each ASCII cell is
                    // charSize + 1 pixels wide, matching the advance used when the text is drawn.
                    int asciiXCoord = asciiViewStart + asciiView_.PaddingLeft + (selPos / CHARACTERS_PER_BYTE) % BytesPerLine * (charSize + 1);
                    return new PointF(asciiXCoord, yCoord);
            }
        }

        private void NetHex_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Typed characters become edits only when a model is present; otherwise the key press
            // is ignored.
            if (hexModel_ == null)
                return;

            int size = hexModel_.Size;

            //Update selection in Ascii view
            if (activeView_ == View.AsciiView && !char.IsControl(e.KeyChar) && !readOnly_)
            {
                // Clearing bit 0 rounds the caret down to the first nibble of its byte. For
                // example, caret 7 gives 6, which is byte 3. In the ASCII view a keystroke always
                // replaces a whole byte.
                int caretByteStart = (selectionStart_ + selectionLength_) & ~1;
                //Don't allow insertion of data after end
                if (caretByteStart < size * CHARACTERS_PER_BYTE)
                {
                    //Update data
                    hexModel_.ChangeData(caretByteStart / CHARACTERS_PER_BYTE, new byte[] { (byte)e.KeyChar });
                    // The typed character is stored as its low 8 bits. Listeners are told after
                    // the model has been changed.
                    if (valueChanged_ != null)
                    {
                        valueChanged_(this, new EventArgs());
                    }
                    //Move selection cursor
                    selectionStart_ = caretByteStart + CHARACTERS_PER_BYTE;
                    // The caret moves to the high nibble of the next byte and the selection
                    // collapses.
                    selectionLength_ = 0;
                    // The threshold is the first nibble below the last whole visible row. For
                    // example, firstLine_ 0, 10 rows and 16 bytes per line give 320, so typing
                    // past nibble 320 scrolls one line.
                    if (selectionStart_ + selectionLength_ > CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine + this.Height / lineHeight_ * (CHARACTERS_PER_BYTE * BytesPerLine))
                    {
                        firstLine_++;
                        verticalScrollBar.Value += 1;
                    }
                    if (selectionChanged_ != null)
                    {
                        selectionChanged_(this, new EventArgs());
                    }

                    //Refresh
                    Refresh();
                }
            }
            //Update selection in hex view
            else if (activeView_ == View.HexView && !readOnly_)
            {
                // Only hex digits edit the data in the hex view; any other character is ignored
                // there.
                if (char.IsDigit(e.KeyChar) || (char.ToUpper(e.KeyChar) >= 'A') && (char.ToUpper(e.KeyChar) <= 'F'))
                {
                    if (selectionStart_ + selectionLength_ < size * CHARACTERS_PER_BYTE)
                    {
                        // Reads the byte under the caret so that the untouched nibble can be kept.
                        byte[] oldByte = hexModel_.GetData((selectionStart_ + selectionLength_) / CHARACTERS_PER_BYTE, 1);
                        char newChar;
                        if (char.IsDigit(e.KeyChar))
                        {
                            // Converts the typed digit to its value 0 to 15, for example '7' to 7
                            // and 'c' to 12.
                            newChar = (char)(e.KeyChar - '0');
                        }
                        else
                        {
                            newChar = (char)(char.ToUpper(e.KeyChar) - 'A' + 10);
                        }
                        // The byte value becomes a char with the same numeric value, so the bit
                        // masks below work on the original bits.
                        char oldChar = Convert.ToChar(oldByte[0]);
                        char toBeSaved;
                        // An even caret position is the high nibble. For example, old byte 0x3C
                        // and key 'A' give 0xAC at an even position and 0x3A at an odd one.
                        if ((selectionStart_ + selectionLength_) % CHARACTERS_PER_BYTE == 0)
                        {
                            toBeSaved = (char)((newChar << 4) | (oldChar & 0xF));
                        }
                        else
                        {
                            toBeSaved = (char)((oldChar & 0xF0) | (newChar & 0xF));
                        }

                        //Update data
                        hexModel_.ChangeData((selectionStart_ + selectionLength_) / CHARACTERS_PER_BYTE, new byte[] { (byte)toBeSaved });
                        if (valueChanged_ != null)
                        {
                            valueChanged_(this, new EventArgs());
                        }

                        //Move selection cursor
                        selectionStart_ = selectionStart_ + selectionLength_ + 1;
                        // The caret advances by a single nibble, so typing two digits fills one
                        // byte and moves on to the next.
                        selectionLength_ = 0;

                        // Same scroll threshold as the ASCII branch: when the caret passes the
                        // visible rows, firstLine_ and the scroll bar each move down one line.
                        if (selectionStart_ + selectionLength_ > CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine + this.Height / lineHeight_ * (CHARACTERS_PER_BYTE * BytesPerLine))
                        {
                            firstLine_++;
                            verticalScrollBar.Value += 1;
                        }
                        if (selectionChanged_ != null)
                        {
                            selectionChanged_(this, new EventArgs());
                        }
                        Refresh();
                    }
                }
            }
        }

        private void NetHex_KeyDown(object sender, KeyEventArgs e)
        {
            // A move without Shift first collapses any selection onto its caret end, so the caret
            // moves on from where the user last was.
            if (!e.Shift)
            {
                if (selectionLength_ != 0)
                {
                    selectionStart_ += selectionLength_;
                }
                selectionLength_ = 0;
            }

            // With no model, bytesInData is 0, so every clamp below keeps the caret at nibble 0.
            int bytesInData = hexModel_ != null ? hexModel_.Size : 0;

            if (e.KeyCode == Keys.Right)
            {
                if (e.Shift)
                {
                    // Shift+Right extends the caret end by one nibble, or by two in the ASCII view
                    // so whole bytes stay selected, and never past 2 * bytesInData.
                    if (selectionStart_ + selectionLength_ < CHARACTERS_PER_BYTE * bytesInData)
                    {
                        selectionLength_++;
                        if (activeView_ == View.AsciiView && selectionStart_ + selectionLength_ < CHARACTERS_PER_BYTE * bytesInData)
                        {
                            selectionLength_++;
                        }
                    }
                }
                else
                {
                    // Each increment is checked separately, so in the ASCII view a caret one
                    // nibble before the end moves only once.
                    if (selectionStart_ < CHARACTERS_PER_BYTE * bytesInData)
                    {
                        selectionStart_++;
                    }
                    if (activeView_ == View.AsciiView && selectionStart_ < CHARACTERS_PER_BYTE * bytesInData)
                    {
                        selectionStart_++;
                    }
                }
                // Scrolls one line when the caret reaches the first nibble of the row just below
                // the visible area.
                if (selectionStart_ + selectionLength_ >= CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine + this.Height / lineHeight_ * (CHARACTERS_PER_BYTE * BytesPerLine))
                {
                    verticalScrollBar.Value += 1;
                }
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (e.Shift)
                {
                    // The caret is already at nibble 0, so the key is ignored and no event is
                    // raised.
                    if (selectionStart_ + selectionLength_ == 0)
                        return;

                    // This uses the property, so it repaints and raises SelectionChanged at once,
                    // on top of the notification at the end of the method.
                    SelectionLength--;
                    if (activeView_ == View.AsciiView && selectionStart_ + selectionLength_ > 0)
                    {
                        selectionLength_--;
                    }
                }
                else
                {
                    // Without Shift the caret moves back one nibble, or two in the ASCII view,
                    // stopping at 0.
                    if (selectionStart_ != 0)
                    {
                        selectionStart_--;
                    }
                    if (activeView_ == View.AsciiView && selectionStart_ + selectionLength_ > 0)
                    {
                        selectionStart_--;
                    }
                }
                // Scrolls up one line when the caret moves above the top visible row.
                if (selectionStart_ + selectionLength_ < CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine)
                {
                    verticalScrollBar.Value -= 1;
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                if (e.Shift)
                {
                    // Moving a whole row up would pass nibble 0, so the key does nothing; the
                    // method returns before the final notification and repaint.
                    if (selectionStart_ + selectionLength_ - BytesPerLine * CHARACTERS_PER_BYTE < 0)
                        return;

                    // One row is 2 * BytesPerLine nibbles, so with 16 bytes per line the caret
                    // moves back 32 nibbles.
                    selectionLength_ -= BytesPerLine * CHARACTERS_PER_BYTE;
                }
                else
                {
                    if (selectionStart_ - BytesPerLine * CHARACTERS_PER_BYTE < 0)
                        return;

                    selectionStart_ -= BytesPerLine * CHARACTERS_PER_BYTE;
                }

                if (selectionStart_ + selectionLength_ < CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine)
                {
                    verticalScrollBar.Value -= 1;
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                // Shift+Down extends by one row and clamps the caret end to the end of the data,
                // so the last row can be partial.
                if (e.Shift)
                {
                    selectionLength_ += BytesPerLine * CHARACTERS_PER_BYTE;
                    if (selectionStart_ + selectionLength_ > CHARACTERS_PER_BYTE * bytesInData)
                    {
                        selectionLength_ = CHARACTERS_PER_BYTE * bytesInData - selectionStart_;
                    }
                    // Scrolls when the caret end passes the last nibble of the visible rows. The
                    // non-Shift branch also scrolls when it lands exactly on that boundary.
                    if (selectionStart_ + selectionLength_ > firstLine_ * (CHARACTERS_PER_BYTE * BytesPerLine) + this.Height / lineHeight_ * (CHARACTERS_PER_BYTE * BytesPerLine))
                    {
                        verticalScrollBar.Value += 1;
                    }
                }
                else
                {
                    // The caret moves one row down. If that passes the end of the data, it stops
                    // just past the last byte.
                    selectionStart_ += BytesPerLine * CHARACTERS_PER_BYTE;
                    if (selectionStart_ > CHARACTERS_PER_BYTE * bytesInData)
                    {
                        selectionStart_ = CHARACTERS_PER_BYTE * bytesInData;
                    }
                    if (selectionStart_ >= firstLine_ * (CHARACTERS_PER_BYTE * BytesPerLine) + this.Height / lineHeight_ * (CHARACTERS_PER_BYTE * BytesPerLine))
                    {
                        verticalScrollBar.Value += 1;
                    }
                }
            }
            else if (e.KeyCode == Keys.Next)
            {
                if (e.Shift)
                {
                    // Page Down moves the caret end by LargeChange rows, clamped to the end of the
                    // data.
                    selectionLength_ += verticalScrollBar.LargeChange * BytesPerLine * CHARACTERS_PER_BYTE;
                    if (selectionStart_ + selectionLength_ > CHARACTERS_PER_BYTE * bytesInData)
                    {
                        selectionLength_ = CHARACTERS_PER_BYTE * bytesInData - selectionStart_;
                    }

                    // A scroll bar's Value can only reach Maximum - LargeChange + 1. For example,
                    // Maximum 50, LargeChange 10 and Value 35 give 45 > 40, so Value is set to 41
                    // instead of 45.
                    if (verticalScrollBar.Value + verticalScrollBar.LargeChange > verticalScrollBar.Maximum - verticalScrollBar.LargeChange)
                    {
                        verticalScrollBar.Value = verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1;
                    }
                    else
                    {
                        verticalScrollBar.Value += verticalScrollBar.LargeChange;
                    }
                }
                else
                {
                    // Without Shift the anchor itself moves a page down, clamped to the end of the
                    // data.
                    selectionStart_ += verticalScrollBar.LargeChange * BytesPerLine * CHARACTERS_PER_BYTE;
                    if (selectionStart_ > CHARACTERS_PER_BYTE * bytesInData)
                    {
                        selectionStart_ = CHARACTERS_PER_BYTE * bytesInData;
                    }
                    if (verticalScrollBar.Value + verticalScrollBar.LargeChange > verticalScrollBar.Maximum - verticalScrollBar.LargeChange)
                    {
                        verticalScrollBar.Value = verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1;
                    }
                    else
                    {
                        verticalScrollBar.Value += verticalScrollBar.LargeChange;
                    }
                }
            }
            else if (e.KeyCode == Keys.Prior)
            {
                if (e.Shift)
                {
                    if (selectionStart_ + selectionLength_ - verticalScrollBar.LargeChange * BytesPerLine * CHARACTERS_PER_BYTE < 0)
                    {
                        // A whole page back passes nibble 0, so the check below clamps the caret
                        // end there.
                        selectionLength_ -= verticalScrollBar.LargeChange * BytesPerLine * CHARACTERS_PER_BYTE;
                        if (selectionStart_ + selectionLength_ < 0)
                        {
                            selectionLength_ = -selectionStart_;
                        }
                    }
                    else
                    {
                        selectionLength_ -= verticalScrollBar.LargeChange * BytesPerLine * CHARACTERS_PER_BYTE;
                    }
                }
                else
                {
                    // Without Shift the caret moves a page up and stops at nibble 0 rather than
                    // going negative.
                    if (selectionStart_ - verticalScrollBar.LargeChange * BytesPerLine * CHARACTERS_PER_BYTE < 0)
                    {
                        selectionStart_ = 0;
                    }
                    else
                    {
                        selectionStart_ -= verticalScrollBar.LargeChange * BytesPerLine * CHARACTERS_PER_BYTE;
                    }
                }

                // Scrolls up one page, clamped at the first line.
                if (verticalScrollBar.Value - verticalScrollBar.LargeChange < 0)
                {
                    verticalScrollBar.Value = 0;
                }
                else
                {
                    verticalScrollBar.Value -= verticalScrollBar.LargeChange;
                }
            }
            else if (e.KeyCode == Keys.Tab)
            {
                //Switch to Ascii View
                if (activeView_ == View.HexView && asciiView_.Visible)
                {
                    // Tab switches between the hex and ASCII columns, but only to a column that is
                    // visible.
                    activeView_ = View.AsciiView;
                }
                //Switch to Hex view
                else if (hexView_.Visible)
                {
                    activeView_ = View.HexView;
                }
            }

            // Restarts the caret blink and refreshes the scroll range without touching the
            // selection. The event and the repaint below then report the new caret position.
            DataChanged(false);
            if (selectionChanged_ != null)
            {
                selectionChanged_(this, new EventArgs());
            }
            Refresh();
        }

        /// <summary>
        /// Left-clicking in the hex or ASCII column moves the caret to the nibble or byte under the
        /// pointer and makes that column active. The column widths use charSize_ from the last
        /// paint.
        /// </summary>
        private void NetHex_MouseDown(object sender, MouseEventArgs e)
        {
            int addressViewSize = addressView_.Visible ?
                addressView_.AddressBytes * charSize_ + addressView_.PaddingLeft + addressView_.PaddingRight :
                0;
            int hexViewStart = addressViewSize;
            int hexViewSize = hexView_.Visible ?
                CHARACTERS_PER_BYTE * BytesPerLine * charSize_ + (BytesPerLine / hexView_.BytesPerColumn - 1) * hexView_.ColumnSpacing + hexView_.PaddingLeft + hexView_.PaddingRight :
                0;
            int asciiViewStart = hexViewStart + hexViewSize;

            if (e.Button == MouseButtons.Left)
            {
                //If Hex View
                if (e.X >= hexViewStart && e.X <= asciiViewStart && hexView_.Visible)
                {
                    activeView_ = View.HexView;

                    // Width of one byte group including its gap. For example, charSize 7, 4 bytes
                    // per column and spacing 5 give 61 pixels.
                    int columnWidth = charSize_ * CHARACTERS_PER_BYTE * hexView_.BytesPerColumn + hexView_.ColumnSpacing;
                    int xInHexView = e.X - hexViewStart - hexView_.PaddingLeft;
                    int column = xInHexView / columnWidth;
                    // Digit within the group. For example, x = 70 in the hex area gives column 1
                    // and (70 - 61) / 7 = 1, so the offset in the row is 8 + 1 = 9 nibbles.
                    int nibbleOnColumn = (xInHexView - column * columnWidth) / charSize_;
                    // A click in the left padding makes xInHexView negative; clamping keeps the
                    // digit index inside its group.
                    if (nibbleOnColumn < 0)
                    {
                        nibbleOnColumn = 0;
                    }
                    // A click in the gap after a group lands on the group's end, which is the
                    // first digit of the next group.
                    if (nibbleOnColumn > CHARACTERS_PER_BYTE * hexView_.BytesPerColumn)
                    {
                        nibbleOnColumn = CHARACTERS_PER_BYTE * hexView_.BytesPerColumn;
                    }

                    int offset = column * CHARACTERS_PER_BYTE * hexView_.BytesPerColumn + nibbleOnColumn;
                    // Absolute nibble = nibbles above the view + clicked row * row nibbles +
                    // position in the row.
                    selectionStart_ = (firstLine_ * BytesPerLine * CHARACTERS_PER_BYTE) + (e.Y / lineHeight_ * CHARACTERS_PER_BYTE * BytesPerLine) + offset;
                }
                //If Ascii View
                else if (e.X >= asciiViewStart && asciiView_.Visible)
                {
                    activeView_ = View.AsciiView;

                    // ASCII clicks always land on the high nibble of a byte: the cell index is
                    // doubled.
                    selectionStart_ = (firstLine_ * BytesPerLine * CHARACTERS_PER_BYTE) + (e.Y / lineHeight_ * CHARACTERS_PER_BYTE * BytesPerLine) + (CHARACTERS_PER_BYTE * ((e.X - asciiViewStart - asciiView_.PaddingLeft) / (charSize_ + 1)));
                }
                int size = hexModel_ != null ? hexModel_.Size : 0;
                // Clicks in the left padding or below the last byte are clamped to the valid range
                // 0 to 2 * Size.
                if (selectionStart_ < 0)
                {
                    selectionStart_ = 0;
                }
                if (selectionStart_ > CHARACTERS_PER_BYTE * size)
                {
                    selectionStart_ = CHARACTERS_PER_BYTE * size;
                }

                // A click always starts a new empty selection; MouseMove extends it while the
                // button is held.
                selectionLength_ = 0;

                if (selectionChanged_ != null)
                {
                    selectionChanged_(this, new EventArgs());
                }
                Refresh();
            }
        }

        /// <summary>
        /// While the left button is held, recomputes the caret end under the pointer and sets
        /// selectionLength_ relative to the anchor set by MouseDown. Scrolls when the pointer
        /// leaves the visible rows.
        /// </summary>
        private void NetHex_MouseMove(object sender, MouseEventArgs e)
        {
            int addressViewSize = addressView_.Visible ?
                addressView_.AddressBytes * charSize_ + addressView_.PaddingLeft + addressView_.PaddingRight :
                0;
            int hexViewStart = addressViewSize;
            int hexViewSize = hexView_.Visible ?
                CHARACTERS_PER_BYTE * BytesPerLine * charSize_ + (BytesPerLine / hexView_.BytesPerColumn - 1) * hexView_.ColumnSpacing + hexView_.PaddingLeft + hexView_.PaddingRight :
                0;
            int asciiViewStart = hexViewStart + hexViewSize;
            // ASCII width is one (charSize_ + 1) cell per byte plus padding.
            int asciiViewSize = asciiView_.Visible ?
                BytesPerLine * (charSize_ + 1) + asciiView_.PaddingLeft + asciiView_.PaddingRight :
                0;

            // Pointer positions left of the hex column or past the ASCII column are ignored.
            if (e.X < hexViewStart || e.X > asciiViewStart + asciiViewSize + asciiView_.PaddingLeft)
            {
                return;
            }

            //Keep y coordinate inside the client area
            int mouseY = e.Y < 0 ? 0 : e.Y > this.Height ? this.Height : e.Y;

            //Keep x coordinate inside the client area
            int mouseX = e.X < 0 ? 0 : e.X > this.Width ? this.Width : e.X;

            // Moving above the control's top edge scrolls up one line for each move event, whether
            // or not a button is held.
            if (e.Y < 0 && firstLine_ != 0)
            {
                firstLine_--;
                verticalScrollBar.Value -= 1;
            }

            if (e.Button == MouseButtons.Left)
            {
                // Stays 0 if the pointer is over neither visible column.
                int selectionEnd = 0;

                //If Hex view
                if (mouseX >= hexViewStart && mouseX <= asciiViewStart && hexView_.Visible)
                {
                    activeView_ = View.HexView;

                    int columnWidth = charSize_ * CHARACTERS_PER_BYTE * hexView_.BytesPerColumn + hexView_.ColumnSpacing;
                    int xInHexView = mouseX - hexViewStart - hexView_.PaddingLeft;
                    int column = xInHexView / columnWidth;
                    int nibbleOnColumn = (xInHexView - column * columnWidth) / charSize_;
                    if (nibbleOnColumn < 0)
                    {
                        nibbleOnColumn = 0;
                    }
                    if (nibbleOnColumn > CHARACTERS_PER_BYTE * hexView_.BytesPerColumn)
                    {
                        nibbleOnColumn = CHARACTERS_PER_BYTE * hexView_.BytesPerColumn;
                    }

                    int offset = column * CHARACTERS_PER_BYTE * hexView_.BytesPerColumn + nibbleOnColumn;

                    // The same hit test as MouseDown, but on the clamped pointer position, so a
                    // drag below the control maps to the row just past the last visible one.
                    selectionEnd = firstLine_ * BytesPerLine * CHARACTERS_PER_BYTE + (mouseY / lineHeight_ * CHARACTERS_PER_BYTE * BytesPerLine) + offset;
                }
                //If AsciiView
                else if (mouseX >= asciiViewStart && asciiView_.Visible)
                {
                    activeView_ = View.AsciiView;

                    selectionEnd = firstLine_ * BytesPerLine * CHARACTERS_PER_BYTE + (mouseY / lineHeight_ * CHARACTERS_PER_BYTE * BytesPerLine) + (CHARACTERS_PER_BYTE * ((mouseX - asciiViewStart - asciiView_.PaddingLeft) / (charSize_ + 1)));
                }
                int size = hexModel_ != null ? hexModel_.Size : 0;
                if (selectionEnd < 0)
                {
                    selectionEnd = 0;
                }
                if (selectionEnd > CHARACTERS_PER_BYTE * size)
                {
                    selectionEnd = CHARACTERS_PER_BYTE * size;
                }

                // Negative when dragging back past the anchor, which makes the selection run
                // backwards.
                selectionLength_ = selectionEnd - selectionStart_;

                // The caret end can't go before nibble 0.
                if (selectionStart_ + selectionLength_ < 0)
                {
                    selectionLength_ = -selectionStart_;
                }

                // A drag past the bottom row scrolls down one line, and one above the top row
                // scrolls up one line, for each mouse event.
                if (selectionStart_ + selectionLength_ >= (firstLine_ * (CHARACTERS_PER_BYTE * BytesPerLine) + ((this.Height / lineHeight_) * (CHARACTERS_PER_BYTE * BytesPerLine))))
                {
                    firstLine_++;
                    verticalScrollBar.Value += 1;
                }
                else if (selectionStart_ + selectionLength_ < firstLine_ * (CHARACTERS_PER_BYTE * BytesPerLine) && firstLine_ != 0)
                {
                    firstLine_--;
                    verticalScrollBar.Value -= 1;
                }

                if (selectionChanged_ != null)
                {
                    selectionChanged_(this, new EventArgs());
                }
                Refresh();
            }
        }

        /// <summary>
        /// Arrow, page and Tab keys, alone or with Shift, are claimed as input keys. They then
        /// reach NetHex_KeyDown instead of being used for focus navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        { 
            switch (keyData)  
            {  
                case Keys.Tab:
                case Keys.Next:
                case Keys.Prior:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Right | Keys.Shift:
                case Keys.Left | Keys.Shift:
                case Keys.Up | Keys.Shift:
                case Keys.Down | Keys.Shift:
                case Keys.Prior | Keys.Shift:
                case Keys.Next | Keys.Shift:
                    return true;
            }
            return base.IsInputKey(keyData); 
        }

        /// <summary>
        /// Paints in layers: column backgrounds, separators, selection highlight, then addresses,
        /// hex digits and ASCII text, and finally the caret. It also refreshes charSize_, which the
        /// input handlers use.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            byte[] contents = null;
            if (hexModel_ != null)
            {
                // Fetches one row more than fits. For example, height 150 with 15-pixel rows gives
                // 11 rows * 16 = 176 bytes, so a partial last row is drawn too.
                contents = hexModel_.GetData(firstLine_ * BytesPerLine, (this.Height / lineHeight_ + 1) * BytesPerLine);
            }

            if (contents == null)
            {
                contents = new byte[0];
            }

            string addressFormatString = null;

            if (addressView_.NumberFormat == NumberFormatOption.Hexadecimal)
            {
                // Builds a format string such as "{0:X8}" for AddressBytes 8. The doubled braces
                // escape the outer braces, and the width is the digit count, zero-padded.
                addressFormatString = String.Format(Thread.CurrentThread.CurrentCulture, (addressView_.Case == CaseOption.Uppercase) ? "{{0:X{0}}}" : "{{0:x{0}}}", addressView_.AddressBytes);
            }
            else
            {
                addressFormatString = String.Format(Thread.CurrentThread.CurrentCulture, "{{0:d{0}}}", addressView_.AddressBytes);
            }

            // charSize_ is the width of the second measured string minus the first, which gives
            // the advance of one character without any fixed leading or trailing space.
            SizeF oneSize = e.Graphics.MeasureString(Constants.Zero, font_, 0, StringFormat.GenericTypographic);
            SizeF twoSize = e.Graphics.MeasureString(Constants.ZeroZero, font_, 0, StringFormat.GenericTypographic);
            charSize_ = (int)(twoSize.Width - oneSize.Width);

            int addressViewStart = 0;
            int addressViewSize = addressView_.Visible ?
                addressView_.AddressBytes * charSize_ + addressView_.PaddingLeft + addressView_.PaddingRight :
                0;
            int hexViewStart = addressViewSize;
            int hexViewSize = hexView_.Visible ?
                CHARACTERS_PER_BYTE * BytesPerLine * charSize_ + (BytesPerLine / hexView_.BytesPerColumn - 1) * hexView_.ColumnSpacing + hexView_.PaddingLeft + hexView_.PaddingRight :
                0;
            int asciiViewStart = hexViewStart + hexViewSize;

            //Fill address view
            if (addressView_.Visible)
            {
                // Each column background is filled only when the column is visible.
                using (Brush backgroundBrush = new SolidBrush(addressView_.BackgroundColor))
                    e.Graphics.FillRectangle(backgroundBrush, addressViewStart, 0, addressViewSize, this.Height);
            }

            //If Hex View visible, fill it
            if (hexView_.Visible)
            {
                using (Brush backgroundBrush = new SolidBrush(hexView_.BackgroundColor))
                    e.Graphics.FillRectangle(backgroundBrush, hexViewStart, 0, hexViewSize, this.Height);
            }
            //Fill the Ascii view and the remaining area
            using (Brush backgroundBrush = new SolidBrush(asciiView_.BackgroundColor))
                e.Graphics.FillRectangle(backgroundBrush, asciiViewStart, 0, this.Width, this.Height);

            //Draw separator lines between address and hex, and hex and ascii
            if (addressView_.Visible && hexView_.Visible)
            {
                // Separators are drawn only between two visible neighbouring columns.
                e.Graphics.DrawLine(Pens.Black, hexViewStart, 0, hexViewStart, this.Height);
            }
            if (hexView_.Visible && asciiView_.Visible)
            {
                e.Graphics.DrawLine(Pens.Black, asciiViewStart, 0, asciiViewStart, this.Height);
            }

            // A backwards selection is turned into a forward range. For example, start 20 and
            // length -6 become start 14 and size 6.
            int selectionSize = selectionLength_ < 0 ? -selectionLength_ : selectionLength_;

            int selectionStart = selectionLength_ < 0 ? selectionStart_ + selectionLength_ : selectionStart_;

            // The highlight brushes are disposed right after the selection loop.
            Brush selectionHexBrush = new SolidBrush(hexView_.HighlightColor);
            Brush selectionAsciiBrush = new SolidBrush(asciiView_.HighlightColor);

            if (selectionStart + selectionSize >= CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine || selectionStart + selectionSize <= CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine + CHARACTERS_PER_BYTE * BytesPerLine * this.Height / lineHeight_)
            {
                // A selection beginning above the view is cut to start at the first visible
                // nibble, and its size shrinks by the hidden part.
                if (selectionStart < CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine)
                {
                    selectionSize -= CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine - selectionStart;
                    selectionStart = CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine;
                }

                // When the size is larger than the nibble index just past the visible rows, it is
                // cut to the nibble count of the visible rows plus one, so the loop stops near the
                // screen.
                if (selectionSize > CHARACTERS_PER_BYTE * firstLine_ * BytesPerLine + CHARACTERS_PER_BYTE * BytesPerLine * this.Height / lineHeight_)
                {
                    selectionSize = CHARACTERS_PER_BYTE * BytesPerLine * (this.Height / lineHeight_ + 1);
                }


                // Each selected nibble gets a hex cell, and the byte it belongs to gets an ASCII
                // cell. Both nibbles of a byte fill the same ASCII cell.
                for (int i = 0; i < selectionSize; i++)
                {
                    // When a nibble starts a new byte group within a row and the previous nibble
                    // is also selected, the gap between the groups is filled, so the highlight is
                    // continuous. With 4 bytes per column this happens at row positions 8, 16 and
                    // 24.
                    if (i != 0 && (selectionStart + i) % (CHARACTERS_PER_BYTE * BytesPerLine) != 0 && (selectionStart + i) % (CHARACTERS_PER_BYTE * BytesPerLine) % (CHARACTERS_PER_BYTE * hexView_.BytesPerColumn) == 0 && hexView_.Visible)
                    {
                        PointF prevPoint = selPosToScreenCoordinates(selectionStart + i - 1, View.HexView, charSize_);
                        // The gap starts right after the previous digit cell, one charSize_ to the
                        // right of its left edge.
                        e.Graphics.FillRectangle(selectionHexBrush, prevPoint.X + charSize_, prevPoint.Y, hexView_.ColumnSpacing, font_.Height);
                    }

                    if (hexView_.Visible)
                    {
                        PointF hexPoint = selPosToScreenCoordinates(selectionStart + i, View.HexView, charSize_);
                        e.Graphics.FillRectangle(selectionHexBrush, hexPoint.X, hexPoint.Y, charSize_, font_.Height);
                    }
                    if (asciiView_.Visible)
                    {
                        PointF asciiPoint = selPosToScreenCoordinates(selectionStart + i, View.AsciiView, charSize_);
                        // ASCII cells are one pixel wider than a character, matching the text
                        // advance.
                        e.Graphics.FillRectangle(selectionAsciiBrush, asciiPoint.X, asciiPoint.Y, charSize_ + 1, font_.Height);
                    }

                }
            }
            selectionHexBrush.Dispose();
            selectionAsciiBrush.Dispose();

            // Text rows are drawn BytesPerLine bytes at a time. coordsNumber places both the
            // address and the hex digits of a row, and its X is reset to the address padding at
            // the end of each row.
            PointF coordsNumber = new PointF(addressView_.PaddingLeft, 0);
            PointF coordsAscii = new PointF(0, 0);

            Brush fontBrush = new SolidBrush(hexView_.FontColor);
            Brush font2Brush = new SolidBrush(hexView_.FontColor2);
            Brush fontNumberBrush = new SolidBrush(addressView_.FontColor);
            Brush fontAsciiBrush = new SolidBrush(asciiView_.FontColor);

            //If still has stuff to print
            for (int i = 0; i < contents.Length && (i < ((this.Height / lineHeight_) * BytesPerLine) || coordsNumber.Y <= this.Height); i += BytesPerLine)
            {
                //Draw address
                if (addressView_.Visible)
                {
                    // The address is the byte offset of the row's first byte. For example,
                    // firstLine_ 3, 16 bytes per line and i = 32 give 80.
                    e.Graphics.DrawString(String.Format(Thread.CurrentThread.CurrentCulture, addressFormatString, firstLine_ * BytesPerLine + i), font_, fontNumberBrush, coordsNumber, StringFormat.GenericTypographic);
                }

                // Hex digits start after the address column and the hex padding.
                coordsNumber.X = hexViewStart + hexView_.PaddingLeft;
                coordsAscii.X = asciiViewStart + asciiView_.PaddingLeft;

                //Draw hex and ascii
                for (int j = 0; j < BytesPerLine && i + j < contents.Length; j++)
                {
                    //Hex view
                    if (hexView_.Visible)
                    {

                        //Alternate font color per column
                        Brush fontHexBrush = null;
                        // Odd-numbered byte groups use FontColor2. With 4 bytes per column, bytes
                        // 4 to 7 and 12 to 15 of each row take the second color.
                        if (j / hexView_.BytesPerColumn != 0 && (j / hexView_.BytesPerColumn) % 2 == 1)
                        {
                            fontHexBrush = font2Brush;
                        }
                        else
                        {
                            fontHexBrush = fontBrush;
                        }

                        // Adds the group gap before the first byte of every group except the
                        // first.
                        if (j != 0 && j % hexView_.BytesPerColumn == 0)
                        {
                            coordsNumber.X += hexView_.ColumnSpacing;
                        }
                        if (hexView_.Case == CaseOption.Uppercase)
                        {
                            e.Graphics.DrawString(String.Format(Thread.CurrentThread.CurrentCulture, "{0:X2}", contents[i + j]), font_, fontHexBrush, coordsNumber, StringFormat.GenericTypographic);
                        }
                        else
                        {
                            e.Graphics.DrawString(String.Format(Thread.CurrentThread.CurrentCulture, "{0:x2}", contents[i+j]), font_, fontHexBrush, coordsNumber, StringFormat.GenericTypographic);
                        }

                        // Each byte takes exactly two character widths; any further spacing comes
                        // only from the group gaps.
                        coordsNumber.X += charSize_ * CHARACTERS_PER_BYTE;
                    }
                    //Ascii View
                    if (asciiView_.Visible)
                    {
                        // Each byte is cast to the char with the same code (0 to 255). Control
                        // characters are shown as "." so that every cell prints something.
                        if (!char.IsControl((char)contents[i + j]))
                        {
                            e.Graphics.DrawString(new string((char)contents[i + j], 1), font_, fontAsciiBrush, coordsAscii, StringFormat.GenericTypographic);
                        }
                        else
                        {
                            e.Graphics.DrawString(".", font_, fontAsciiBrush, coordsAscii, StringFormat.GenericTypographic);
                        }

                        // Advances one ASCII cell, charSize_ + 1 pixels.
                        coordsAscii.X += charSize_ + 1;
                    }
                }

                // coordsNumber goes back to the address padding and both cursors move down one
                // row.
                coordsNumber.X = addressView_.PaddingLeft;
                coordsNumber.Y += lineHeight_;
                coordsAscii.Y += lineHeight_;
            }
            fontBrush.Dispose();
            font2Brush.Dispose();
            fontNumberBrush.Dispose();
            fontAsciiBrush.Dispose();

            //If should show the caret
            if (caretVisible_ && this.Enabled && this.Focused)
            {
                if (activeView_ == View.HexView)
                {
                    // The caret sits at the end of the selection, selectionStart_ +
                    // selectionLength_, in the active column, and is drawn only while the control
                    // is enabled and focused.
                    PointF caretCoords = selPosToScreenCoordinates(selectionStart_ + selectionLength_, View.HexView, charSize_);
                    // The bitmap's line is at x = 5, so drawing at X - 6 puts it one pixel left of
                    // the caret cell.
                    e.Graphics.DrawImage(caret_, caretCoords.X - 6, caretCoords.Y);
                }
                else
                {
                    PointF caretCoords = selPosToScreenCoordinates(selectionStart_ + selectionLength_, View.AsciiView, charSize_);
                    e.Graphics.DrawImage(caret_, caretCoords.X - 6, caretCoords.Y);
                }
            }
        }

        /// <summary>
        /// Every scroll, whether from the user or from code setting Value, ends up here. This keeps
        /// firstLine_ equal to the scroll bar and repaints.
        /// </summary>
        private void verticalScrollBar_ValueChanged(object sender, EventArgs e)
        {
            firstLine_ = verticalScrollBar.Value;
            Refresh();
        }
    }
}
