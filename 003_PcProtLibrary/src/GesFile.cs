/*
 * Plain holder for a file entry's address, descriptor, name and type.
 */
namespace PcProtLibrary
{
    public class GesFile
    {
        public GesFile()
        {
            Add = 0;
            Descriptor = null;
            FileName = null;
        }

        public int Add { get; set; }
        public string Descriptor { get; set; }
        public string FileName { get; set; }
        public string Type { get; set; }
    }
}
