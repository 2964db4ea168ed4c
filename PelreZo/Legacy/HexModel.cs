using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using PelreZo.Properties;

namespace PelreZo
{
	/// <summary>
	/// This is the model of the MVC-Pattern followed by RALBETIAHexEdit.
	/// A class implementing this interface will serve as data-source.
	/// </summary>
	public interface HexModel
	{
		int GetSize();

		/// <summary>
		/// Overwrites bytes in place, starting at minOffset, without changing the size.
		/// </summary>
		void ChangeData(int minOffset, byte[] newdata);

		/// <summary>
		/// May return fewer than len bytes when the range passes the end of the data.
		/// </summary>
		byte[] GetData(int minOffset, int len);

		void InsertData(int offset, byte[] data);

		void Clear();

		void AddObserver(RALBETIAHexEdit hexControl);

		void RemoveObserver(RALBETIAHexEdit hexControl);
	}
}
