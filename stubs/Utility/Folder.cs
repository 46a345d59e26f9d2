// Stand-in for the phone suite's SDK, which is not part of this program.
using System.IO;

namespace PriviZo.SDK.Utility
{
    /// <summary>
    /// Folders of the suite on this machine.
    /// </summary>
    public static class Folder
    {
        /// <summary>
        /// The suite's temp folder, made on first use; it ends with a separator.
        /// </summary>
        public static string TempFolder
        {
            get
            {
                string folder = Path.Combine(Path.GetTempPath(), "PriviZo") + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }
}
