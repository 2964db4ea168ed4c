using System;
using System.ComponentModel;
using System.Collections;
using System.Text;
namespace PelreZo
{
	/// <summary>
	/// Holds the data as HexChunk objects in a SortedList keyed by each chunk's start offset.
	/// Chunks are meant to be contiguous, and InsertInChunks keeps each one at no more than 1000
	/// bytes.
	/// </summary>
	public class DefaultHexModel:Component,HexModel
	{
		private SortedList hexChunks_ = new SortedList();
		ArrayList observers_ = new ArrayList();

		public DefaultHexModel()
		{			
            ASCIIEncoding asciiEnc = new ASCIIEncoding();

            // A new model starts with sample ASCII text, so a freshly placed control shows
            // content.
            InsertData(0, asciiEnc.GetBytes("Take heed and bear witness " +
                                            " to the truths " +
                                            " that lie herein, for they" +
                                            " are the last legacy of the Horadrim.  " +
                                            "There is a war that rages" +
                                            " on even now,  " +
                                            "beyond the fields that we know " +
                                            "- between the Utopian " +
                                            " Kingdoms of the " +
                                            " High Heavens and the chaotic " +
                                            " Pits of the " +
                                            " Burning Hells. This war is known as the " +
                                            " Great Conflict,  " +
                                            "and it has " +
                                            " raged and burned longer" +
                                            " than any of the stars in the sky.  " +
                                            "Neither side ever gains sway for long " +
                                            " as the forces of light and darkness" +
                                            " constantly vie for control over all creation."));
		}

		public void AddObserver(RALBETIAHexEdit hexControl)
		{
			observers_.Add(hexControl);
		}

		public void RemoveObserver(RALBETIAHexEdit hexControl)
		{
			observers_.Remove(hexControl);
		}

		/// <summary>
		/// Every change notifies all observers; insertions and deletions pass true so editors drop
		/// selections that may no longer be valid.
		/// </summary>
		private void notifyObservers(bool invalidateSelection)
		{
			foreach (RALBETIAHexEdit control in observers_)
				control.DataChanged(new DataChangedArguments(invalidateSelection));
		}

		public void Clear()
		{
			// Observers are not notified here, and the list of observers is kept.
			hexChunks_ = new SortedList();
		}

		/// <summary>
		/// Linear scan for the index of the chunk holding the offset. If no chunk holds it, the
		/// result is Count, which callers read as "at or past the end".
		/// </summary>
		private int GetNextChunk(int offset)
		{
			for (int i=0;i<hexChunks_.Count;i++)
			{
				int key = (int)hexChunks_.GetKey(i);
				HexChunk chunk = (HexChunk)hexChunks_.GetByIndex(i);
				if (offset >= key &&
					offset < key + chunk.Length)
				{
					return i;
				}
			}
			return hexChunks_.Count;
		}

		/// <summary>
		/// Method to move all chunks from the id to the back (if offset > 0) or from the
		/// id to the end (if offset < 0) to a new Offset, currentOffset + offset.
		/// </summary>
		/// <param name="id">index of the first chunk which will be moved</param>
		/// <param name="offset">offset to be added to the currentOffset</param>
		private void MoveChunks(int id, int offset)
		{
			if (offset == 0)
				return;
			// When shifting forward, the loop runs from the last chunk back, so a re-added key
			// never lands on a chunk that is still waiting to move. SortedList.Add throws on a
			// duplicate key.
			if (offset > 0)
			{
				for (int i=hexChunks_.Count-1; i>=id; i--)
				{
					HexChunk chunk = (HexChunk)hexChunks_.GetByIndex(i);
					byte[] chunkData = chunk.Data;
					int chunkOffset = chunk.Offset;
					hexChunks_.RemoveAt(i);
					// Re-adding the chunk re-splits its data into blocks of at most 1000 bytes
					// under the new key.
					InsertInChunks(chunkOffset+offset,chunkData);
				}
			}
			else
			{
				for (int i=id; i<hexChunks_.Count; i++)
				{
					HexChunk chunk = (HexChunk)hexChunks_.GetByIndex(i);
					byte[] chunkData = chunk.Data;
					int chunkOffset = chunk.Offset;
					hexChunks_.RemoveAt(i);
					InsertInChunks(chunkOffset+offset, chunkData);
				}
			}
		}

		/// <summary>
		/// Adds the data as consecutive chunks of up to 1000 bytes. For example, 2500 bytes at
		/// offset 0 give keys 0, 1000 and 2000 with lengths 1000, 1000 and 500.
		/// </summary>
		private void InsertInChunks(int offset, byte[] data)
		{
			//break data into chunks of 1000 bytes and store them
			for (int i=0; i<data.Length; i+=1000)
			{
				// Only the final piece can be shorter; it gets the remainder, data.Length % 1000.
				int chunkLength = (i+1000 > data.Length) ? data.Length%1000 : 1000;
				byte[] chunkData = new byte[chunkLength];
				Array.Copy(data,i,chunkData,0,chunkLength);
				// Throws if a chunk already starts at offset+i, so callers must first remove or
				// move the chunks at those keys.
				hexChunks_.Add(offset+i, new HexChunk(offset+i,chunkData));
			}
		}

		/// <summary>
		/// Method giving the current size of the displayed data.
		/// i.e. the sum of the sizes of all HexChunks in hexChunks_.
		/// </summary>
		/// <returns>return the current size</returns>
		public int GetSize()
		{
			int size=0;
			for (int i=0; i<hexChunks_.Count; i++)
			{
				HexChunk chunk = (HexChunk)hexChunks_.GetByIndex(i);
				size += chunk.Data.Length;
			}
			return size;
		}

		/// <summary>
		/// Method to change one ore more bytes at a specified offset.
		/// </summary>
		/// <param name="minOffset">first position in data that will
		/// be changed</param>
		/// <param name="newdata">the new data</param>
		public void ChangeData(int minOffset, byte[] newdata)
		{
			// Overwrites bytes in place and never grows the data. Bytes past the last chunk are
			// dropped, and the observers are still notified.
			int newLength = newdata.Length;
			int startChunk = GetNextChunk(minOffset);
			for (int i=0,id=startChunk;id<hexChunks_.Count && i<newLength;id++)
			{
				HexChunk chunk = (HexChunk)hexChunks_.GetByIndex(id);
				// Only the first chunk starts inside itself. After that, i has moved forward by
				// exactly the bytes that chunk had left, so later chunks start at 0.
				int offset = minOffset - chunk.Offset + i;
				//len = min{length of newdata-copied bytes, length of chunk}
				int len = (newLength-i > chunk.Data.Length-offset) ?
							chunk.Data.Length - offset :
							newLength - i;
				//copy data to chunk 
				Array.Copy(newdata, i, chunk.Data, offset, len);
				i += len;
			}
			notifyObservers(false);
		}

		/// <summary>
		/// Method to get the data from a certain position.
		/// The result will be no longer, then the demanded length.
		/// </summary>
		/// <param name="minOffset">the position from which data should
		/// be returned</param>
		/// <param name="len">the demanded length of the data</param>
		/// <returns>The demanded data, as byte array.</returns>
		public byte[] GetData(int minOffset, int len)
		{
			// searching the first chunk, where newdata-bytes will be copied
			int startChunk = GetNextChunk(minOffset);
			// allocate space to save all the data
			// as this method returns only the presented parts
			// of given length
			// this is the biggest possible place needed
			byte[] data = new byte[len];
			int i = 0;
			//searching all chunks containing data, to copy it
			for (int id=startChunk; id<hexChunks_.Count && i<len;id++)
			{
				HexChunk chunk = (HexChunk)hexChunks_.GetByIndex(id);
				int offset = minOffset - chunk.Offset + i;
				// the length to be copied
				int newLength = (len-i > chunk.Data.Length-offset) ?
					chunk.Data.Length - offset :
					len - i;
				// copy relevant data from chunk to right position
				// in big data-array
				Array.Copy(chunk.Data, offset, data, i, newLength);
				// take the increase of length into account
				i += newLength;
			}
			// allocate array to save all bytes that couldbe found
			byte[] outData = new byte[i];
			// Trims the buffer to the bytes actually copied, so the caller can compare the
			// returned length with len.
			Array.Copy(data,0,outData,0,outData.Length);
			return outData;
		}

		/// <summary>
		/// Method to insert data from a certain position
		/// Therefore bytes at and behind this position will be moved backward,
		/// offset + length.
		/// </summary>
		/// <param name="offset">The position where the data will be inserted.</param>
		/// <param name="data">The data to be inserted</param>
		public void InsertData(int offset, byte[] data)
		{
			// get the chunk where new bytes will be copied in
			int chunkId = GetNextChunk(offset);
			// Offset is at or past the end, so the data is appended with no chunks to move.
			if (chunkId == hexChunks_.Count)
			{
				// if at the end of hexChunks_
				// insert the new data, this will behave as the ChangeData
				// method
				InsertInChunks(offset,data);
				notifyObservers(true);
			}
			else
			{
				// if not at the the end, we will have to split a chunk
				// this is necessary, as there will be data behind data
				// and data will  not overwrite the next chunk
				HexChunk insertCandidate = (HexChunk)hexChunks_.GetByIndex(chunkId);
				byte[] insertData = insertCandidate.Data;
				byte[] firstChunk = insertCandidate.Data;
				int firstOffset = insertCandidate.Offset;
				// Counts the leading bytes of the chunk that stay in place ahead of the inserted
				// data.
				int skippedBytes=0;
				int length = data.Length;
				// if data will be added not at the beginning of the chunk
				if (insertCandidate.Offset != offset)
				{
					// create new chunk containing all data from the
					// chunk till the first modified bytes
					// new length is offset of the first modified byte
					firstChunk = new byte[offset - insertCandidate.Offset];
					// we will have to skip all bytes from the beginning
					// in insertData
					skippedBytes = firstChunk.Length;
					// add length of bytes to be moved backwards
					length += insertData.Length - firstChunk.Length;
					// copy relevant data from insertData to firstChunk
					Array.Copy(insertData,0,firstChunk,0,firstChunk.Length);
					// remove chunk from chunk list
					hexChunks_.RemoveAt(chunkId);
					// insert firstChunk instead of the removed one
					InsertInChunks(firstOffset,firstChunk);
					// move the chunks behind backward
					MoveChunks(chunkId+1,data.Length);
				}
				else
				{
					// if new data are added at the beginning of the chunk
					// all bytes in this and the following chunks will have to
					// be moved backwards, they will be moved in InsertInChunks
					MoveChunks(chunkId,data.Length);
				}
				// Filled with the new bytes first and then the old tail, and stored from offset
				// on, so the old bytes end up data.Length further on.
				byte[] newData = new byte[length];
				// copy new data at the beginning of newData
				Array.Copy(data,0,newData,0,data.Length);
				// copy (old) remaining data behind new data
				Array.Copy(insertData,skippedBytes,newData,data.Length,length-data.Length);
				// (re)insert data into chunks
				InsertInChunks(offset,newData);
				notifyObservers(true);
			}
		}

		/// <summary>
		/// Method to delete some bytes at a certain position.
		/// All bytes behind these positions will be moved forward.
		/// </summary>
		/// <param name="offset">position where the data will be deleted</param>
		/// <param name="length">number of bytes to be deleted</param>
		public void DeleteData(int offset, int length)
		{
			//Get chunk at the position where data have to be deleted
			int chunkId = GetNextChunk(offset);
			// if this is at the end, nothing has to be deleted, return
			if (chunkId == hexChunks_.Count)
				return;
			// number of bytes not deleted
			int notDeleted = length;
			// starting at the end to be able to move following chunks
			// without destroyed the indexing-order in the sorted list
			for (int i=hexChunks_.Count-1; i>=chunkId; i--)
			{
				HexChunk chunk = (HexChunk)hexChunks_.GetByIndex(i);
				// check whether this chunk containing position to be deleted
				// or the next bytes
				if (chunk.Offset >= offset &&
						chunk.Offset+chunk.Length <= offset + notDeleted||
					offset + notDeleted > chunk.Offset &&
						offset + notDeleted <= chunk.Offset+chunk.Length)
				{
					int chunkOffset = chunk.Offset;
					int chunkLength = chunk.Data.Length;
					//number of skipped bytes at the head/begin of the chunk
					int skip = (offset < chunkOffset) ? 0 : offset-chunkOffset;
					//number of skipped bytes at the end of the chunk
					int cut = (offset + notDeleted < chunkOffset + chunkLength) ?
						(chunkOffset+chunkLength)-(offset+notDeleted): 
						0;
					// if cut is smaller zero, Exception.
					if (cut < 0)
						return;
					byte[] newData = new byte[skip+cut];
					// copy all bytes from head of the chunk
					Array.Copy(chunk.Data,0,newData,0,skip);
					// copy all bytes in the end of the chunk
					Array.Copy(chunk.Data,chunk.Data.Length-cut,newData,skip,cut);
					// remove chunk from the chunk-list
					hexChunks_.RemoveAt(i);
					// if chunk has left after removing deleted parts
					if (newData.Length != 0)
					{
						// insert a new chunk behind the removed one
						InsertInChunks(chunkOffset,newData);
						// move backwards, as some bytes are deleted
						MoveChunks(i+1,newData.Length-chunkLength);
					}
					else
					{
						// if chunk is totally removed
						// move following chunks by size of removed chunk
						MoveChunks(i,newData.Length-chunkLength);
					}
					
					// decrease length by size of deleted area
					notDeleted -=chunkLength - (skip+cut);

				}
			}
			notifyObservers(true);
		}

		/// <summary>
		/// Method to find chunk of data like the findData-argument.
		/// </summary>
		/// <param name="findData">data to be searched</param>
		/// <param name="fromOffset">search starts at this position.</param>
		/// <returns>The position of the first byte in data to be searched.</returns>
		public int Find(byte[] findData, int fromOffset)
		{
			if (findData.Length == 0)
				return -1;
			int id = GetNextChunk(fromOffset);
			for (int i=id; i<hexChunks_.Count; i++)
			{
				HexChunk chunk = (HexChunk)hexChunks_.GetByIndex(i);
				byte[] chunkData = chunk.Data;
				//iterate over all bytes of this chunk
				for (int j=0;j<chunkData.Length;j++)
				{
					// if eq, search the position of the search start
					if (i == id && j == 0)
						j=j + fromOffset - chunk.Offset;
					// Check whether current postion in chunk equals the first searched byte
					if (findData[0] == chunkData[j])
					{
						// the candidate is read through GetData, so a match may
						// continue in the following chunks
						byte[] candidate = GetData(chunk.Offset+j, findData.Length);
						// iterate over the dta to be searched
						for (int k=0;k<candidate.Length;k++)
						{
							//if a byte differs, break out of the loop
							if (findData[k] != candidate[k])
								break;
							// if a byte is eq and the search is over, return
							// first posotion of the search result
							if (findData[k] == candidate[k] && k == findData.Length-1)
								return chunk.Offset+j;

						}
					}
				}
			}
			// if nothing has been found, return -1
			return -1;
		}

		/// <summary>
		/// Method to search and replace data.
		/// </summary>
		/// <param name="findData">data block to be searched and replaced</param>
		/// <param name="repData">data block to be used as replacement</param>
		/// <param name="fromOffset">start searching at this position</param>
		/// <returns></returns>
		public int Replace(byte[] findData, byte[] repData, int fromOffset)
		{
			// search the demanded data-chunk
			int currentOffset = Find(findData,fromOffset);
			if (currentOffset != -1)
			{
				// if data-chunk had been found, replace it; a replacement
				// of another length moves the bytes behind it
				if (repData.Length == findData.Length)
					ChangeData(currentOffset, repData);
				else
				{
					DeleteData(currentOffset, findData.Length);
					InsertData(currentOffset, repData);
				}
				
				return currentOffset;
			}
			// if nothing has been found, exit
			return -1;
		}
	}//class
}
