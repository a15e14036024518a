/*
 * Holds one device's model: its info, its variable and parameter lists, its four IO lists, and the
 * files, IO and commands read from an XML dictionary. LoadXmlDataDict parses the dictionary,
 * either plain or inside a password-protected zip, into the caller's variable list and into
 * IOList, FileList and CmdList. fillFromDictionary then merges those variables into varList and
 * parList. initBoardInfo reads info through Protocol, rebuilds the IO lists from its counts or
 * from IOList, hands Protocol to every variable and raises BoardInitialized. Assigning Protocol
 * subscribes ClearVars, which zeroes every value when the connection changes.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace PcProtLibrary
{
    public class Board
    {
        /// <summary>
        /// Zip password for .bin dictionaries, handed to SharpZipLib in LoadXmlDataDict.
        /// </summary>
        public const string Password = "ZIP_PASSWORD_PLACEHOLDER";
        public bool initialized;
        /// <summary>
        /// Device address passed to Protocol.Read; the constructor sets it to 1.
        /// </summary>
        public int DeviceId;
        public Info info;
        public IList<GesVar> parList;
        public IList<GesVar> varList;
        public IList<GesIO> DIList;
        public IList<GesIO> DOList;
        public IList<GesIO> AIList;
        public IList<GesIO> AOList;
        public IList<GesFile> FileList;
        /// <summary>
        /// The IO of the dictionary's ioTable: the descriptions, and the IO itself for a board whose
        /// info carries no IO counts (ModbusProtocol reads none).
        /// </summary>
        public IList<GesIO> IOList;
        /// <summary>The commands of the dictionary's cmdTable.</summary>
        public GesCommandList CmdList;
        private IProtocol _protocol;

        public event EventHandler BoardInitialized;

        public IProtocol Protocol
        {
            get { return _protocol; }
            set
            {
                // The protocol assigned before no longer clears this board's values.
                if (_protocol != null)
                    _protocol.ConnectionChanged -= ClearVars;
                _protocol = value;
                if (_protocol != null)
                {
                    // Unsubscribing before subscribing leaves at most one ClearVars handler from
                    // this board on the protocol.
                    _protocol.ConnectionChanged -= ClearVars;
                    _protocol.ConnectionChanged += ClearVars;
                }
            }
        }


        // ####################### BOARD CONFIGURATION ####################
        // ################################################## ################ 
        public int counterError()
        {
            return 0;
        }



        /// <summary>
        /// Every list field starts empty rather than null, so the loops and Clear calls elsewhere
        /// need no null checks.
        /// </summary>
        public Board()
        {
            initialized = false;
            parList = new List<GesVar>();
            varList = new List<GesVar>();
            info = new Info();
            DIList = new List<GesIO>();
            DOList = new List<GesIO>();
            AIList = new List<GesIO>();
            AOList = new List<GesIO>();
            FileList = new List<GesFile>();
            IOList = new List<GesIO>();
            CmdList = new GesCommandList();
            DeviceId = 1;
        }

        /// <summary>
        /// Runs on every ConnectionChanged event, opening and closing alike, whatever e.Connected
        /// holds; variables and parameters go through setValue, IO through its value field. IOList
        /// entries are zeroed only when initBoardInfo has moved them into the four IO lists.
        /// </summary>
        private void ClearVars(object sender, ConnectionEventArgs e)
        {
            foreach (var par in parList)
                par.setValue(0);
            foreach (var var in varList)
                var.setValue(0);
            foreach (var var in DIList)
                var.value = 0;
            foreach (var var in DOList)
                var.value = 0;
            foreach (var var in AIList)
                var.value = 0;
            foreach (var var in AOList)
                var.value = 0;
        }


        /// <summary>
        /// For each dictionary entry, the first IO in vList with the same id, digital flag and
        /// direction takes its descriptor, and break stops at that match. An entry with no match
        /// changes nothing; when the dictionary repeats an IO, the later entry's descriptor wins.
        /// </summary>
        private void updateIODescriptionFromDictionary(IList<GesIO> vList, IList<GesIO> dict)
        {
            foreach (var dictIo in dict)
                foreach (var io in vList)
                    if (io.id == dictIo.id && io.isDigital == dictIo.isDigital && io.isOut == dictIo.isOut)
                    {
                        io.descriptor = dictIo.descriptor;
                        break;
                    }
        }

        public void updateIODescriptionFromDictionary(IList<GesIO> dict)
        {
            updateIODescriptionFromDictionary(DIList, dict);
            updateIODescriptionFromDictionary(DOList, dict);
            updateIODescriptionFromDictionary(AIList, dict);
            updateIODescriptionFromDictionary(AOList, dict);
        }
        /// <summary>
        /// Appends inputs numbered 1 to info.n_dinput; a count of 0 or less adds none. It always
        /// returns true, as do the three methods below.
        /// </summary>
        bool initDI(IList<GesIO> ioList)
        {
            for (int i = 1; i <= info.n_dinput; i++)
            {
                GesIO v = new GesIO(i, false);
                ioList.Add(v);
            }
            return true;
        }
        bool initDO(IList<GesIO> ioList)
        {
            for (int i = 1; i <= info.n_doutput; i++)
            {
                GesIO v = new GesIO(i, true);
                ioList.Add(v);
            }
            return true;
        }
        bool initAI(IList<GesIO> ioList)
        {
            for (int i = 1; i <= info.n_ainput; i++)
            {
                GesIO v = new GesIO(i, false, false);
                ioList.Add(v);
            }
            return true;
        }
        bool initAO(IList<GesIO> ioList)
        {
            for (int i = 1; i <= info.n_aoutput; i++)
            {
                GesIO v = new GesIO(i, true, false);
                ioList.Add(v);
            }
            return true;
        }

        // Initialize the variable of the BOARD to be able  to refresh the current list 
        //  input:
        //    nScanPar: teh batch of parameters to read
        //    nScanVar: the batch of variable to read
        public bool initBoardInfo(int nScanPar = 100, int nScanVar = 100)
        {
            // With no Protocol, info keeps its current value and the lists are still rebuilt from
            // it. The bool that Read returns is not looked at.
            if (Protocol != null)
                Protocol.Read(DeviceId, out info);
            // The IO lists are rebuilt on every call (reconnect, Pause), not appended to. Without
            // IO counts in info, the dictionary's IO is taken as it stands (its ids are then the
            // Modbus addresses); otherwise the dictionary gives the descriptions.
            DIList.Clear();
            DOList.Clear();
            AIList.Clear();
            AOList.Clear();
            initDI(DIList);
            initDO(DOList);
            initAI(AIList);
            initAO(AOList);
            // When all four counts are zero, each IOList entry is sorted by its flags; for example
            // isDigital false and isOut true goes to AOList. The same objects are then shared with
            // IOList.
            if (DIList.Count + DOList.Count + AIList.Count + AOList.Count == 0)
                foreach (var io in IOList)
                    (io.isDigital ? (io.isOut ? DOList : DIList) : (io.isOut ? AOList : AIList)).Add(io);
            else
                updateIODescriptionFromDictionary(IOList);
            // Each variable and parameter gets the current Protocol, null included.
            foreach (var var in varList)
                var.Protocol = Protocol;
            foreach (var var in parList)
                var.Protocol = Protocol;

            // initialized is set and BoardInitialized is raised on every call, whether or not Read
            // succeeded.
            initialized = true;
            OnBoardInitialized();
            return true;
        }

        private void OnBoardInitialized()
        {
            if (BoardInitialized != null) BoardInitialized(this, EventArgs.Empty);
        }

        // FILL THE BOARD FROM THE DICTIRONARY
        public bool fillFromDictionary(IList<GesVar> dict, bool loadDescription, bool loadValue)
        {
            // Entries are matched by idVar against the list for their kind. A new one is added as
            // the dictionary object itself; an existing one is merged through fillFromVar with the
            // two flags. The result is always true.
            foreach (GesVar var in dict)
                if (var.IsParameter)
                {
                    GesVar tVar = parList.Search(var.idVar);
                    if (tVar == null)
                        parList.Add(var);
                    else
                        tVar.fillFromVar(var, loadDescription, loadValue);

                }
                else
                {
                    GesVar tVar = varList.Search(var.idVar);
                    if (tVar == null)
                        varList.Add(var);
                    else
                        tVar.fillFromVar(var, loadDescription, loadValue);
                }
            return true;
        }


        public void LoadXmlDataDict(string dictFileName, IList<GesVar> varXml, int loginLevel = 0)
        {
            // The extension check is case-sensitive, so only a name ending in lowercase .bin is
            // opened as a zip; anything else is read as plain XML. Errors opening the file or the
            // zip are not caught here and reach the caller, unlike errors while parsing.
            if (Path.GetExtension(dictFileName) == ".bin")
            {
                using (var zip = new ZipFile(dictFileName))
                {
                    zip.Password = Board.Password;
                    // The dictionary must be the entry named dictionary.xml. It is parsed while
                    // the zip is still open, since the entry stream comes from it.
                    LoadXmlDataDict(zip.GetInputStream(zip.GetEntry("dictionary.xml")), varXml, loginLevel);
                }
            }
            else
            {
                using (Stream stream = new FileStream(dictFileName, FileMode.Open, FileAccess.Read))
                {
                    LoadXmlDataDict(stream, varXml, loginLevel);
                }
            }
        }
        /// <summary>
        /// Appends to varXml, IOList, FileList and CmdList without clearing them, so loading twice
        /// duplicates entries. Any exception ends loading silently and keeps whatever was added
        /// before it.
        /// </summary>
        public void LoadXmlDataDict(Stream dictStream, IList<GesVar> varXml, int loginLevel = 0)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(dictStream);
                foreach (XmlNode nn in doc.SelectNodes("/config/varTable/varItem"))
                {
                    var gesvar = LoadXmlData(nn);
                    if (gesvar != null)
                    {
                        gesvar.IsParameter = false;
                        varXml.Add(gesvar);
                    }
                }

                foreach (XmlNode nn in doc.SelectNodes("/config/parTable/parItem"))
                {
                    var gesvar = LoadXmlData(nn);
                    if (gesvar != null)
                    {
                        gesvar.IsParameter = true;
                        // Parameters above the login level stay in the list but become read-only
                        // and hidden: with loginLevel 0, a Level 2 parameter is hidden and a Level
                        // 0 one is not.
                        if (gesvar.Level > loginLevel)
                        {
                            gesvar.IsWritable = false;
                            gesvar.Visible = false;
                        }
                        varXml.Add(gesvar);
                    }
                }
                // <ioItem Id="n"><out>..</out><digital>..</digital><descriptor>..</descriptor>:
                // out defaults to false, digital to true, descriptor to GesIO's own.
                foreach (XmlNode nn in doc.SelectNodes("/config/ioTable/ioItem"))
                    IOList.Add(new GesIO(ToInt32(nn.Attributes["Id"].Value), nn["out"] != null && ToBoolean(nn["out"].InnerText),
                        nn["digital"] == null || ToBoolean(nn["digital"].InnerText), nn["descriptor"]?.InnerText));
                foreach (XmlNode nn in doc.SelectNodes("/config/fileTable/fileItem"))
                {
                    var gesFile = LoadXmlDataFile(nn);
                    if (gesFile != null)
                        FileList.Add(gesFile);
                }
                // <cmdItem Id="idCommand"><name>..</name><bitCmd>..</bitCmd><nPar>n</nPar>
                // <parDsc1>..</parDsc1>..<description>..</description>
                foreach (XmlNode nn in doc.SelectNodes("/config/cmdTable/cmdItem"))
                {
                    // A missing bitCmd or nPar gives 0, so a command with no nPar has no parameter
                    // slots. A missing Id attribute throws and stops the whole load.
                    var cmd = new GesCommand(ToInt32(nn["bitCmd"]?.InnerText), ToInt32(nn["nPar"]?.InnerText)) { idCommand = ToInt32(nn.Attributes["Id"].Value),
                        commandName = nn["name"]?.InnerText, description = nn["description"]?.InnerText };
                    // parDsc1 to parDscN fill slots 0 to N-1; a missing element leaves null.
                    for (int j = 0; j < cmd.nPAr; j++)
                        cmd.parDsc[j] = nn["parDsc" + (j + 1)]?.InnerText;
                    CmdList.Add(cmd);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// bool.TryParse accepts true and false in any case. Other text is trimmed, lowercased and
        /// matched against the list below, and anything else gives false; for example "Yes" gives
        /// true and "2" gives false. A null string throws.
        /// </summary>
        static bool ToBoolean(string str)
        {
            bool ret;
            if (bool.TryParse(str, out ret))
                return ret;
            str = str.Trim().ToLower();
            if (str == "1" || str == "on" || str == "y" || str == "yes" || str == "t" || str == "true")
                return true;
            return false;
        }
        /// <summary>
        /// Uses the current culture; null, empty or non-numeric text and out-of-range numbers all
        /// give 0.
        /// </summary>
        static int ToInt32(string str)
        {
            int ret;
            if (int.TryParse(str, out ret))
                return ret;
            return 0;
        }
        /// <summary>
        /// Parsed with the invariant culture, so "0.5" reads as one half on any machine; any
        /// failure gives 0.
        /// </summary>
        static double ToDouble(string str)
        {
            try
            {
                return Double.Parse(str, CultureInfo.InvariantCulture);
            }
            catch { }
            return 0;
        }
        /// <summary>
        /// Returns null, so the caller skips the item, when the Id attribute or the type or value
        /// element is missing, or when Id or type cannot be converted. The optional elements below
        /// fall back to defaults instead.
        /// </summary>
        static GesVar LoadXmlData(System.Xml.XmlNode xmlNode)
        {
            GesVar var = new GesVar();
            try
            {

                int id = Convert.ToInt32(xmlNode.Attributes.GetNamedItem("Id").Value);
                TVarDef type = ParseType(xmlNode["type"].InnerText);

                int len = (xmlNode["len"] == null) ? 1 : Convert.ToInt32(xmlNode["len"].InnerText);
                string value = xmlNode["value"].InnerText;
                var.memoVar(id, type, len, value);
                // The parent is the varTable or parTable element that the XPath selected, so Group
                // is that table's name attribute when it has one.
                var grName = xmlNode.ParentNode.Attributes["name"];
                if (grName != null)
                    var.Group = grName.InnerText;


                var.Visible = (xmlNode["visible"] == null) ? true : ToBoolean(xmlNode["visible"].InnerText);
                var.Descriptor = (xmlNode["descriptor"] == null) ? string.Empty : xmlNode["descriptor"].InnerText;
                var.minValue = (xmlNode["min"] == null) ? 0 : ToInt32(xmlNode["min"].InnerText);
                var.maxValue = (xmlNode["max"] == null) ? 0 : ToInt32(xmlNode["max"].InnerText);
                // A multiplier that does not parse gives 0, not the default 1.
                var.Multiplier = (xmlNode["multiplier"] == null) ? 1 : ToDouble(xmlNode["multiplier"].InnerText);
                var.IsWritable = (xmlNode["write"] == null) ? false : (ToBoolean(xmlNode["write"].InnerText));
                // This element is matched as Level with a capital L, unlike the others.
                var.Level = (xmlNode["Level"] == null) ? 0 : ToInt32(xmlNode["Level"].InnerText);
                var.Format = (xmlNode["format"] == null) ? string.Empty : xmlNode["format"].InnerText;

                try
                {
                    if (xmlNode["bitField"] != null)
                    {
                        var bitFieldDesc = xmlNode["bitField"].InnerText;
                        int iPos = 0;
                        int mask = 1;
                        // Looks for elements bit0 to bit31; each is stored with its bit mask, so bit3 is stored
                        // with mask 8.
                        do
                        {
                            var bitElement = "bit" + string.Format("{0}", iPos);
                            try
                            {
                                if (xmlNode[bitElement] != null)
                                    var.InsertBitField(mask, xmlNode[bitElement].InnerText);
                            }
                            catch { }
                            // After 31 shifts the mask reaches the sign bit, so bit31 is stored
                            // with int.MinValue.
                            mask <<= 1;
                        } while ((++iPos) < 32);
                    }
                }
                catch { }

                try
                {
                    if (xmlNode["UM"] != null)
                        var.MeasureUnit = xmlNode["UM"].InnerText;
                }
                catch { }
                return var;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Every element is optional, and a missing one gives 0 or an empty string.
        /// </summary>
        static GesFile LoadXmlDataFile(System.Xml.XmlNode xmlNode)
        {
            GesFile f = new GesFile();
            try
            {
                f.Add = (xmlNode["add"] == null) ? 0 : ToInt32(xmlNode["add"].InnerText);
                f.FileName = (xmlNode["fileName"] == null) ? string.Empty : xmlNode["fileName"].InnerText;
                f.Descriptor = (xmlNode["descriptor"] == null) ? string.Empty : xmlNode["descriptor"].InnerText;
                f.Type = (xmlNode["type"] == null) ? string.Empty : xmlNode["type"].InnerText;
                return f;
            }
            catch { }
            return null;
        }

        static TVarDef ParseType(string type)
        {
            // The text is matched without case against each member's ToDescription text, then
            // against its name. Otherwise it must be an integer, which is cast even when no member
            // has that value. Non-numeric text throws, so LoadXmlData drops the item.
            type = type.Trim();

            foreach (var f in EnumUtils.EnumToList<TVarDef>())
            {
                if (String.Compare(f.Value.ToDescription(), type, true) == 0)
                    return f.Value;
                if (String.Compare(f.Name, type, true) == 0)
                    return f.Value;
            }
            return (TVarDef)Convert.ToInt32(type);
        }
    }
}
