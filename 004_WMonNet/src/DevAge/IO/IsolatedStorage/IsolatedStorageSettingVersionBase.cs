using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Xml.Schema;
using DevAge;

namespace DevAge.IO.IsolatedStorage
{
	/// <summary>
	/// This is the base class for the versioning setting.
	/// </summary>
	public abstract class IsolatedStorageSettingVersionBase : IsolatedStorageSettingBase
	{
		public IsolatedStorageSettingVersionBase(int p_Version) : base()
		{
			m_Version = p_Version;
		}
		
		private int m_Version;

		public virtual int Version
		{
			get{return m_Version;}
		}

		/// <summary>
		/// I use a check string to know if the current file is a setting file
		/// </summary>
		private const string c_Check = "BINSETTING";
		
		/// <summary>
		/// The file holds a marker string, an Int32 version, then subclass data. A wrong marker
		/// throws InvalidDataException before anything else is read.
		/// </summary>
		protected override void OnLoad(System.IO.IsolatedStorage.IsolatedStorageFileStream p_File)
		{
			string check = StreamPersistence.ReadString(p_File, Encoding.UTF8);
			if (check != c_Check)
				throw new InvalidDataException();
				
			int currentVersion = StreamPersistence.ReadInt32(p_File);

			// Passes the version stored in the file, which can differ from Version, so subclasses
			// can read older layouts.
			OnLoad(p_File, currentVersion);
		}

		protected override void OnSave(System.IO.IsolatedStorage.IsolatedStorageFileStream p_File)
		{
			StreamPersistence.Write(p_File, c_Check, Encoding.UTF8);
			// Saves the Version property, so an override changes what is written.
			StreamPersistence.Write(p_File, this.Version);
		}

		protected abstract void OnLoad(System.IO.IsolatedStorage.IsolatedStorageFileStream p_File, int p_CurrentVersion);
	}
}
