/*
 * Drives a NetHex control through simulated key presses, clicks, drags and paints, then checks the
 * bytes, caret, selection and pane colours that result. DrivenNetHex calls the control's protected
 * input and paint handlers directly, so no window or message loop is needed. The fixture measures
 * character width and line height the way the control does, and uses them to turn panes, lines and
 * nibbles into pixel coordinates. Each test gets a fresh 600 by 150 control from setup, which
 * teardown disposes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;

using PelreZo;

namespace NetHexTests {
  /// <summary>
  /// A NetHex that a test drives as a user does, through its protected input and paint methods.
  /// </summary>
  public class DrivenNetHex : NetHex {
    /// <summary>
    /// Paints the whole client area into a new bitmap of the control's size; the caller owns the
    /// bitmap and must dispose it.
    /// </summary>
    public Bitmap PaintToBitmap() {
      Bitmap bitmap = new Bitmap(Width, Height);
      using (Graphics g = Graphics.FromImage(bitmap))
        OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, Width, Height)));
      return bitmap;
    }

    public void Press(char c) {
      OnKeyPress(new KeyPressEventArgs(c));
    }

    public void Key(Keys keys) {
      OnKeyDown(new KeyEventArgs(keys));
    }

    public void ClickAt(int x, int y) {
      // A click count of 1 with the left button makes this a single press that places the caret.
      OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
    }

    public void Drag(int x, int y) {
      // A click count of 0 with the left button held is a drag, which moves the selection's caret
      // end.
      OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0));
    }
  }

  [TestFixture]
  public class NetHexControlTests {
    DrivenNetHex hex;
    /// <summary>
    /// Width of one monospaced character in whole pixels, and the pixel pitch of one line; layout
    /// helpers and click coordinates are built from them.
    /// </summary>
    int charSize;
    int lineHeight;

    [SetUp]
    public void setup() {
      hex = new DrivenNetHex();
      hex.Size = new Size(600, 150);
      // The width of one character as OnPaint measures it; each line is two pixels taller than
      // the font.
      using (Bitmap b = new Bitmap(1, 1))
      using (Graphics g = Graphics.FromImage(b)) {
        // Subtracting the two widths removes the fixed overhead that MeasureString adds to any
        // string, and the cast truncates the result to whole pixels.
        charSize = (int)(g.MeasureString("00", hex.Font, 0, StringFormat.GenericTypographic).Width
          - g.MeasureString("0", hex.Font, 0, StringFormat.GenericTypographic).Width);
      }
      lineHeight = hex.Font.Height + 2;
    }

    [TearDown]
    public void teardown() {
      hex.Dispose();
    }

    byte[] data() {
      // Reads every byte the model holds, from offset 0 to its size.
      return hex.HexModel.GetData(0, hex.HexModel.Size);
    }

    int hexPaneStart() {
      // The address pane's width is one character per address digit plus its left and right
      // padding.
      return hex.AddressView.AddressBytes * charSize + hex.AddressView.PaddingLeft + hex.AddressView.PaddingRight;
    }

    int textPaneStart() {
      // Skips the hex pane: two digits per byte, one spacing gap between each pair of neighbouring
      // columns (with 16 bytes and 4 per column that is 3 gaps), plus its padding.
      return hexPaneStart() + 2 * hex.BytesPerLine * charSize
        + (hex.BytesPerLine / hex.HexView.BytesPerColumn - 1) * hex.HexView.ColumnSpacing
        + hex.HexView.PaddingLeft + hex.HexView.PaddingRight;
    }

    /// <summary>
    /// The colours met from left to right in the gap below the first line, where no text is drawn.
    /// </summary>
    List<Color> panes() {
      List<Color> colours = new List<Color>();
      using (Bitmap b = hex.PaintToBitmap()) {
        for (int x = 0; x < b.Width; x++) {
          // Row Font.Height + 1 lies in the two-pixel gap under the first line, so only pane
          // backgrounds and separators show there.
          Color c = b.GetPixel(x, hex.Font.Height + 1);
          // Compares ARGB values, because a known colour such as Color.White is not Equal to the
          // same colour read back by GetPixel.
          if (colours.Count == 0 || colours[colours.Count - 1].ToArgb() != c.ToArgb())
            colours.Add(c);
        }
      }
      return colours;
    }

    static void assertColours(Color[] expected, List<Color> actual) {
      Assert.AreEqual(expected.Length, actual.Count);
      for (int i = 0; i < expected.Length; i++)
        Assert.AreEqual(expected[i].ToArgb(), actual[i].ToArgb());
    }

    [Test]
    public void PaintShowsThePanes() {
      hex.HexModel.SetData(new ASCIIEncoding().GetBytes("Hello, NetHex!"));
      // Address background, separator, hex background, separator, text background, from left to
      // right.
      assertColours(new Color[] { Color.Gainsboro, Color.Black, Color.White, Color.Black, Color.LemonChiffon }, panes());
    }

    [Test]
    public void HiddenViewLeavesNoPane() {
      hex.HexModel.SetData(new byte[20]);
      hex.AddressView.Visible = false;
      assertColours(new Color[] { Color.White, Color.Black, Color.LemonChiffon }, panes());
      hex.AddressView.Visible = true;
      hex.HexView.Visible = false;
      // With the hex pane hidden, the address pane runs straight into the text pane and no
      // separator appears between them.
      assertColours(new Color[] { Color.Gainsboro, Color.LemonChiffon }, panes());
    }

    [Test]
    public void HexDigitsOverwriteNibbles() {
      int valueChanges = 0;
      hex.ValueChanged += delegate { valueChanges++; };
      hex.HexModel.SetData(new byte[] { 0x3C, 0x00 });
      // The caret counts nibbles, so caret 0 is the high nibble of byte 0: 0x3C becomes 0xAC and
      // the caret moves to the low nibble.
      hex.Press('a');
      Assert.AreEqual(new byte[] { 0xAC, 0x00 }, data());
      Assert.AreEqual(1, hex.SelectionStart);
      hex.Press('5');
      Assert.AreEqual(new byte[] { 0xA5, 0x00 }, data());
      Assert.AreEqual(2, hex.SelectionStart);
      // ValueChanged fires once for each typed digit.
      Assert.AreEqual(2, valueChanges);
    }

    [Test]
    public void HexTypingThatChangesNothing() {
      hex.HexModel.SetData(new byte[] { 0x3C });
      // The first three presses are each ignored: 'g' is not a hex digit, ReadOnly blocks edits,
      // and a caret past the last byte does not append.
      hex.Press('g');
      hex.ReadOnly = true;
      hex.Press('1');
      hex.ReadOnly = false;
      // An offset equal to the data size is accepted and puts the caret just past the end.
      hex.ScrollToByte(1);
      hex.Press('1');
      Assert.AreEqual(new byte[] { 0x3C }, data());
    }

    [Test]
    public void TypingInTextPane() {
      hex.HexModel.SetData(new byte[3]);
      // Tab moves input from the hex pane to the text pane and back.
      hex.Key(Keys.Tab);
      Assert.AreEqual(NetHex.View.AsciiView, hex.ActiveView);
      hex.Press('Z');
      hex.Press('q');
      Assert.AreEqual(new byte[] { (byte)'Z', (byte)'q', 0 }, data());
      // One typed character writes a whole byte, yet the caret still counts nibbles: two bytes
      // give 4.
      Assert.AreEqual(4, hex.SelectionStart);
      hex.Key(Keys.Tab);
      Assert.AreEqual(NetHex.View.HexView, hex.ActiveView);
    }

    [Test]
    public void ArrowsStayInsideTheData() {
      hex.HexModel.SetData(new byte[20]);
      hex.Key(Keys.Left);
      hex.Key(Keys.Up);
      Assert.AreEqual(0, hex.SelectionStart);
      hex.Key(Keys.Right);
      Assert.AreEqual(1, hex.SelectionStart);
      hex.Key(Keys.Down);
      // With 16 bytes per line a line is 32 nibbles, so Down from 1 lands on 33.
      Assert.AreEqual(33, hex.SelectionStart);
      hex.Key(Keys.Down);
      // 33 + 32 = 65 lies past the 40 nibbles of data, so the caret clamps to 40.
      Assert.AreEqual(40, hex.SelectionStart);
      hex.Key(Keys.Right);
      Assert.AreEqual(40, hex.SelectionStart);
      hex.Key(Keys.Up);
      hex.Key(Keys.Left);
      // Up from 40 gives 8, and Left gives 7.
      Assert.AreEqual(7, hex.SelectionStart);
    }

    [Test]
    public void ShiftArrowsSelect() {
      hex.HexModel.SetData(new byte[20]);
      hex.Key(Keys.Right | Keys.Shift);
      hex.Key(Keys.Right | Keys.Shift);
      Assert.AreEqual(0, hex.SelectionStart);
      Assert.AreEqual(2, hex.SelectionLength);
      hex.Key(Keys.Left | Keys.Shift);
      Assert.AreEqual(1, hex.SelectionLength);
      hex.Key(Keys.Down | Keys.Shift);
      hex.Key(Keys.Down | Keys.Shift);
      // The caret end went 1 to 33 and then clamped to 40, so from anchor 0 the selection length
      // is 40.
      Assert.AreEqual(40, hex.SelectionLength);
      hex.Key(Keys.Up | Keys.Shift);
      // Up moves the caret end from 40 back to 8.
      Assert.AreEqual(8, hex.SelectionLength);
      // An arrow without Shift drops the selection at its caret end.
      hex.Key(Keys.Right);
      Assert.AreEqual(9, hex.SelectionStart);
      Assert.AreEqual(0, hex.SelectionLength);
    }

    [Test]
    public void PagesStayInsideTheData() {
      hex.HexModel.SetData(new byte[3000]);
      hex.Key(Keys.Next);
      int page = hex.SelectionStart;
      // A page moves by whole lines of 32 nibbles and never by zero.
      Assert.AreEqual(0, page % 32);
      Assert.Greater(page, 0);
      hex.Key(Keys.Next | Keys.Shift);
      // Shift extends from the caret by one page, so the selection runs from page to 2 * page.
      Assert.AreEqual(page, hex.SelectionLength);
      // Page Up first drops the selection at its caret end, two pages down.
      hex.Key(Keys.Prior);
      Assert.AreEqual(page, hex.SelectionStart);
      hex.Key(Keys.Prior);
      Assert.AreEqual(0, hex.SelectionStart);
      hex.Key(Keys.Prior | Keys.Shift);
      // At the start, Shift+Page Up cannot move and leaves an empty selection.
      Assert.AreEqual(0, hex.SelectionLength);
      hex.HexModel.SetData(new byte[20]);
      hex.Key(Keys.Next);
      // Twenty bytes fit in less than a page, so Page Down clamps to the end at nibble 40.
      Assert.AreEqual(40, hex.SelectionStart);
    }

    [Test]
    public void ClicksPlaceTheCaret() {
      hex.HexModel.SetData(new byte[40]);
      // A paint runs before the clicks, as it would on screen; the bitmap is thrown away.
      hex.PaintToBitmap().Dispose();
      // The fourth nibble of the second line.
      hex.ClickAt(hexPaneStart() + hex.HexView.PaddingLeft + 3 * charSize + charSize / 2, lineHeight + 1);
      Assert.AreEqual(NetHex.View.HexView, hex.ActiveView);
      Assert.AreEqual(32 + 3, hex.SelectionStart);
      // The sixth byte of the first line.
      hex.ClickAt(textPaneStart() + hex.AsciiView.PaddingLeft + 5 * (charSize + 1) + 1, 1);
      Assert.AreEqual(NetHex.View.AsciiView, hex.ActiveView);
      // A text-pane click lands on a whole byte, so the sixth byte gives nibble 5 * 2 = 10.
      Assert.AreEqual(10, hex.SelectionStart);
      // Below the data the caret stops at its end.
      hex.ClickAt(textPaneStart() + hex.AsciiView.PaddingLeft + 1, 5 * lineHeight + 1);
      // Forty bytes fill only two and a half lines, so a click on line five clamps to nibble 80.
      Assert.AreEqual(80, hex.SelectionStart);
    }

    [Test]
    public void DragSelects() {
      hex.HexModel.SetData(new byte[40]);
      hex.PaintToBitmap().Dispose();
      // x is the middle of the first hex digit; each further digit is one charSize to the right.
      int x = hexPaneStart() + hex.HexView.PaddingLeft + charSize / 2;
      hex.ClickAt(x + 2 * charSize, 1);
      hex.Drag(x + 3 * charSize, lineHeight + 1);
      Assert.AreEqual(2, hex.SelectionStart);
      // The anchor is nibble 2, and the drag end is nibble 3 of the second line, 32 + 3 = 35.
      Assert.AreEqual(35 - 2, hex.SelectionLength);
      hex.Drag(x, 1);
      // Dragging back before the anchor, to nibble 0, makes the length negative: 0 - 2.
      Assert.AreEqual(-2, hex.SelectionLength);
    }

    /// <summary>
    /// The model the control starts with drives the scroll range, so a far offset can be reached.
    /// </summary>
    [Test]
    public void ScrollToByteInStartingModel() {
      hex.HexModel.SetData(new byte[3000]);
      hex.ScrollToByte(2990);
      // The caret lands on the high nibble of byte 2990, which is nibble 5980.
      Assert.AreEqual(2 * 2990, hex.SelectionStart);
    }

    [Test]
    public void ScrollToByteOutsideTheData() {
      hex.HexModel.SetData(new byte[10]);
      Assert.Throws<ArgumentException>(delegate { hex.ScrollToByte(-1); });
      // Offsets from 0 up to the data size are accepted; only those outside that range throw.
      Assert.Throws<ArgumentException>(delegate { hex.ScrollToByte(11); });
    }

    /// <summary>
    /// Longer lines shrink the scroll range, and the first line is clamped to it.
    /// </summary>
    [Test]
    public void BytesPerLineClampsFirstLine() {
      hex.HexModel.SetData(new byte[3000]);
      hex.ScrollToByte(2990);
      hex.BytesPerLine = 32;
      // The test passes if this paint throws nothing once the scroll position has to fit the
      // shorter range of 32-byte lines.
      hex.PaintToBitmap().Dispose();
    }

    [Test]
    public void InvalidSettings() {
      Assert.Throws<ArgumentException>(delegate { hex.BytesPerLine = 0; });
      Assert.Throws<ArgumentException>(delegate { hex.HexView.BytesPerColumn = 0; });
      Assert.Throws<ArgumentException>(delegate { hex.HexView.ColumnSpacing = 0; });
      // Zero is accepted for AddressBytes and padding; only negative values throw, while counts
      // and spacing must be at least 1.
      Assert.Throws<ArgumentException>(delegate { hex.AddressView.AddressBytes = -1; });
      Assert.Throws<ArgumentException>(delegate { hex.AsciiView.PaddingLeft = -1; });
      Assert.Throws<ArgumentException>(delegate { hex.HexView.PaddingRight = -1; });
    }

    [Test]
    public void NullModelOrView() {
      Assert.Throws<ArgumentNullException>(delegate { hex.HexModel = null; });
      Assert.Throws<ArgumentNullException>(delegate { hex.HexView = null; });
      Assert.Throws<ArgumentNullException>(delegate { hex.AddressView = null; });
      Assert.Throws<ArgumentNullException>(delegate { hex.AsciiView = null; });
    }

    [Test]
    public void ConverterBuildsAsciiView() {
      Hashtable values = new Hashtable();
      values["BackgroundColor"] = Color.Black;
      values["FontColor"] = Color.Lime;
      values["HighlightColor"] = Color.Blue;
      values["PaddingLeft"] = 3;
      values["PaddingRight"] = 4;
      values["Visible"] = false;
      // CreateInstance builds the view from a dictionary keyed by property name; no type
      // descriptor context is needed here.
      AsciiView view = (AsciiView)new AsciiViewConverter().CreateInstance(null, values);
      Assert.AreEqual(Color.Black, view.BackgroundColor);
      Assert.AreEqual(Color.Lime, view.FontColor);
      Assert.AreEqual(Color.Blue, view.HighlightColor);
      Assert.AreEqual(3, view.PaddingLeft);
      Assert.AreEqual(4, view.PaddingRight);
      Assert.IsFalse(view.Visible);
    }

    [Test]
    public void SizeChangesClearTheSelection() {
      ChunkHexModel model = new ChunkHexModel();
      model.SetData(new byte[20]);
      hex.HexModel = model;
      hex.SelectionStart = 4;
      hex.SelectionLength = 6;
      model.ChangeData(0, new byte[] { 1 });
      // An overwrite that keeps the data size leaves the selection as it was.
      Assert.AreEqual(4, hex.SelectionStart);
      Assert.AreEqual(6, hex.SelectionLength);
      model.InsertData(0, new byte[] { 2 });
      // An insert changes the size, which resets the selection to start 0 and length 0; a delete
      // does the same below.
      Assert.AreEqual(0, hex.SelectionStart);
      Assert.AreEqual(0, hex.SelectionLength);
      hex.SelectionStart = 4;
      hex.SelectionLength = 6;
      model.DeleteData(0, 1);
      Assert.AreEqual(0, hex.SelectionStart);
      Assert.AreEqual(0, hex.SelectionLength);
    }
  }
}
