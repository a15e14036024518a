/*
 * Wraps a GesCommand with one value slot per parameter and keeps these wrappers in a list that can
 * be searched by command name or by bitCmd value.
 */
using System.Collections.Generic;
using PcProtLibrary;

namespace WMonNet
{
	public class DscCommand
	{
    public GesCommand cmd;
    public int[] idxParValue;
		public int[] parDefValue;
    public string description;
    public string commandName;

    /// <summary>
    /// Both arrays get cmd.nPAr slots; every idxParValue slot starts at -1 to mean "no value set",
    /// and every parDefValue slot starts at zero.
    /// </summary>
    public DscCommand (ref GesCommand _cmd)
		{
      cmd = _cmd;
      idxParValue = new int[cmd.nPAr];
      for (int i = 0; i < cmd.nPAr; i++)
        idxParValue[i] = -1;
      parDefValue = new int[cmd.nPAr];
		}

		/// <summary>
		/// Stores the value and marks the slot as set by writing its own index into it; an
		/// out-of-range idx is silently ignored.
		/// </summary>
		public void SetParValue(ushort idx, int value)
		{
			if (idx < cmd.nPAr)
			{
        idxParValue[idx] = idx;
				parDefValue[idx] = value;
			}
		}
	}

  public class DscCommandList : List<DscCommand>
  {
    /// <summary>
    /// Compares cmd.commandName, not this class's own commandName field; returns the first match or
    /// null.
    /// </summary>
    public DscCommand search (string name)
    {
      for (int i = 0; i < Count; i++)
        if (this[i].cmd.commandName == name)
        return this[i];
      return null;
    }

    public DscCommand search (int bitCmd)
    {
      for (int i = 0; i < Count; i++)
        if (this[i].cmd.bitCmd == bitCmd)
          return this[i];
      return null;
    }
  }
}
