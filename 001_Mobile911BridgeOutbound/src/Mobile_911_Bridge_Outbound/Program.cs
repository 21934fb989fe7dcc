/*
 * Entry point that sets the event log source and runs the pipe service under the Windows service
 * host. Its static fields are shared across the program: EventLog receives every log entry,
 * SystemName is sent with each remote call, and CurrentSettings supplies the discovery flag and
 * server URIs.
 */
using System;
using System.ServiceProcess;
using System.Net.Sockets;
using System.Xml.XPath;
using System.Diagnostics;

using System.ServiceModel;
using System.ServiceModel.Discovery;

using Mobile_911_Bridge_Outbound.Properties;

namespace Mobile_911_Bridge_Outbound
{
    static class Program
    {
        #region Public Members
        public static EventLog EventLog = new EventLog();

        /// <summary>
        /// Computed once when the class loads; a machine named HOST1 yields HOST1V7.
        /// </summary>
        public static string SystemName = Environment.MachineName + "V7";

        public static ServerTypes ServerType = ServerTypes.Unknown;

        /// <summary>
        /// Shared settings instance whose properties are read-only at run time.
        /// </summary>
        public static Settings CurrentSettings = Settings.Default;
        #endregion

        #region Main
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Create Service Descriptor and start Service

            EventLog.Source = "Mobile-911 Bridge Outbound";

            Mobile_911_Bridge.Mobile911BridgePipeService service = new Mobile_911_Bridge.Mobile911BridgePipeService();

            ServiceBase.Run(service);
        }
        #endregion

        #region Internals
        public enum ServerTypes { Unknown, PelnoviaService3 };

        #endregion
    }
}
