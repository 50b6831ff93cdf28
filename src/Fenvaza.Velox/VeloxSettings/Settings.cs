/*
 * Static access to the settings in the executing assembly's .config file through
 * System.Configuration. The history file path is fixed next to the assembly. DataDirectory is
 * re-read from the config on every access. QuantificationMode is read once when the type is first
 * used and then kept in memory; it is written back only by SaveSettings. Both appSettings keys
 * must exist, because a missing key makes the indexer return null and reading Value then throws.
 */
using System.Configuration;
using System.IO;
using System.Reflection;
using Fenvaza.Velox.External;

namespace Fenvaza.Velox.VeloxSettings
{
    public static class Settings
    {
        private static string dataDirKey = "DataDirectory";
        private static string quantificationModesKey = "QuantificationModes";

        public static string HistoryDataFile
        {
            get { return Path.Combine(GetExecutingDir(), "history.xml"); }
        }

        public static string DataDirectory
        {
            get { return GetDataDirectoryFromConfig(); }
        }

        /// <summary>
        /// Runs at type initialization, so a missing config entry surfaces as a
        /// TypeInitializationException the first time Settings is used.
        /// </summary>
        public static QuantificationMode QuantificationMode { get; set; } = GetQuantificationModeFromConfig();

        public static void SaveSettings()
        {
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            Configuration config = ConfigurationManager.OpenExeConfiguration(assemblyLocation);
            // A flags value is stored by name, such as "Integrated, WeightPercent", and
            // Enum.TryParse reads that form back.
            config.AppSettings.Settings[quantificationModesKey].Value = QuantificationMode.ToString();
            config.Save();
        }

        public static void UpdateDataDirectory(string newDir)
        {
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            Configuration config = ConfigurationManager.OpenExeConfiguration(assemblyLocation);
            // Only the config file changes; DataDirectory returns the new value on its next access
            // because it re-reads the file each time.
            config.AppSettings.Settings[dataDirKey].Value = newDir;
            config.Save();
        }

        private static string GetDataDirectoryFromConfig()
        {
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            Configuration config = ConfigurationManager.OpenExeConfiguration(assemblyLocation);
            KeyValueConfigurationCollection appSettings = config.AppSettings.Settings;
            return appSettings[dataDirKey].Value;
        }

        private static QuantificationMode GetQuantificationModeFromConfig()
        {
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            Configuration config = ConfigurationManager.OpenExeConfiguration(assemblyLocation);
            KeyValueConfigurationCollection appSettings = config.AppSettings.Settings;
            string modesString = appSettings[quantificationModesKey].Value;
            bool wasParsed = System.Enum.TryParse(modesString, out QuantificationMode modes);
            // A value that does not parse, such as a misspelled mode name, falls back to
            // Deconvoluted alone.
            return wasParsed ? modes : QuantificationMode.Deconvoluted;
        }

        private static string GetExecutingDir()
        {
            string executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // GetDirectoryName gives null for a root path; that case is turned into an explicit
            // error here.
            if (executingDir == null)
            {
                throw new System.InvalidOperationException("missing assembly location");
            }

            return executingDir;
        }
    }
}
