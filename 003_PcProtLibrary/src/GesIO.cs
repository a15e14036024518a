/*
 * Models numbered digital or analog I/O points and packs their values to and from 16-bit words.
 * The list extensions treat a list as groups of sixteen entries, where bit k of the word for group
 * idGr belongs to entry idGr*16+k. updateDI unpacks an input word into those entries, fillImageDO
 * builds a word from them, and updateIdx sets one entry.
 */
using System;
using System.Linq;

namespace PcProtLibrary
{
	public class GesIO
	{
		public int id;
		public string descriptor;
		public bool isOut;
		public bool isDigital;
		public int value;
		public bool pnp;
		public bool logicLevel;
		public int msFilter;

		public GesIO( int myId, bool _isOut = false, bool _isDigital = true, string dscForced = null)
		{
			id = myId;
			isOut = _isOut;
			isDigital = _isDigital;
			if (dscForced != null)
			{
				descriptor = dscForced;
			}
			else if (isDigital && !isOut)
			{
				descriptor = String.Format("Digital IN-{0}", id);
			}
			else if (isDigital && isOut)
			{
				descriptor = String.Format("Digital OUT-{0}", id);
			}
			else if (!isDigital && !isOut)
			{
				descriptor = String.Format("Analog IN-{0}", id);
			}
			else
			{
				descriptor = String.Format("Analog OUT-{0}", id);
			}

		}

	}

	public static class GesIOExtension
	{
		/// <summary>
		/// Example: idGr 1 and valBit 0x0005 set entries 16 and 18 to 1 and entries 17 and 19 to 31
		/// to 0. A shorter list stops the loop at its end.
		/// </summary>
		public static void updateDI(this System.Collections.Generic.IList<GesIO> list, int idGr, Int16 valBit)
		{
			Int16 msk = 1;
			int k = 0;
			int i = idGr * 16;
			while (k < 16 && i < list.Count) // continue until all bit of interested word are updated
			{
				list[i].value = ((valBit & msk) != 0) ? 1 : 0;
				k++;
				i++;
				msk <<= 1;
			}
		}

		public static Int16 fillImageDO(this System.Collections.Generic.IList<GesIO> list, int idGr)
		{
			Int16 msk = 1;
			Int16 val = 0;
			int i = idGr * 16;
			// After sixteen shifts the Int16 mask is zero, so entries past the group add no bits.
			while (i < list.Count) // continue until all bit of interested word are updated
			{
				if (list[i].value != 0)
				{
					val |= msk;
				}
				i++;
				msk <<= 1;
			}
			return val;
		}

		public static void updateIdx(this System.Collections.Generic.IList<GesIO> list, int idx, short val)
		{
			if(idx < list.Count)
				list[idx].value = val;
		}

	}

	public class GesIOList : System.Collections.Generic.List<GesIO>
	{

	}
}
