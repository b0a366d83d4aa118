using System;
using System.IO;

namespace irvoip
{
    public static class UtilityVarie
    {
        private const string LOG_FILENAME = "irvoip.log";

        public static string getProgramDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        public static void log(string message, string type)
        {
            // When -logfolder is empty, the default log path is used.
            string folder = CommandLine.Parameters.Logfolder != "" ? CommandLine.Parameters.Logfolder : GlobalVariables._default_log_path;
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + type + "] " + message + Environment.NewLine;

            try
            {
                // The folder and file name are joined by plain concatenation, so the folder must
                // end with a separator: "log/" gives "log/irvoip.log".
                File.AppendAllText(folder + LOG_FILENAME, line);
            }
            catch (Exception)
            {
                // a line that can't be written is skipped
            }
        }
    }
}
