using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using PelreZo.Properties;

namespace PelreZo.Properties
{
	internal sealed class Settings : System.Configuration.ApplicationSettingsBase
	{
		/// <summary>
		/// Created lazily on first access; the null check is repeated inside the lock so two
		/// threads cannot both create an instance, and the lock is released either way.
		/// </summary>
		private static Settings m_Value;
		
		[System.Diagnostics.DebuggerNonUserCode]
		public static Settings Value
		{
			get
			{
				if (m_Value == null)
				{
					// The lock is released in the finally block, so it is freed even if the
					// constructor throws.
					System.Threading.Monitor.Enter(m_SyncObject);
					if (m_Value == null)
					{
						try
						{
							m_Value = new Settings();
						}
						finally
						{
							System.Threading.Monitor.Exit(m_SyncObject);
						}
					}
					else
						System.Threading.Monitor.Exit(m_SyncObject);
				}
				return m_Value;
			}
		}

		public Settings()
		{
		}

		private static object m_SyncObject = new object();
	}
}
