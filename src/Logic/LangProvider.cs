using System;
using System.IO;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Logic
{
    /// <summary>
    /// Gives the texts of the application in the language of the INI file found in the program's folder.
    /// </summary>
    public class LangProvider
    {
        /// <summary>
        /// Name of the language file, in the program's folder
        /// </summary>
        public const string FILE_NAME = "Language.ini";

        private static readonly LangProvider instance = new LangProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME));

        private readonly IniFile iniFile;

        /// <summary>
        /// Reads the texts of a language file
        /// </summary>
        /// <param name="iniPath">full path of the INI file; a missing file gives the default texts</param>
        public LangProvider(string iniPath)
        {
            iniFile = new IniFile(iniPath);
        }

        public static LangProvider Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the text of a key in a section of the language file, else the default text
        /// </summary>
        public string GetStringDefault(string section, string key, string defaultValue)
        {
            string value = iniFile.GetValue(section, key);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
