namespace ReadyNasMonitor.Tests
{
    /// <summary>
    /// Builds NAS answers in the format NasInfo decodes: 28 header characters, then tab-separated
    /// MAC, name, IP, the device lines (one a line) and the RAIDiator version and time.
    /// </summary>
    internal static class NasAnswer
    {
        public const string Header = "0123456789012345678901234567";

        public const string Raidiator = "!!version=4.1.7,time=1282266300";

        public static string Build(params string[] deviceLines)
        {
            return Header + "0:d:a2:1:2:3\tnas-home\t127.0.0.1\t" + string.Join("\n", deviceLines) + "\t" + Raidiator;
        }
    }
}
