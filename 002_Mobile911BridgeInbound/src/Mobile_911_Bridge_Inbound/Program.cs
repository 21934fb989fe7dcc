/*
 * Runs the bridge as a Windows service and holds static state the other classes share: the event
 * log they write to, the system name passed on each server call, and the settings.
 */
namespace Mobile_911_Bridge_Inbound
{
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceModel.Discovery;
    using System.ServiceProcess;
    using Mobile_911_Bridge;
    using Mobile_911_Bridge_Inbound.PelnoviaServiceReference3;

    #region Program

    /// <summary>
    /// Mobile-911 V7 Bridge Inbound Module ---------------------------------------------------------
    /// </summary>

    internal static class Program
    {
        public static System.Diagnostics.EventLog EventLog = new EventLog();
        public static string SystemName = System.Environment.MachineName + "V7";
        public static Properties.Settings CurrentSettings = Properties.Settings.Default;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            // Set before the service runs, because every WriteEntry call in the host, service and
            // helper relies on this source.
            EventLog.Source = "Mobile-911 Bridge Inbound";
            ServiceBase.Run(new Mobile911BridgeWCFHostService());
        }
    }
    #endregion
}
