using System;
using System.Drawing;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using DevAge.IO;
using DevAge.IO.IsolatedStorage;

namespace DevAge.Windows.Forms
{
	/// <summary>
	/// A Form that restores its window state, size and location, as RestoreFlags says, from the
	/// isolated storage file StorageFileName when it loads, and saves them there when it closes.
	/// </summary>
	public class FormBase : Form
	{
		private RestoreFlags m_RestoreFlags = RestoreFlags.None;
		public RestoreFlags RestoreFlags
		{
			get{return m_RestoreFlags;}
			set{m_RestoreFlags = value;}
		}

		private string m_StorageFileName;
		public string StorageFileName
		{
			get{return m_StorageFileName;}
			set{m_StorageFileName = value;}
		}

		protected override void OnLoad(EventArgs e)
		{
			FormSetting setting = new FormSetting();
			if (m_StorageFileName != null && setting.Load(m_StorageFileName))
			{
				if ((m_RestoreFlags & RestoreFlags.Location) != 0)
					Location = setting.Bounds.Location;
				if ((m_RestoreFlags & RestoreFlags.Size) != 0)
					Size = setting.Bounds.Size;
				// A minimized window comes back minimized only with the Minimized flag.
				if ((m_RestoreFlags & RestoreFlags.WindowState) != 0 && (setting.WindowState != FormWindowState.Minimized || (m_RestoreFlags & RestoreFlags.Minimized) != 0))
					WindowState = setting.WindowState;
			}
			base.OnLoad(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (m_StorageFileName != null)
			{
				FormSetting setting = new FormSetting();
				setting.WindowState = WindowState;
				// The normal bounds are kept while maximized or minimized.
				setting.Bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
				setting.Save(m_StorageFileName);
			}
		}

		private class FormSetting : IsolatedStorageSettingVersionBase
		{
			public FormWindowState WindowState;
			public Rectangle Bounds;

			public FormSetting() : base(1)
			{
			}

			protected override void OnLoad(IsolatedStorageFileStream p_File, int p_CurrentVersion)
			{
				WindowState = (FormWindowState)StreamPersistence.ReadInt32(p_File);
				Bounds = new Rectangle(StreamPersistence.ReadInt32(p_File), StreamPersistence.ReadInt32(p_File),
					StreamPersistence.ReadInt32(p_File), StreamPersistence.ReadInt32(p_File));
			}

			protected override void OnSave(IsolatedStorageFileStream p_File)
			{
				base.OnSave(p_File);
				StreamPersistence.Write(p_File, (int)WindowState);
				StreamPersistence.Write(p_File, Bounds.X);
				StreamPersistence.Write(p_File, Bounds.Y);
				StreamPersistence.Write(p_File, Bounds.Width);
				StreamPersistence.Write(p_File, Bounds.Height);
			}
		}
	}
}
