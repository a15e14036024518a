/*
 * Holds a device's identification: address, software and protocol versions, I/O counts, vendor and
 * board names and packet sizing. Version renders and parses the software version, and Empty
 * reports whether nothing was filled in.
 */
using System;

namespace PcProtLibrary
{
	public class Info
	{
		public int Address;
		public int vers_sw_h;
		public int vers_sw_l;
		public int vers_sw_revision;
		public int n_dinput;
		public int n_ainput;
		public int n_doutput;
		public int n_aoutput;
		public int ver_prot_h;
		public int ver_prot_l;
		public string Vendor;
		public string Board;
		public int additionalBytes;
		public int maxPacketSize;

		public string Version
		{
			get
			{
				// Each part is padded to two digits, so 1 and 5 give "01.05"; the revision is not
				// shown.
				return string.Format("{0,2:D2}.{1,2:D2}", vers_sw_h, vers_sw_l);
			}
			set
			{
				// "3.12.7" sets 3, 12 and 7, "7" sets 0, 7 and 0, and null sets all three to 0. A
				// part that fails to parse becomes 0.
				string[] split = value == null ? null : value.Split('.');
				if (split != null && split.Length >= 2)
				{
					Int32.TryParse(split[0], out vers_sw_h);
					Int32.TryParse(split[1], out vers_sw_l);
					if (split.Length >= 3)
						Int32.TryParse(split[2], out vers_sw_revision);
					else
						vers_sw_revision = 0;
				}
				else if (split != null && split.Length >= 1)
				{
					vers_sw_h = 0;
					Int32.TryParse(split[0], out vers_sw_l);
					vers_sw_revision = 0;
				}
				else
				{
					vers_sw_h = 0;
					vers_sw_l = 0;
					vers_sw_revision = 0;
				}
			}
		}

		public bool Empty
		{
			get
			{
				// Address, protocol version and packet fields are not checked.
				return vers_sw_h <= 0 && vers_sw_l <= 0 && n_dinput <= 0 && n_ainput <= 0 && n_doutput <= 0 && n_aoutput <= 0
					&& String.IsNullOrEmpty(this.Vendor) && String.IsNullOrEmpty(this.Board);
			}
		}

	}

}
