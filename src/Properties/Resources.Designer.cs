using System.Resources;

namespace ReadyNasMonitor.Properties
{
    /// <summary>
    /// Strongly typed access to the strings of Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("ReadyNasMonitor.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceManager;
            }
        }

        /// <summary>
        /// Version of the application shown in the copyright panel and the reports.
        /// </summary>
        internal static string ApplicationVersion
        {
            get { return ResourceManager.GetString("ApplicationVersion"); }
        }

        /// <summary>
        /// Date of that version.
        /// </summary>
        internal static string ApplicationDate
        {
            get { return ResourceManager.GetString("ApplicationDate"); }
        }
    }
}
