using System;
using System.Linq;
using System.Windows.Forms;

namespace WMonNet {

	/// <summary>
	/// The logged-in user and the board in use. FindBoard asks for the login when the profile
	/// lists users, and for the board when the profile has several.
	/// </summary>
	public class TGesBoard {

		private TProfile profile;

		public TBoard DscBoard { get; set; }

		public TUser user { get; private set; }

		// Without a login every function is open, as FormWMon's default boardLevel of 10000 is.
		public bool isSuperUser {
			get { return user == null || user.lev >= 10000; }
		}

		public TGesBoard(TProfile profile) {
			this.profile = profile;
		}

		internal TUser Login(string name, string pswd) {
			return profile.Users.FirstOrDefault(u => u.Name == name && u.pswd == pswd);
		}

		/// <summary>
		/// A refused login asks again; Exit on the login throws, and FormWMon then ends the
		/// program. The board picked in FormStartup becomes DscBoard.
		/// </summary>
		public void FindBoard() {
			if (profile.Users != null && profile.Users.Count > 0) {
				using (FormLogin login = new FormLogin(String.Empty)) {
					while (user == null) {
						if (login.ShowDialog() != DialogResult.OK)
							throw new UnauthorizedAccessException("Login cancelled");
						user = Login(login.Username, login.Password);
						if (user == null)
							MessageBox.Show(login, "Wrong user name or password", "Login", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			if (profile.Boards != null && profile.Boards.Count > 1) {
				using (FormStartup startup = new FormStartup(profile.Boards)) {
					if (startup.ShowDialog() == DialogResult.OK)
						DscBoard = profile.Boards[startup.IdxBoard];
				}
			}
		}
	}
}
