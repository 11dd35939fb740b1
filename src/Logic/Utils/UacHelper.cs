using System.Security.Principal;

namespace ReadyNasMonitor.Logic.Utils
{
    /// <summary>
    /// Tells about the rights of the running process.
    /// </summary>
    public static class UacHelper
    {
        /// <summary>
        /// True when the process runs as administrator (elevated, with UAC)
        /// </summary>
        public static bool IsProcessElevated
        {
            get
            {
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
        }
    }
}
