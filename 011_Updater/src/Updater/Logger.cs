/*
 * Appends timestamped lines to a fixed log file under the user's local application data Temp
 * folder, opening and closing the file on each call. ClearLog deletes that file. Exceptions from
 * writing or deleting are swallowed, so logging never throws to its callers.
 */
using System;
using System.IO;

namespace Updater
{
    class Logger
    {
        private static string _loggingFilePath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\TFUpdater.log";
            }
        }

        public static void Log(string text)
        {
            try {
                StreamWriter myfile = System.IO.File.AppendText(_loggingFilePath);
                myfile.WriteLine($"{DateTime.Now.ToString()}   {text}");
                myfile.Close();
            } catch {
                //ignore
            }
        }

        public static void ClearLog()
        {
            if (File.Exists(_loggingFilePath))
            {
                try { File.Delete(_loggingFilePath); } catch { };
            }
        }
    }
}
