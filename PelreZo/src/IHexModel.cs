/*
 * Declares a byte-buffer contract: size, read, replace, insert, set and clear operations, plus a
 * DataChanged event carrying DataChangedEventArgs.
 */
using System;

namespace PelreZo
{
	public interface IHexModel
	{
		int Size { get; }

		void ChangeData(int minOffset, byte[] newdata);

		void SetData(byte[] data);

		byte[] GetData(int minOffset, int len);

		void InsertData(int offset, byte[] data);

		void Clear();

		event EventHandler<DataChangedEventArgs> DataChanged;
	}
}
