/*
 * Keeps a byte buffer as a SortedList of HexChunk pieces, each at most 1000 bytes and keyed by its
 * absolute start offset. Every edit first finds the affected chunk through GetNextChunk. Edits
 * that change the size remove chunks and add them back through InsertInChunks at new offsets, so
 * the chunks stay back to back and Size is the sum of their lengths. An edit that reaches its end
 * raises DataChanged: SetData, InsertData and DeleteData ask listeners to clear the selection, and
 * ChangeData does not.
 */
using System;
using System.Collections.Generic;

namespace PelreZo
{
	public class ChunkHexModel: IHexModel
	{
		/// <summary>
		/// Each key equals the chunk's Offset, and chunks sit back to back, so key i+1 is key i
		/// plus the length of chunk i.
		/// </summary>
		SortedList<int, HexChunk> hexChunks_ = new SortedList<int, HexChunk>();

		public ChunkHexModel()
		{
		}

		public void Clear()
		{
			// Replaces the list instead of emptying it, and raises no event.
			hexChunks_ = new SortedList<int, HexChunk>();
		}

		/// <summary>
		/// Returns the index of the chunk holding offset, or Count when offset is exactly the end
		/// of the data, which callers treat as an append. Example: with chunks at 0 (1000 bytes)
		/// and 1000 (200 bytes), offset 1100 gives 1, offset 1200 gives 2 and offset 1201 throws.
		/// </summary>
		private int GetNextChunk(int offset)
		{
			if (offset < 0)
				throw new ArgumentException(string.Format(Constants.MustBeNonNegative, "Offset"));
			int currentLength = 0;
			for(int i = 0; i < hexChunks_.Count; i++)
			{
				int chunkOffset = hexChunks_.Keys[i];
				HexChunk chunk = hexChunks_.Values[i];
				if ((offset >= chunkOffset) && (offset < chunkOffset + chunk.Length))
				{
					return i;
				}
				// After the loop currentLength is the total size, which the range check below
				// uses.
				currentLength += chunk.Length;
			}
			if (offset > currentLength)
				throw new ArgumentException(string.Format(Constants.TooLarge, "Offset"));
			return hexChunks_.Count;
		}

		private void InsertInChunks(int offset, byte[] data)
		{
			// Splits data into 1000-byte pieces with a shorter last piece: 2500 bytes at offset 10
			// become chunks at 10, 1010 and 2010 of 1000, 1000 and 500 bytes. SortedList.Add
			// throws on a key that already exists, so callers must first remove any chunk that
			// would collide.
			for (int i = 0; i < data.Length; )
			{
				// i grows in steps of 1000, so near the tail the remainder modulo 1000 equals the
				// bytes still left.
				int copySize = (i + 1000 > data.Length ? data.Length % 1000 : 1000);
				byte[] chunkData = new byte[copySize];
				Array.Copy(data, i, chunkData, 0, copySize);
				hexChunks_.Add(offset + i, new HexChunk(offset + i, chunkData));
				i += copySize;
			}
		}

		/// <summary>
		/// Adds up every chunk on each call, so the cost grows with the number of chunks.
		/// </summary>
		public int Size
		{
			get
			{
				int size = 0;
				foreach (KeyValuePair<int, HexChunk> pair in hexChunks_)
				{
					size += pair.Value.Length;
				}
				return size;
			}
		}

		/// <summary>
		/// Overwrites bytes inside the existing chunk arrays; the size does not change, so no chunk
		/// moves.
		/// </summary>
		public void ChangeData(int minOffset, byte[] newdata)
		{
			if (minOffset < 0)
				throw new ArgumentException(string.Format(Constants.MustBeNonNegative, "Offset"));
			if (minOffset + newdata.Length > this.Size)
				throw new ArgumentException(string.Format(Constants.TooLarge, "Data"));
			int dataSize = newdata.Length;
			int id = GetNextChunk(minOffset);
			int i = 0;
			for (int chunkId = id; (chunkId < hexChunks_.Count) && (i < dataSize); chunkId++)
			{
				HexChunk chunk = hexChunks_.Values[chunkId];
				byte[] chunkData = chunk.Data;
				// For the first chunk this is minOffset's position inside it. For each later
				// chunk, i has grown by exactly what the earlier chunks held, so copyStart is 0.
				int copyStart = minOffset - chunk.Offset + i;
				// Copies the smaller of the bytes still to write and the room left in this chunk.
				int copySize = dataSize - i > chunkData.Length - copyStart ? chunkData.Length - copyStart : dataSize - i;
				Array.Copy(newdata, i, chunkData, copyStart, copySize);
				i += copySize;
			}
			if (dataChanged_ != null)
				dataChanged_(this, new DataChangedEventArgs(false));
		}

		public byte[] GetData()
		{
			return GetData(0, this.Size);
		}

		/// <summary>
		/// Gathers len bytes from minOffset across as many chunks as needed.
		/// </summary>
		public byte[] GetData(int minOffset, int len)
		{
			if (minOffset < 0 || len < 0)
				throw new ArgumentException(string.Format(Constants.MustBeNonNegative, "Offset"));
			int id = GetNextChunk(minOffset);
			byte[] data = new byte[len];
			int cnt = 0;
			for (int i = id; (i < hexChunks_.Count) && (cnt < len); i++)
			{
				HexChunk chunk = hexChunks_.Values[i];
				byte[] chunkData = chunk.Data;
				int copyStart = minOffset - chunk.Offset + cnt;
				int copySize = len - cnt > chunkData.Length - copyStart ? chunkData.Length - copyStart : len - cnt;
				Array.Copy(chunkData, copyStart, data, cnt, copySize);
				cnt += copySize;
			}
			// Trims the result when less data is left than asked: 10 bytes asked at offset 1195 of
			// a 1200-byte model give 5 bytes.
			byte[] resultData = new byte[cnt];
			Array.Copy(data, 0, resultData, 0, resultData.Length);
			return resultData;
		}

		public void SetData(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("Data can't be null");
			Clear();
			InsertInChunks(0, data);
			if (dataChanged_ != null)
				dataChanged_(this, new DataChangedEventArgs(true));
		}

		/// <summary>
		/// Moves every chunk from index id onward by offset bytes, adding each back under its new
		/// key. A positive shift runs from the last chunk backward.
		/// </summary>
		private void MoveChunks(int id, int offset)
		{
			if (offset == 0)
				return;
			if (offset > 0)
			{
				for (int i = hexChunks_.Count - 1; i >= id; i--)
				{
					HexChunk chunk = hexChunks_.Values[i];
					byte[] data = chunk.Data;
					int chunkOffset = chunk.Offset;
					hexChunks_.RemoveAt(i);
					InsertInChunks(chunkOffset + offset, data);
				}
			}
			else
			{
				for (int i = id; i < hexChunks_.Count; i++)
				{
					HexChunk chunk = hexChunks_.Values[i];
					byte[] data = chunk.Data;
					int chunkOffset = chunk.Offset;
					hexChunks_.RemoveAt(i);
					InsertInChunks(chunkOffset + offset, data);
				}
			}
		}

		/// <summary>
		/// Inserting at the end just appends. Otherwise the chunk holding offset is split: its head
		/// stays where it is, the chunks after it move up by data.Length, and the new bytes plus
		/// that chunk's tail are added at offset.
		/// </summary>
		public void InsertData(int offset, byte[] data)
		{
			if (offset < 0)
				throw new ArgumentException(string.Format(Constants.MustBeNonNegative, "Offset"));
			if (data == null)
				throw new ArgumentException(string.Format(Constants.ParameterCantBeNull, "Data"));
			int id = GetNextChunk(offset);
			if (id == hexChunks_.Count)
			{
				InsertInChunks(offset, data);
				if (dataChanged_ != null)
					dataChanged_(this, new DataChangedEventArgs(true));
				return;
			}
			HexChunk chunk = hexChunks_.Values[id];
			byte[] originalData = chunk.Data;
			// When inserting at a chunk's start, headData is not used, off stays 0 and insertSize
			// stays data.Length.
			byte[] headData = chunk.Data;
			int off = 0;
			int insertSize = data.Length;
			if (chunk.Offset != offset)
			{
				headData = new byte[offset - chunk.Offset];
				off = headData.Length;
				// Example: for a chunk at 1000 of 1000 bytes, inserting 3 bytes at 1400 keeps a
				// 400-byte head, moves the later chunks up by 3 and adds 3 + 600 = 603 bytes at
				// 1400.
				insertSize += originalData.Length - headData.Length;
				Array.Copy(originalData, 0, headData, 0, headData.Length);
				hexChunks_.RemoveAt(id);
				InsertInChunks(chunk.Offset, headData);
				MoveChunks(id + 1, data.Length);
			}
			else
			{
				// The whole chunk moves up by data.Length, so only the new bytes are then added at
				// offset.
				MoveChunks(id, data.Length);
			}
			byte[] insertToHexChunk = new byte[insertSize];
			Array.Copy(data, 0, insertToHexChunk, 0, data.Length);
			Array.Copy(originalData, off, insertToHexChunk, data.Length, insertSize - data.Length);
			InsertInChunks(offset, insertToHexChunk);
			if (dataChanged_ != null)
				dataChanged_(this, new DataChangedEventArgs(true));
		}

		/// <summary>
		/// Visits chunks from the last back to the one holding offset.
		/// </summary>
		public void DeleteData(int offset, int length)
		{
			if (offset < 0)
				throw new ArgumentException(string.Format(Constants.MustBeNonNegative, "Offset"));
			if (length <= 0)
				throw new ArgumentException(string.Format(Constants.MustBeNonNegative, "Length"));
			if (offset + length > this.Size)
				throw new ArgumentException(Constants.InvalidRange);
			int id = GetNextChunk(offset);
			if (id == hexChunks_.Count)
				return;
			int dataLength = length;

			for (int i = hexChunks_.Count - 1; i >= id; i--)
			{
				HexChunk chunk = hexChunks_.Values[i];
				// Matches a chunk that lies wholly inside the range, or one that holds the range's
				// last byte.
				if (((chunk.Offset >= offset) && (chunk.Offset + chunk.Length <= offset + dataLength))
					|| (((offset + dataLength) > chunk.Offset) && ((offset + dataLength) <= chunk.Offset + chunk.Length)))
				{
					int chunkOffset = chunk.Offset;
					int chunkLength = chunk.Data.Length;
					// startShift counts the bytes kept before the range and endShift those kept
					// after it. Example: for a chunk at 1000 of 1000 bytes, deleting 10 bytes at
					// 1500 gives 500 and 490, so a 990-byte chunk replaces it and the chunks after
					// it move back by 10.
					int startShift	= offset < chunkOffset ? 0 : offset - chunkOffset;
					int endShift	= offset + dataLength < chunkOffset + chunkLength ? chunkOffset + chunkLength - (offset + dataLength) : 0;
					if (endShift < 0)
						return;
					byte[] data = new byte[startShift + endShift];
					Array.Copy(chunk.Data, 0, data, 0, startShift);
					Array.Copy(chunk.Data, chunk.Data.Length - endShift, data, startShift, endShift);
					hexChunks_.RemoveAt(i);
					if (data.Length != 0)
					{
						InsertInChunks(chunkOffset, data);
						MoveChunks(i + 1, data.Length - chunkLength);
					}
					else
					{
						MoveChunks(i, data.Length - chunkLength);
					}
					// Shrinks the range by the bytes taken from this chunk, so earlier chunks are
					// checked against only what is left to delete.
					dataLength -= chunkLength - (startShift + endShift);
				}
			}
			if (dataChanged_ != null)
				dataChanged_(this, new DataChangedEventArgs(true));
		}

		/// <summary>
		/// Returns the offset of the first match at or after fromOffset, or -1, and also -1 for an
		/// empty pattern.
		/// </summary>
		public int Find(byte[] findData, int fromOffset)
		{
			if (findData.Length == 0)
				return -1;
			
			int idx = GetNextChunk(fromOffset);
			
			for (int i = idx; i < hexChunks_.Count; i++)
			{
				HexChunk chunk = hexChunks_.Values[i];
				byte[] chunkData = chunk.Data;
				for (int j = 0; j < chunkData.Length; j++)
				{
					// In the first chunk the scan jumps forward to fromOffset.
					if (i == idx && j == 0)
						j += fromOffset - chunk.Offset;
					if (findData[0] == chunkData[j])
					{
						// The bytes are read through GetData, so a pattern split across two chunks
						// is found.
						byte[] candidate = GetData(chunk.Offset + j, findData.Length);
						// Near the end of the data, candidate can be shorter than findData; then
						// the last index is never reached and no match is reported.
						for (int k = 0; k < candidate.Length; k++)
						{
							if (findData[k] != candidate[k])
								break;
							if (findData[k] == candidate[k] && k == findData.Length - 1)
								return chunk.Offset + j;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Puts repData in place of the first match and returns its offset, or -1; a replacement of
		/// the match's length is overwritten in place, one of another length moves the bytes after it.
		/// </summary>
		public int Replace(byte[] findData, byte[] repData, int fromOffset)
		{
			int offset = Find(findData, fromOffset);
			if (offset != -1)
			{
				if (repData.Length == findData.Length)
					ChangeData(offset, repData);
				else
				{
					DeleteData(offset, findData.Length);
					InsertData(offset, repData);
				}
			}
			else
				return -1;
			return offset;
		}
		
		event EventHandler<DataChangedEventArgs> dataChanged_;
		public event EventHandler<DataChangedEventArgs> DataChanged
		{
			add { dataChanged_ += value; }
			remove { dataChanged_ -= value; }
		}
	}
}
