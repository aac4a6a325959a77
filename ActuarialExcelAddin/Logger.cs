using System;
using System.IO;

namespace ActuarialExcelAddin
{
    /// <summary>
    /// Our custom wrapper logger: one dated line a message, in the log file of the data folder.
    /// </summary>
    public class Logger
    {
        private readonly string path;

        public Logger(string path)
        {
            this.path = path;
        }

        public void WriteLog(string message)
        {
            // Each call opens, appends to and closes the file, creating it if absent; the stamp is
            // local time.
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
