using System;
using System.Windows.Forms;
using System.Threading;

namespace PelreZo
{
    /// <summary>
    /// An instance of type HexChunk
    /// is a chunk of data.
    /// Offset holds the offset to 
    /// the first byte of the chunk and
    /// Data holds the chunk
    /// </summary>
    public class HexChunk : IComparable
    {
        private int offset_;
        private byte[] data_;

        /// <summary>
        /// The offset of the first byte
        /// of the chunk relative to the start
        /// of the data.
        /// </summary>
        public int Offset
        {
            get { return offset_; }
            set { offset_ = value; }
        }

        /// <summary>
        /// The length of the chunk.
        /// </summary>
        public int Length
        {
            get { return data_.Length; }
        }

        /// <summary>
        /// The data of this chunk.
        /// </summary>
        public byte[] Data
        {
            get { return data_; }
            set { data_ = value; }
        }

        /// <summary>
        /// Constuct a new HexChunk from its offset and data
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="data"></param>
        public HexChunk(int offset, byte[] data)
        {
            data_ = data;
            offset_ = offset;
        }
        
        /// <summary>
        /// Used to sort chunks by their offset
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null obj gets past this check and then throws NullReferenceException on h.Offset.
            HexChunk h = obj as HexChunk;
            if (obj != null && (object)h == null)
                throw new ArgumentException(string.Format(Thread.CurrentThread.CurrentCulture, 
                    Constants.WrongParameter, "obj", "HexChunk"));
            return offset_.CompareTo(h.Offset);
        }

        /// <summary>
        /// Equal only when the offsets match and both share the same array instance; content is not
        /// compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            HexChunk c = obj as HexChunk;
            if ((object)c == null)
                return false;
            return (offset_ == c.offset_) && (data_ == c.data_);
        }

        /// <summary>
        /// Both operands must be non-null; comparing a chunk with null throws and does not return
        /// false.
        /// </summary>
        public static bool operator ==(HexChunk c1, HexChunk c2)
        {
            if ((object)c1 == null)
                throw new ArgumentNullException(string.Format(Thread.CurrentThread.CurrentCulture,
                    Constants.ParameterCantBeNull, "c1"));
            if ((object)c2 == null)
                throw new ArgumentNullException(string.Format(Thread.CurrentThread.CurrentCulture,
                    Constants.ParameterCantBeNull, "c2"));
            return c1.Equals(c2);
        }

        public static bool operator !=(HexChunk c1, HexChunk c2)
        {
            if ((object)c1 == null)
                throw new ArgumentNullException(string.Format(Thread.CurrentThread.CurrentCulture,
                    Constants.ParameterCantBeNull, "c1"));
            if ((object)c2 == null)
                throw new ArgumentNullException(string.Format(Thread.CurrentThread.CurrentCulture,
                    Constants.ParameterCantBeNull, "c2"));
            return !(c1 == c2);
        }

        /// <summary>
        /// Ordering looks only at offsets.
        /// </summary>
        public static bool operator <(HexChunk c1, HexChunk c2)
        {
            if ((object)c1 == null)
                throw new ArgumentNullException(string.Format(Thread.CurrentThread.CurrentCulture,
                    Constants.ParameterCantBeNull, "c1"));
            if ((object)c2 == null)
                throw new ArgumentNullException(string.Format(Thread.CurrentThread.CurrentCulture,
                    Constants.ParameterCantBeNull, "c2"));
            return c1.offset_ < c2.offset_;
        }

        public static bool operator >(HexChunk c1, HexChunk c2)
        {
            if ((object)c1 == null)
                throw new ArgumentNullException(string.Format(Thread.CurrentThread.CurrentCulture,
                    Constants.ParameterCantBeNull, "c1"));
            if ((object)c2 == null)
                throw new ArgumentNullException(string.Format(Thread.CurrentThread.CurrentCulture,
                    Constants.ParameterCantBeNull, "c2"));
            return c1.offset_ > c2.offset_;
        }

        public override int GetHashCode()
        {
            // Hashes only the offset, which stays consistent with Equals, because equal chunks
            // have equal offsets.
            return offset_.GetHashCode();
        }
    }
}
