/*
 * Unit tests for ChunkHexModel, an editable byte buffer: each test drives it through inserts,
 * overwrites, deletions, searches or whole-buffer reads, then checks the resulting bytes. NUnit
 * calls setup before every test, so each test starts from a fresh, cleared model. Several tests
 * call InsertTest first to seed the model with the four ASCII bytes of "Test". A test marked with
 * ExpectedException passes only when the call throws ArgumentException. Main runs one test without
 * a test runner and calls setup itself first.
 */
using System;
using System.Text;
using NUnit.Framework;

using PelreZo;

namespace NetHexTests {
  public class NetHexTests {
    /// <summary>
    /// Without the setup call, the fields m and ascii would still be null and the test would throw
    /// a NullReferenceException.
    /// </summary>
    public static void Main(string[] args) {
      ChunkHexModelTests x = new ChunkHexModelTests();
      x.setup();
      x.ComplicatedTest();
    }
  }

  [TestFixture]
  public class ChunkHexModelTests {
    /// <summary>
    /// Setup rebuilds this before each test, so no state carries from one test to the next.
    /// </summary>
    ChunkHexModel m;
    ASCIIEncoding ascii;
    
    [SetUp] 
    public void setup() {
      ascii = new System.Text.ASCIIEncoding();
      m = new ChunkHexModel();
      m.Clear();
    }

    [Test] 
    public void CheckEmptyContainer() {
      Assert.AreEqual(0, m.Size);
    }

    [Test]
    public void InsertTest() {
      string o = "Test";
      m.InsertData(0, ascii.GetBytes(o));
      Assert.AreEqual(o.Length, m.Size);
    }

    [Test]
    [ExpectedException(typeof(ArgumentException))]
    public void InsertInvalidOffsetTest() {
      string o = "Test";
      m.InsertData(-5, ascii.GetBytes(o));
    }
    
    [Test]
    [ExpectedException(typeof(ArgumentException))]
    public void InsertInvalidOffsetTest2() {
      string o = "Test";
      // On an empty model the only valid insert offset is 0, which equals Size; offset 1 lies past
      // the end and is rejected.
      m.InsertData(1, ascii.GetBytes(o));
    }

    [Test]
    public void TripleInsertTest() {
      string o1 = "Test";
      string o2 = "TTTestestest";
      m.InsertData(0, ascii.GetBytes(o1));
      // Each insert pushes the later bytes right: "Test", then "T"+"Test"+"est" = "TTestest", then
      // "TT"+"Test"+"estest" = "TTTestestest".
      m.InsertData(1, ascii.GetBytes(o1));
      m.InsertData(2, ascii.GetBytes(o1));
      Assert.AreEqual(ascii.GetBytes(o2), m.GetData());
    }

    [Test]
    public void ChangeDataTest() {
      InsertTest();
      Assert.AreEqual(4, m.Size);
      m.ChangeData(0, new System.Text.ASCIIEncoding().GetBytes("ABCD"));
      Assert.AreEqual(new System.Text.ASCIIEncoding().GetBytes("ABCD"), m.GetData());
    }

    [Test]
    [ExpectedException(typeof(ArgumentException))]
    public void ChangeDataTestError() {
      InsertTest();
      Assert.AreEqual(4, m.Size);
      // Five bytes at offset 0 overrun the four existing bytes, because ChangeData only overwrites
      // and may not grow the data.
      m.ChangeData(0, new System.Text.ASCIIEncoding().GetBytes("ABCDE"));
    }

    [Test]
    public void DeleteDataTestBegin() {
      InsertTest();
      // On "Test", deleting 2 bytes at offset 0, 1 or 2 leaves "st", "Tt" or "Te" in the three
      // tests.
      m.DeleteData(0, 2);
      Assert.AreEqual(new System.Text.ASCIIEncoding().GetBytes("st"), m.GetData());
    }
    
    [Test]
    public void DeleteDataTestMiddle() {
      InsertTest();
      m.DeleteData(1, 2);
      Assert.AreEqual(new System.Text.ASCIIEncoding().GetBytes("Tt"), m.GetData());
    }
    
    [Test]
    public void DeleteDataTestEnd() {
      InsertTest();
      m.DeleteData(2, 2);
      Assert.AreEqual(new System.Text.ASCIIEncoding().GetBytes("Te"), m.GetData());
    }
    
    [Test]
    [ExpectedException(typeof(ArgumentException))]
    public void DeleteDataTestSmallOffset() {
      InsertTest();
      m.DeleteData(-1, 2);
   }
    
    [Test]
    [ExpectedException(typeof(ArgumentException))]
    public void DeleteDataTestBigOffset() {
      InsertTest();
      // Offset 10 lies past the four stored bytes.
      m.DeleteData(10, 2);
    }
    
    [Test]
    [ExpectedException(typeof(ArgumentException))]
    public void DeleteDataTestSmallSize() {
      InsertTest();
      // A zero-length delete is rejected rather than treated as doing nothing.
      m.DeleteData(0, 0);

    }
    
    [Test]
    [ExpectedException(typeof(ArgumentException))]
    public void DeleteDataTestLargeSize() {
      InsertTest();
      // 100 bytes from offset 0 run past Size 4.
      m.DeleteData(0, 100);
    }
    
    [Test]
    public void ComplicatedTest() {
      m.InsertData(0, new System.Text.ASCIIEncoding().GetBytes("This is not a text"));
      Assert.AreEqual(new System.Text.ASCIIEncoding().GetBytes("This is not a text"), m.GetData());
      // "This is not a " is 14 bytes long, so offset 14 puts the new words just before "text".
      m.InsertData(14, new System.Text.ASCIIEncoding().GetBytes("complicated "));
      Assert.AreEqual(new System.Text.ASCIIEncoding().GetBytes("This is not a complicated text"), m.GetData());
      // Offset 8 is where "not " starts, and removing its 4 bytes leaves "This is a complicated
      // text".
      m.DeleteData(8, 4);
      Assert.AreEqual(new System.Text.ASCIIEncoding().GetBytes("This is a complicated text"), m.GetData());
      // "This is a complicated " is 22 bytes long, so offset 24 is the 'x' of "text".
      m.ChangeData(24, new System.Text.ASCIIEncoding().GetBytes("s"));
      Assert.AreEqual(new System.Text.ASCIIEncoding().GetBytes("This is a complicated test"), m.GetData());      
    }

    /// <summary>
    /// The second insert splits the data into chunks, and the match runs across a chunk's end.
    /// </summary>
    [Test]
    public void FindAcrossChunks() {
      m.InsertData(0, ascii.GetBytes("This is not a text"));
      m.InsertData(14, ascii.GetBytes("complicated "));
      // After the insert, offset 12 holds the 'a' that begins the match, and Replace returns that
      // same offset.
      Assert.AreEqual(12, m.Find(ascii.GetBytes("a complicated"), 0));
      Assert.AreEqual(12, m.Replace(ascii.GetBytes("a complicated"), ascii.GetBytes("A COMPLICATED"), 0));
      Assert.AreEqual(ascii.GetBytes("This is not A COMPLICATED text"), m.GetData());
    }

    /// <summary>
    /// A shorter replacement closes the gap, and a longer one moves the bytes after it.
    /// </summary>
    [Test]
    public void ReplaceWithOtherLength() {
      m.InsertData(0, ascii.GetBytes("This is not a text"));
      // "This is " is 8 bytes long; the 15-byte result puts "text" at offset 11 for the second
      // replace.
      Assert.AreEqual(8, m.Replace(ascii.GetBytes("not a"), ascii.GetBytes("no"), 0));
      Assert.AreEqual(ascii.GetBytes("This is no text"), m.GetData());
      Assert.AreEqual(11, m.Replace(ascii.GetBytes("text"), ascii.GetBytes("long text"), 0));
      Assert.AreEqual(ascii.GetBytes("This is no long text"), m.GetData());
    }

    /// <summary>
    /// A miss, an empty pattern and a match before fromOffset all give -1, and Replace then
    /// leaves the data as it was.
    /// </summary>
    [Test]
    public void FindAndReplaceMisses() {
      InsertTest();
      Assert.AreEqual(-1, m.Find(ascii.GetBytes("x"), 0));
      Assert.AreEqual(-1, m.Find(new byte[0], 0));
      Assert.AreEqual(-1, m.Find(ascii.GetBytes("T"), 1));
      // Matching compares exact bytes, so lowercase 't' is found at 3 while 'T' is not found from
      // offset 1.
      Assert.AreEqual(3, m.Find(ascii.GetBytes("t"), 1));
      Assert.AreEqual(-1, m.Replace(ascii.GetBytes("x"), ascii.GetBytes("y"), 0));
      Assert.AreEqual(ascii.GetBytes("Test"), m.GetData());
    }

    /// <summary>
    /// 2500 bytes make three chunks; a read across a chunk's end joins them, and a read past the
    /// end is cut short.
    /// </summary>
    [Test]
    public void SetDataAndGetData() {
      byte[] d = new byte[2500];
      for (int i = 0; i < d.Length; i++)
        d[i] = (byte)(i % 251);
      // Seeding "Test" first shows that SetData replaces the content: Size is 2500, not 2504.
      InsertTest();
      m.SetData(d);
      Assert.AreEqual(2500, m.Size);
      // Offsets 998 to 1001 straddle offset 1000.
      Assert.AreEqual(new byte[] { d[998], d[999], d[1000], d[1001] }, m.GetData(998, 4));
      // Only two bytes remain from offset 2498, so a request for 10 returns 2.
      Assert.AreEqual(new byte[] { d[2498], d[2499] }, m.GetData(2498, 10));
    }

    [Test]
    [ExpectedException(typeof(ArgumentException))]
    public void GetDataPastTheEnd() {
      InsertTest();
      // Offset 5 is past Size 4; unlike an overlong length, a start past the end throws.
      m.GetData(5, 1);
    }
  }
}
