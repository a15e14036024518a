using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace DevAge.IO.IsolatedStorage
{
	/// <summary>
	/// A setting saved in a file of the user's isolated storage; subclasses write and read the
	/// data in OnSave and OnLoad.
	/// </summary>
	public abstract class IsolatedStorageSettingBase
	{
		public IsolatedStorageSettingBase()
		{
		}

		/// <summary>
		/// Returns false, and leaves the setting as it is, when the file does not exist yet.
		/// </summary>
		public bool Load(string p_FileName)
		{
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
			{
				if (!store.FileExists(p_FileName))
					return false;
				using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(p_FileName, FileMode.Open, FileAccess.Read, store))
					OnLoad(file);
			}
			return true;
		}

		public void Save(string p_FileName)
		{
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
			using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(p_FileName, FileMode.Create, FileAccess.Write, store))
				OnSave(file);
		}

		protected abstract void OnLoad(IsolatedStorageFileStream p_File);

		protected abstract void OnSave(IsolatedStorageFileStream p_File);
	}
}
