/*
 * Tests the outbound bridge. It checks that NamedPipeProtocol.ProcessRequest turns each XML
 * request into one call on ServerDouble and answers malformed requests with their error text. It
 * also checks the failover from an unanswered primary URI to the secondary, and runs
 * Mobile911BridgePipeService end to end over its named pipe. Run calls ServiceBase's protected
 * OnStart and OnStop by reflection and is shared with InboundTests. The assembly attribute
 * disables parallel runs, because the tests share a pipe name, a port and static settings.
 */
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using Mobile_911_Bridge;
using Xunit;
using Program = Mobile_911_Bridge_Outbound.Program;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    public class OutboundTests
    {
        /// <summary>
        /// The shortest valid request; its call carries only the system name.
        /// </summary>
        private const string Refresh = "<requestRefresh></requestRefresh>";

        static OutboundTests()
        {
            Program.EventLog.Source = "Mobile-911 Bridge Outbound";
            // Mono's settings provider finds no configuration without an entry assembly.
            Program.CurrentSettings["UseDiscovery"] = false;
            Program.CurrentSettings["PrimaryURI"] = ServerDouble.Uri;
        }

        /// <summary>
        /// GetMethod looks up the non-public method declared on ServiceBase; an exception thrown
        /// inside comes back wrapped in TargetInvocationException.
        /// </summary>
        internal static void Run(ServiceBase service, string method, params object[] args)
        {
            typeof(ServiceBase).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
        }

        [Theory]
        [InlineData("<eventMessage><address>A1</address><id>7</id><body>Tank high</body><active>true</active><acked>False</acked></eventMessage>", "SendEventMessage|A1|7|True|False|Tank high|")]
        [InlineData("<errorResponse><address>A1</address><description>Lost</description><type>Informational</type></errorResponse>", "SendErrorResponse|A1|Informational|Lost|")]
        [InlineData("<errorResponse><address>A1</address><description>Lost</description><id>9</id><type>Standby</type></errorResponse>", "SendErrorResponseWithId|A1|9|Standby|Lost|")]
        [InlineData("<healthResponse><address>A1</address><status>RUNNING</status><type>OK</type></healthResponse>", "SendHealthResponse|A1|OK|RUNNING|")]
        [InlineData("<reportResponse><address>A1</address><body>Rows</body><reportNumber>4</reportNumber><itemNumber>2</itemNumber><itemCount>3</itemCount></reportResponse>", "SendReportResponse|A1|4|2|3|Rows|")]
        [InlineData(Refresh, "SendRefreshRequest|")]
        [InlineData("<testServer/>", null)]
        public void EachRequestReachesTheServer(string request, string call)
        {
            using (ServerDouble server = new ServerDouble())
            {
                // The XML element order does not fix the argument order: body comes before active
                // in the first row but after acked in the call. An id in an errorResponse selects
                // SendErrorResponseWithId, as in the third row.
                Assert.Equal(NamedPipeProtocol._success, new NamedPipeProtocol().ProcessRequest(request));
                // testServer only opens a client, which calls no operation.
                Assert.Equal(call == null ? new string[0] : new[] { call + Program.SystemName }, server.Calls);
            }
        }

        [Theory]
        [InlineData("", "The request appears empty")]
        [InlineData(" \0\0", "The request appears empty")]
        [InlineData("not xml", "The request could not be parsed.")]
        [InlineData("<unknown>1</unknown>", "The request is not recognized")]
        [InlineData("<eventMessage><address>A1</address></eventMessage>", "The element id is required")]
        [InlineData("<eventMessage><address>A1</address><id>7</id><body>B</body><active>1</active><acked>false</acked></eventMessage>", "The element active must be a bool")]
        [InlineData("<errorResponse><address>A1</address><description>D</description><type>Fatal</type></errorResponse>", "The element errorType must be one of {Error, Informational, Standby}")]
        [InlineData("<healthResponse><address>A1</address><status>RUNNING</status></healthResponse>", "The element healthResponseType is required")]
        [InlineData("<reportResponse><address>A1</address><body>B</body><reportNumber>4</reportNumber><itemNumber>2</itemNumber><itemCount>x</itemCount></reportResponse>", "The element itemCount must be an int")]
        public void BadRequestsAnswerTheirErrorText(string request, string error)
        {
            // A blank or NUL-padded request counts as empty. An active of "1" is rejected, while
            // "true" and "False" pass in the test above. A type outside the enum, such as Fatal,
            // is reported under the name errorType.
            Assert.Equal(error, new NamedPipeProtocol().ProcessRequest(request));
        }

        [Fact]
        public void UnansweredServerGivesWcfExceptionAndTheThirdAttemptGoesToTheSecondary()
        {
            string primary = Program.CurrentSettings.PrimaryURI;
            try
            {
                // Nothing listens on this port, so the call fails and its text starts with "WCF
                // Exception: ".
                Program.CurrentSettings["PrimaryURI"] = "http://localhost:59129/Nobody";
                Assert.StartsWith("WCF Exception: ", new NamedPipeProtocol().ProcessRequest(Refresh));

                // With a secondary set, the same request succeeds; a single recorded call shows
                // the failed primary attempts made no call on the double.
                Program.CurrentSettings["SecondaryURI"] = ServerDouble.Uri;
                using (ServerDouble server = new ServerDouble())
                {
                    Assert.Equal(NamedPipeProtocol._success, new NamedPipeProtocol().ProcessRequest(Refresh));
                    Assert.Single(server.Calls);
                }
            }
            finally
            {
                Program.CurrentSettings["PrimaryURI"] = primary;
                // Restores the shared settings so that later tests use the primary again and have
                // no secondary.
                Program.CurrentSettings["SecondaryURI"] = "";
            }
        }

        [Fact]
        public void PipeServiceAnswersARequestAfterAPresenceCheck()
        {
            using (ServerDouble server = new ServerDouble())
            {
                Mobile911BridgePipeService service = new Mobile911BridgePipeService();
                // OnStart returns at once; the worker looks for the endpoint and then serves the
                // pipe.
                Run(service, "OnStart", new object[] { new string[0] });
                try
                {
                    // The inbound bridge connects and closes without writing.
                    using (NamedPipeClientStream check = new NamedPipeClientStream(".", "WIN911SmartphoneBridge", PipeDirection.InOut))
                        check.Connect(10000);

                    // This second client is answered only if the service disconnected after the
                    // empty presence check and waited again.
                    using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "WIN911SmartphoneBridge", PipeDirection.InOut))
                    {
                        pipe.Connect(10000);
                        byte[] request = Encoding.ASCII.GetBytes(Refresh);
                        pipe.Write(request, 0, request.Length);
                        pipe.Flush();
                        // ReadToEnd returns once the service disconnects after writing its answer.
                        Assert.Equal(NamedPipeProtocol._success, new StreamReader(pipe, Encoding.ASCII).ReadToEnd());
                    }

                    // Set by the worker, because FindEndpoint reached the double.
                    Assert.Equal(Program.ServerTypes.PelnoviaService3, Program.ServerType);
                    Assert.Single(server.Calls);
                }
                finally
                {
                    // OnStop disposes the pipe, which ends the worker's wait for another client.
                    Run(service, "OnStop");
                }
            }
        }
    }
}
