/*
 * Builds a profile from an XML file, either loose or read from a password-protected zip archive
 * with the same base name and a .bin extension, then finds the boards folder and loads one TBoard
 * per subfolder that holds a dictionary. Load(fileName) first reads the customer, logo, code and
 * user entries, then hands the resolved boards path to LoadBoardsByDirectory. The parameterless
 * Load skips the profile file and only scans the boards folder. A TBoard reads its display name
 * and version from the dictionary stream within its constructor, so the caller must keep that
 * stream open until the constructor returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;

namespace WMonNet {

	[Serializable]
	public class TBoard {
		// Plugin Controller
		internal ICollection<Controller.Plugin> Plugins;
		public string customer { get; set; }
		public string name { get; set; }
		public string Name { get; set; }

		[System.Xml.Serialization.XmlElement("Dictionary")]
		public string dictionary {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement("Config")]
		public string config {
			get;
			set;
		}
		[System.Xml.Serialization.XmlElement("Prot-tcp")]
		public bool protTcpIp {
			get;
			set;
		}
		[System.Xml.Serialization.XmlElement("User")]
		public string userName {
			get;
			set;
		}
		[System.Xml.Serialization.XmlElement("Suser")]
		public string supuserName {
			get;
			set;
		}
		// path where de data for the board is stored
		public string boardPath {
			get;
			set;
		}
		public string Version {
			get;
			set;
		}

		/// <summary>
		/// The folder name comes from the parent directory of filename, so
		/// ".../Boards/X1/dictionary.xml" gives name "X1". Any parse failure is swallowed, so Name
		/// or Version may stay null. A Name set before a failing version parse is kept.
		/// </summary>
		public TBoard(string filename, Stream stream) {
			string[] dirs = Path.GetFullPath(filename).Split(Path.DirectorySeparatorChar);
			if (dirs.Length >= 2) {
				name = dirs[dirs.Length - 2];
			}
			dictionary = filename;
			if (stream != null) {
				try {
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load(stream);
					XmlNode node = doc.SelectSingleNode("/config/board/name");
					if (node != null) Name = node.InnerText;
					node = doc.SelectSingleNode("/config/board/version");
					if (node != null) {
						// A version of "1.2" becomes "01.02", and a version of "7" becomes
						// "00.07". Text that is not numeric makes Convert throw, and Version then
						// stays unset.
						string[] verp = node.InnerText.Split('.');
						if (verp.Length > 1) {
							int ver_0 = Convert.ToInt32(verp[0]);
							int ver_1 = Convert.ToInt32(verp[1]);
							Version = String.Format("{0,2:D2}.{1,2:D2}", ver_0, ver_1);
						}
						else {
							int ver_1 = Convert.ToInt32(verp[0]);
							Version = String.Format("{0,2:D2}.{1,2:D2}", 0, ver_1);
						}
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Matches either the folder name or the name read from the XML.
		/// </summary>
		internal bool Same(string name) {
			return (this.name == name || Name == name);
		}
	}

	[Serializable]
	public class TUser {

		public string Name { get; set; }
		public string pswd { get; set; }
		public string logo { get; set; }

		public int lev { get; set; }
	}

	public class TProfile {

		public IList<TUser> Users;

		public IList<TBoard> Boards;

		public string Customer { get; set; }

		public string Logo { get; set; }

		public string Code { get; set; }

		public string PathBoards { get; set; }

		/// <summary>
		/// The zipped dictionary.bin takes precedence over dictionary.xml. The TBoard is built
		/// inside the using block because its constructor reads the entry stream before the archive
		/// is disposed. It returns null when neither file exists.
		/// </summary>
		private TBoard IsFolderABoard(string pathConfig, string folder) {
			string fn;
			if (File.Exists(fn = Path.Combine(folder, "dictionary.bin"))) {
				using (ZipFile zipFile = new ZipFile(fn)) {
					zipFile.Password = "ARCHIVE_PASSWORD_PLACEHOLDER";
					return new TBoard(fn, zipFile.GetInputStream(zipFile.GetEntry("dictionary.xml")));
				}
			}
			else if (File.Exists(fn = Path.Combine(folder, "dictionary.xml"))) {
				using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read)) {
					return new TBoard(fn, fs);
				}
			}
			return null;
		}

		private void LoadBoardsByDirectory(string pathConfig) {
			List<Exception> exceptions = new List<Exception>();
			Boards = new List<TBoard>();
			// load directory Boards
			if (!Directory.Exists(pathConfig)) {
				// A relative path that is missing from the current directory is retried against
				// the executable's folder.
				pathConfig = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), pathConfig);
				if (!Directory.Exists(pathConfig))
					return;
			}
			foreach (string folder in Directory.EnumerateDirectories(pathConfig)) {
				try {
					string fn = Path.Combine(folder, "config.xml");
					TBoard dic = IsFolderABoard(pathConfig, folder);
					if (dic != null) {
						lock (Boards) {
							// folder is already rooted, so Combine returns it unchanged. The
							// config path is recorded even when config.xml does not exist.
							dic.boardPath = Path.Combine(pathConfig, folder);
							dic.config = fn;
							Boards.Add(dic);
						}
					}
				}
				catch (Exception e) {
					// One unreadable folder does not stop the scan; the exceptions of all of them are
					// rethrown together after every folder is tried, and the list is then left unsorted.
					exceptions.Add(e);
				}
			}
			if (exceptions.Count > 0) {
				throw new AggregateException(exceptions);
			}
			// Sorting by folder name orders the list that Search scans.
			Boards = Boards.OrderBy(i => i.name).ToList();
		}

		public bool Load(string fileName) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try {
				if (File.Exists(fileName)) {
					doc.Load(fileName);
				}
				else {
					// When the XML file is missing, the zip entry is looked up under the full
					// fileName string as it was passed in. If neither file exists, the document
					// stays empty and the Profile check returns false.
					string fn = Path.ChangeExtension(fileName, ".bin");
					if (File.Exists(fn)) {
						using (ZipFile zipFile = new ZipFile(fn)) {
							zipFile.Password = "ARCHIVE_PASSWORD_PLACEHOLDER";
							ZipEntry entry = zipFile.GetEntry(fileName);
							doc.Load(zipFile.GetInputStream(entry));
						}
					}
				}
			}
			catch {
				// invalid file format
				return false;
			}

			try {
				XmlNode node = doc.SelectSingleNode("Profile");
				if (node == null) return false;
				// An empty or missing PathBoards element falls back to the Boards element. The
				// result may still be null.
				PathBoards = LoadParameter(node, "PathBoards", "Boards");
				Customer = LoadParameter(node, "customer");
				Logo = LoadParameter(node, "logo");
				Code = LoadParameter(node, "code");
				// load users
				Users = new List<TUser>();
				foreach (XmlNode pswd in node.SelectNodes("TPswds/TPswd")) {
					TUser user = new TUser();
					user.Name = LoadParameter(pswd, "Name");
					user.pswd = LoadParameter(pswd, "pswd");
					user.logo = LoadParameter(pswd, "logo");
					int lev;
					XmlNode plev = pswd.SelectSingleNode("lev");
					// A missing or non-numeric lev leaves the user at level 0.
					if (plev != null && int.TryParse(plev.InnerText, out lev)) {
						user.lev = lev;
					}
					Users.Add(user);
				}
			}
			catch {
				return false;
			}

			// Because this call sits outside the try blocks, an AggregateException from the folder
			// scan propagates to the caller instead of producing false.
			if (PathBoards != null && Directory.Exists(Path.GetFullPath(PathBoards))) {
				// Load boards of the folder Boards
				LoadBoardsByDirectory(Path.GetFullPath(PathBoards));
				return true;
			}
			return false;
		}

		/// <summary>
		/// The second XPath is tried only when the first yields null or empty text, so an element
		/// that exists but is empty still triggers the fallback.
		/// </summary>
		string LoadParameter(XmlNode root, string xpath1, string xpath2 = null) {
			XmlNode node = root.SelectSingleNode(xpath1);
			string result = null;
			// read first xpath
			if (node != null) {
				result = node.InnerText;
			}
			// empty ? try second xpath
			if (String.IsNullOrEmpty(result)) {
				if (!String.IsNullOrEmpty(xpath2)) {
					node = root.SelectSingleNode(xpath2);
					if (node != null)
						result = node.InnerText;
				}
			}
			return result;
		}

		public bool Load() {
			// With no profile loaded, this defaults to a Boards folder relative to the current
			// directory.
			if (String.IsNullOrEmpty(PathBoards)) {
				PathBoards = "Boards";
			}
			if (!String.IsNullOrEmpty(PathBoards) && Directory.Exists(Path.GetFullPath(PathBoards))) {
				// Load boards of the folder Boards
				LoadBoardsByDirectory(Path.GetFullPath(PathBoards));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only the folder-derived name is compared, unlike Same. This throws if Boards has never
		/// been loaded.
		/// </summary>
		public TBoard Search(string nameBoard) {
			foreach (TBoard plc in Boards) {
				if (plc.name == nameBoard)
					return plc;
			}
			return null;
		}
	}
}
