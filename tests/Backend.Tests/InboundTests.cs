/*
 * Tests the inbound bridge's WCF service, its forwarding helper and its host service against local
 * doubles. PipeCounter serves the outbound bridge's pipe and the notifier's pipe and counts the
 * clients that connect, while ServerDouble records the calls made on the server. The static
 * constructor turns discovery off and points PrimaryURI at ServerDouble.Uri before any test runs.
 * WaitFor polls a condition, because these tests check results that arrive after the call under
 * test returns. The pipe names, the HTTP port and Program.EventLog are shared, and the tests run
 * one at a time under the attribute set in OutboundTests.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mobile_911_Bridge;
using Mobile_911_Bridge_Inbound;
using Xunit;
using Program = Mobile_911_Bridge_Inbound.Program;

namespace Backend.Tests
{
    public class InboundTests
    {
        /// <summary>
        /// Runs once, before the class's first test, so every test sees these settings.
        /// </summary>
        static InboundTests()
        {
            Program.EventLog.Source = "Mobile-911 Bridge Inbound";
            Program.CurrentSettings["UseDiscovery"] = false;
            Program.CurrentSettings["PrimaryURI"] = ServerDouble.Uri;
        }

        /// <summary>
        /// Serves a pipe in byte mode and counts the clients that connect.
        /// </summary>
        private class PipeCounter : IDisposable
        {
            /// <summary>
            /// A public field so Interlocked.Increment can take it by ref while the test thread
            /// reads it.
            /// </summary>
            public int Connections;
            private volatile bool _running = true;
            private NamedPipeServerStream _pipe;

            public PipeCounter(string name)
            {
                new Thread(() =>
                {
                    // A single allowed instance, so the pipe takes one client at a time and later
                    // clients wait for Disconnect.
                    using (_pipe = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte))
                    {
                        while (_running)
                        {
                            // Errors are swallowed so the loop keeps serving; once Dispose sets
                            // _running to false and disposes the pipe, the failing wait ends the
                            // loop.
                            try
                            {
                                _pipe.WaitForConnection();
                                Interlocked.Increment(ref Connections);
                                // Reads at most 256 bytes and throws them away; only the
                                // connection counts.
                                _pipe.Read(new byte[256], 0, 256);
                                _pipe.Disconnect();
                            }
                            catch (Exception) { }
                        }
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                _running = false;
                // Disposing the pipe ends a WaitForConnection that is blocking the thread.
                _pipe.Dispose();
            }
        }

        /// <summary>
        /// Checks every 100 ms until the condition holds or the time is up, then checks once more;
        /// with 5 seconds that is about 50 checks.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void GetModuleInfoNamesThisMachine()
        {
            TELTATRA.BusinessCore.MessageData.ModuleInfo info = new Mobile911BridgeWCFService().GetModuleInfo();
            // System is the machine name plus "V7"; a machine named HOST gives "HOSTV7".
            Assert.Equal(new[] { "Mobile911", "Default", Environment.MachineName + "V7" }, new[] { info.Type, info.PeerGroup, info.System });
        }

        [Theory]
        [InlineData("event")]
        [InlineData("ack")]
        [InlineData("report")]
        [InlineData("reportitem")]
        public void FailedForwardIsRetriedOnce(string operation)
        {
            using (PipeCounter bridge = new PipeCounter("WIN911SmartphoneBridge"))
            using (PipeCounter notifier = new PipeCounter("WIN911SmartphoneNotifier"))
            {
                Mobile911BridgeWCFService service = new Mobile911BridgeWCFService();
                // Two connections on each pipe mean the first try and exactly one retry; the
                // switch only chooses which request starts the forward.
                switch (operation)
                {
                    case "event": service.RequestEvent("A1", eventType.ACTIVE); break;
                    case "ack": service.RequestAck("A1", "7", "1"); break;
                    case "report": service.RequestReport("A1", 4); break;
                    case "reportitem": service.RequestReportItem("A1", 4, 2); break;
                }

                // Mono refuses the notifier's message mode, so both tries fail after connecting.
                Assert.True(WaitFor(() => bridge.Connections == 2 && notifier.Connections == 2, 5), bridge.Connections + " " + notifier.Connections);
            }
        }

        [Fact]
        public void RequestHealthThatCannotForwardSendsStopped()
        {
            using (ServerDouble server = new ServerDouble())
            {
                // No pipe serves the outbound bridge here, so the request cannot be forwarded and
                // the service answers the server itself.
                new Mobile911BridgeWCFService().RequestHealth("A1");
                Assert.True(WaitFor(() => server.Calls.Any(), 20));
                // A recorded call joins the operation and its arguments with "|", with the system
                // name last.
                Assert.Equal(new[] { "SendHealthResponse|A1|Error|STOPPED|" + Program.SystemName }, server.Calls);
            }
        }

        [Fact]
        public void ThirdAttemptWithoutSecondaryFailsWithoutThrowing()
        {
            // With no SecondaryURI set, the third attempt must return false and fill errorMsg
            // instead of throwing.
            string errorMsg;
            // On RequestHealth's pool thread, a throw here would end the whole service.
            Assert.False(PelnoviaService3Helper.SendHealthResponse("A1", Mobile_911_Bridge_Inbound.PelnoviaServiceReference3.healthResponseType.Error, "STOPPED", PelnoviaService3Helper.Attempt.Third, out errorMsg));
            Assert.NotEmpty(errorMsg);
        }

        [Fact]
        public void HostServiceAnswersOverHttpFromConfigurationAndLogsAFailedOpen()
        {
            // Run calls the protected OnStart by reflection, as the service manager would.
            Mobile911BridgeWCFHostService host = new Mobile911BridgeWCFHostService();
            EventLog log = Program.EventLog;
            OutboundTests.Run(host, "OnStart", new object[] { new string[0] });
            try
            {
                // The address that the host is expected to open from its configuration.
                ChannelFactory<IPelnoviaBridge> factory = new ChannelFactory<IPelnoviaBridge>(new BasicHttpBinding(), "http://localhost:59122/Mobile911Bridge");
                string system = null;
                Assert.True(WaitFor(() =>
                {
                    // Calls fail with CommunicationException until the host has opened, so the
                    // loop tries again for up to 20 seconds.
                    try { system = factory.CreateChannel().GetModuleInfo().System; }
                    catch (CommunicationException) { }
                    return system != null;
                }, 20));
                Assert.Equal(Program.SystemName, system);

                // A second host cannot open the address that the first holds.
                Program.EventLog = ViewLincTests.LocalLog(log.Source);
                // The second host's failure to open must reach the event log, here the swapped
                // local log, and not be thrown.
                OutboundTests.Run(new Mobile911BridgeWCFHostService(), "OnStart", new object[] { new string[0] });
                Assert.True(WaitFor(() => ViewLincTests.Entries().Any(e => e.Contains("Mobile911BridgeWCFHostService could not open its endpoints")), 20));
            }
            finally
            {
                // Restores the shared log and stops the first host, which frees the port for later
                // tests.
                Program.EventLog = log;
                OutboundTests.Run(host, "OnStop");
            }
        }
    }
}
