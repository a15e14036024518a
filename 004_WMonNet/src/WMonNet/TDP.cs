/*
 * Holds settings read from an XML file; the only setting is MsDelayWrParameter, which defaults to
 * 0.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Reflection;

namespace WMonNet
{
  public class config
  {
    public int MsDelayWrParameter
    {
      get;
      set;
    }
  }

  public class TDP
  {
    public config Cnf;

    public TDP ()
    {
      Cnf = new config ();
      Cnf.MsDelayWrParameter = 0;
    }

    /// <summary>
    /// Returns true once the file parses, even when the node is absent or not an integer, in which
    /// case the previous value is kept; exceptions are logged.
    /// </summary>
    public bool Load (String fileName)
    {
      if (!File.Exists (fileName))
        return false;
      try {
        XmlDocument Doc = new XmlDocument ();
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        Doc.XmlResolver = null;
        Doc.Load (fileName);
        // The path is relative to the document, so the root element must be named config.
        XmlNode node = Doc.SelectSingleNode ("config/MsDelayWrParameter");
        if (node != null) {
          int MsDelayWrParameter;
          if (int.TryParse (node.InnerText, out MsDelayWrParameter))
            Cnf.MsDelayWrParameter = MsDelayWrParameter;
        }
        return true;
      }
      catch(Exception ex) {
        log4net.ILog log = log4net.LogManager.GetLogger (MethodInfo.GetCurrentMethod().DeclaringType);
        log.ErrorFormat("Error reading the parameter from file {0} {1}", fileName, ex);
      }
      // Returns false when the file is missing or cannot be read.
      return false;
    }
    
  }
}
