using System;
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
    public Bitmap Paint() {
      Bitmap bitmap = new Bitmap(Width, Height);
      using (Graphics g = Graphics.FromImage(bitmap))
        OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, Width, Height)));
      return bitmap;
    }
  }

  [TestFixture]
  public class NetHexControlTests {
    DrivenNetHex hex;

    [SetUp]
    public void setup() {
      hex = new DrivenNetHex();
      hex.Size = new Size(600, 150);
    }

    [TearDown]
    public void teardown() {
      hex.Dispose();
    }

    /// <summary>
    /// The model the control starts with drives the scroll range, so a far offset can be reached.
    /// </summary>
    [Test]
    public void ScrollToByteInStartingModel() {
      hex.HexModel.SetData(new byte[3000]);
      hex.ScrollToByte(2990);
      Assert.AreEqual(2 * 2990, hex.SelectionStart);
    }

    /// <summary>
    /// Longer lines shrink the scroll range, and the first line is clamped to it.
    /// </summary>
    [Test]
    public void BytesPerLineClampsFirstLine() {
      hex.HexModel.SetData(new byte[3000]);
      hex.ScrollToByte(2990);
      hex.BytesPerLine = 32;
      hex.Paint().Dispose();
    }
  }
}
