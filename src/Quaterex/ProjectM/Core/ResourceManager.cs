using System.IO;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// Reads the data files the configuration loader asks for, from disk.
    /// </summary>
    public class ResourceManager
    {
        public static readonly ResourceManager instance = new ResourceManager();

        public byte[] LoadBytesFile(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}
