using System;
using System.Linq;

namespace irvoip
{
    /// <summary>
    /// The switches the program is started with.
    /// </summary>
    public static class CommandLine
    {
        /// <summary>
        /// Empty strings and zeros stand for a switch that was not given, and CheckParameters tests
        /// for exactly these values.
        /// </summary>
        public class CommandLineParameters
        {
            public string Command = "";
            public int Port = 0;
            public string UserName = "";
            public string Remote_UserName = "";
            public string Remote_IP = "";
            public int Remote_PORT = 0;
            public string GID = "";
            public string Configfilename = "";
            public string Logfolder = "";
            public string Statfilename = "";
            public bool Show = false;
        }

        public static CommandLineParameters Parameters = new CommandLineParameters();

        /// <summary>
        /// Reads the switches into Parameters.
        /// </summary>
        /// <param name="args">the switches; the process's own when not given</param>
        /// <returns>whether the program can run with them</returns>
        public static bool CheckParameters(string[] args = null)
        {
            // Element 0 of Environment.GetCommandLineArgs is the program itself, so it is skipped.
            if (args == null)
                args = Environment.GetCommandLineArgs().Skip(1).ToArray();

            // A fresh object on every call keeps values from an earlier call from carrying over.
            // Given twice, a switch keeps its later value.
            Parameters = new CommandLineParameters();

            for (int i = 0; i < args.Length; i++)
            {
                // Switch names match in any case ("-COMMAND" works), but values are kept as typed.
                string name = args[i].ToLowerInvariant();
                // -show is the only switch that takes no value.
                if (name == "-show")
                {
                    Parameters.Show = true;
                    continue;
                }

                // A value that is missing or starts with "-" refuses the whole line, so no value
                // can begin with a dash (a negative port, for one).
                if (i + 1 >= args.Length || args[i + 1].StartsWith("-"))
                    return false;

                string value = args[++i];
                switch (name)
                {
                    case "-command":
                        Parameters.Command = value;
                        break;
                    case "-port":
                        if (!int.TryParse(value, out Parameters.Port))
                            return false;
                        break;
                    case "-username":
                        Parameters.UserName = value;
                        break;
                    case "-remote_username":
                        Parameters.Remote_UserName = value;
                        break;
                    case "-remote_ip":
                        Parameters.Remote_IP = value;
                        break;
                    case "-remote_port":
                        if (!int.TryParse(value, out Parameters.Remote_PORT))
                            return false;
                        break;
                    case "-gid":
                        Parameters.GID = value;
                        break;
                    case "-config":
                        Parameters.Configfilename = value;
                        break;
                    case "-logfolder":
                        Parameters.Logfolder = value;
                        break;
                    case "-statfile":
                        Parameters.Statfilename = value;
                        break;
                    // An unknown switch refuses the whole line.
                    default:
                        return false;
                }
            }

            // Both commands need a user name.
            if (Parameters.UserName == "")
                return false;

            // The command is compared by case, so "send" is refused. SEND also needs the remote
            // user, IP and a nonzero remote port.
            if (Parameters.Command == "SEND")
                return Parameters.Remote_UserName != "" && Parameters.Remote_IP != "" && Parameters.Remote_PORT != 0;

            return Parameters.Command == "RECEIVE";
        }
    }
}
