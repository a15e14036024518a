using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace DevAge.Windows.Forms
{
	/// <summary>
	/// Flags used for save operation.
	/// </summary>
	[Flags]
	public enum SaveFlags
	{
		/// <summary>No flags set.</summary>
		None = 0x0000,
		/// <summary>Maximized state of the active MDI child of an mdi form.</summary>
		ActiveMDIMaximized = 0x001,
	}

	/// <summary>
	/// Flags used for store operation.
	/// </summary>
	[Flags]
	public enum RestoreFlags
	{
		/// <summary>No flags set.</summary>
		None = 0x0000,
		/// <summary>Size state will be restored.</summary>
		WindowState = 0x0001,
		/// <summary>Size will be restored.</summary>
		Size = 0x0002,
		/// <summary>Location will be retored. If form is MDIChild and Maximized the the location is not recorded.</summary>
		Location = 0x0004,
		/// <summary>Normal Bounds will be restored.</summary>
		Minimized = 0x0008,
	}
}
