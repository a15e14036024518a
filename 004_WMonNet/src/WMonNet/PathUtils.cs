/*
 * Returns a path to filename inside a WMonNET folder under the user's application data, or inside
 * a subfolder for the board when board.name is non-empty; missing folders are created on the way.
 */
using System;
using System.IO;

namespace WMonNet
{
  class PathUtils
  {
    static internal string Configuration(string filename, TBoard board = null)
    {
      string p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WMonNET");
      Directory.CreateDirectory(p);
      if (board != null && !string.IsNullOrEmpty(board.name))
      {
        p = Path.Combine(p, board.name);
        Directory.CreateDirectory(p);
      }
      return Path.Combine(p, filename);
    }
  }
}
