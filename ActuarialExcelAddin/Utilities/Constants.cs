using System;
using System.IO;
using System.Linq;

namespace Utilities
{
    public static class Constants
    {
        // The data folder: the registry value "Data", else the add-in's folder in the user's application data
        public static readonly string DataPath = FindDataPath();

        /// <summary>
        /// Must equal the number of entries in FILENAMES.
        /// </summary>
        public const int filesCount = 3;
        private static readonly string[] FILENAMES = { "Belvevel Qx.xlsm", "Belvevel Stat.xlsm", "Belvevel Stocks.xlsm" };
        /// <summary>
        /// Static fields initialize in textual order, so DataPath must stay above paths and
        /// DocPath. If it moved below them, they would be built on a null prefix and hold bare file
        /// names.
        /// </summary>
        public static readonly string[] paths = FILENAMES.Select(f => DataPath + f).ToArray();
        /// <summary>
        /// These indexes follow the order of FILENAMES.
        /// </summary>
        public static readonly string AUBINQXPATH = paths[0];
        public static readonly string AUBINSTATPATH = paths[1];
        public static readonly string AUBINSTOCKSPATH = paths[2];

        public static readonly string DocPath = DataPath + "ActuarialExcelAddin.pdf";

        // The update server: its version file ("name date" lines, in the order of paths), the data files and the add-in's download page
        public const string VERSIONFILENAME = "version.txt";
        /// <summary>
        /// Built by plain concatenation, so update_server must end with a slash. Because these are
        /// properties, a changed setting is picked up without a restart.
        /// </summary>
        public static string VERSIONFILEURL => Properties.Settings.Default.update_server + VERSIONFILENAME;
        /// <summary>
        /// Each name is escaped for the URL, so a space becomes %20.
        /// </summary>
        public static string[] urls => FILENAMES.Select(f => Properties.Settings.Default.update_server + Uri.EscapeDataString(f)).ToArray();
        public static string SOFTWAREURL => Properties.Settings.Default.update_server + "download.html";

        private static string FindDataPath()
        {
            string path = LicenceKeyExtractor.GetRegistryValue(0, "Data").ToString();
            // An absent registry value arrives as an empty string.
            if (path == "")
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ActuarialExcelAddin");
            }
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(path);
            // Leaves exactly one trailing separator, so a folder given with or without one yields
            // the same prefix and file names can be appended directly.
            return path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}
