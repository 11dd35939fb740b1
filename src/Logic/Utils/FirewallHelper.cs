using System;
using System.Reflection;
using NetFwTypeLib;
using ReadyNasMonitor.Logic.Enumerations;

namespace ReadyNasMonitor.Logic.Utils
{
    /// <summary>
    /// Works with the Windows Firewall.
    /// </summary>
    public static class FirewallHelper
    {
        private const string APPLICATION_NAME = "ReadyNas Monitor";

        /// <summary>
        /// Adds this program to the authorized applications of the current firewall profile, so that the NAS answers reach it.
        /// Needs administrator rights.
        /// </summary>
        /// <returns>true on success</returns>
        public static bool AuthorizeApplication()
        {
            try
            {
                INetFwMgr manager = (INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr", true));
                INetFwAuthorizedApplication application = (INetFwAuthorizedApplication)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication", true));

                application.Name = APPLICATION_NAME;
                application.ProcessImageFileName = Assembly.GetEntryAssembly().Location;
                application.IpVersion = NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
                application.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                application.Enabled = true;

                manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(application);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Append("FirewallHelper.AuthorizeApplication", ex, LogLevel.Error);
                return false;
            }
        }
    }
}
