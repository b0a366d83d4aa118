namespace irvoip
{
    /// <summary>
    /// All of these start empty or null until something assigns them.
    /// </summary>
    public static class GlobalVariables
    {
        public static string _Program_Version = "";
        public static MainWindow Fmain = null;
        public static string _program_data_path = "";
        public static string _default_log_path = "";
        public static string licenseKey = "";
    }
}
