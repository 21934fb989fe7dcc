/*
 * Tests for viewLinc_Bridge. Two pure tests check ViewLincEvent's state-update detection and its
 * XML text. Two end-to-end tests drive BridgeController against an HTTP double of the viewLinc
 * server. The bridge's event-log output is redirected into files under a per-process temp
 * directory, and Entries reads those files back. The tests then assert on the log and on what the
 * double received.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using viewLinc_Bridge;
using Xunit;

namespace Backend.Tests
{
    public class ViewLincTests
    {
        /// <summary>
        /// Appending the process id keeps concurrent test runs from reading each other's log files.
        /// </summary>
        private static readonly string LogDirectory = Path.Combine(Path.GetTempPath(), "viewLincBridgeTests" + Process.GetCurrentProcess().Id);

        /// <summary>
        /// A static constructor runs before any test member is touched, so the variable is set
        /// before any EventLog is created.
        /// </summary>
        static ViewLincTests()
        {
            // Mono writes event log entries as files here.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + LogDirectory);
        }

        /// <summary>
        /// Plays the viewLinc server on loopback: Basic credentials user/pass, GET /events answers
        /// Events, and each POST is recorded as "path body".
        /// </summary>
        private class ViewLincDouble : IDisposable
        {
            public const string Address = "http://localhost:59123";
            /// <summary>
            /// Volatile because the test thread swaps this value while the listener thread reads it
            /// for each GET.
            /// </summary>
            public volatile string Events = "[]";
            public readonly ConcurrentQueue<string> Posts = new ConcurrentQueue<string>();
            private readonly HttpListener _listener = new HttpListener();
            private volatile bool _running = true;

            public ViewLincDouble()
            {
                _listener.Prefixes.Add(Address + "/");
                _listener.Start();
                // A background thread, so an unfinished loop cannot keep the test process alive.
                new Thread(() =>
                {
                    // Mono's IsListening stays true after Close.
                    while (_running)
                    {
                        // Once Dispose closes the listener, GetContext throws. The empty catch
                        // swallows that, and the loop then sees _running false and exits.
                        try
                        {
                            HttpListenerContext context = _listener.GetContext();
                            // Any header other than Basic with "user:pass" gets a 401. The
                            // failed-connect test relies on this to see "(401)".
                            if (context.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pass")))
                                context.Response.StatusCode = 401;
                            else if (context.Request.HttpMethod == "POST")
                                Posts.Enqueue(context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
                            else
                            {
                                // Every authenticated non-POST request gets the current Events
                                // JSON, whatever its path.
                                byte[] body = Encoding.UTF8.GetBytes(Events);
                                context.Response.OutputStream.Write(body, 0, body.Length);
                            }
                            context.Response.Close();
                        }
                        catch (Exception) { }
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                // The flag is cleared before Close, so the loop has already been told to stop when
                // the blocked GetContext fails.
                _running = false;
                _listener.Close();
            }
        }

        /// <summary>
        /// An event log that Mono writes as files under LogDirectory.
        /// </summary>
        internal static EventLog LocalLog(string source) => new EventLog { Source = source };

        /// <summary>
        /// Returns the full text of each .log file under the Application folder, or an empty array
        /// before anything has been written.
        /// </summary>
        internal static string[] Entries()
        {
            string folder = Path.Combine(LogDirectory, "Application");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.log").Select(File.ReadAllText).ToArray() : new string[0];
        }

        /// <summary>
        /// The rows assert the following. A when_off appearing where none was known is an update,
        /// as is a new when_ack. The string "null" counts like a missing value. An empty candidate
        /// when_ack is not an update, and identical values are not an update.
        /// </summary>
        [Theory]
        [InlineData(null, null, "2026-12-14 02:00", null, true)]
        [InlineData("2026-12-14 02:00", null, "2026-12-14 02:00", "2026-12-14 02:05", true)]
        [InlineData("null", "null", "2026-12-14 02:00", null, true)]
        [InlineData("null", "null", "null", "null", false)]
        [InlineData(null, null, null, "", false)]
        [InlineData("2026-12-14 02:00", "2026-12-14 02:05", "2026-12-14 02:00", "2026-12-14 02:05", false)]
        public void IsStateUpdateSeesAClearOrAnAck(string knownOff, string knownAck, string candidateOff, string candidateAck, bool update)
        {
            ViewLincEvent known = new ViewLincEvent { when_off = knownOff, when_ack = knownAck };
            ViewLincEvent candidate = new ViewLincEvent { when_off = candidateOff, when_ack = candidateAck };
            Assert.Equal(update, known.IsStateUpdate(candidate));
        }

        [Fact]
        public void ToStringIsTheEventAsXmlWithoutDeclaration()
        {
            // Only id and when_on are set. The expected "UNKNOWN" for host_id shows the value used
            // when host_id is unset.
            string text = new ViewLincEvent { id = "101", when_on = "2026-12-14 02:00" }.ToString();
            Assert.StartsWith("<ViewLincEvent", text);
            XElement item = XElement.Parse(text);
            Assert.Equal("101", item.Element("id").Value);
            Assert.Equal("UNKNOWN", item.Element("host_id").Value);
        }

        [Fact]
        public void ConnectPollAndAckThroughTheController()
        {
            using (ViewLincDouble server = new ViewLincDouble())
            {
                // One active event, not yet cleared or acknowledged, is served on the first poll.
                server.Events = "[{\"id\":\"101\",\"when_on\":\"2026-12-14 02:00\",\"when_off\":null,\"when_ack\":null,\"deleted\":false}]";
                BridgeController controller = new BridgeController();

                // A successful Connect returns "OK", and its first poll writes the event to the
                // log under source viewLincBridge.
                Assert.Equal("OK", controller.Connect("lab", ViewLincDouble.Address, "user", "pass"));
                Assert.Contains(Entries(), e => e.Contains("<id>101</id>") && e.Contains("Source: viewLincBridge"));

                // The next poll sees the clear and writes the event again.
                server.Events = server.Events.Replace("\"when_off\":null", "\"when_off\":\"2026-12-14 02:10\"");
                // The bridge polls on its own schedule, so the log is checked every 200 ms for up
                // to 15 seconds before the final assert.
                Stopwatch watch = Stopwatch.StartNew();
                while (!Entries().Any(e => e.Contains("<when_off>2026-12-14 02:10</when_off>")) && watch.Elapsed.TotalSeconds < 15)
                    Thread.Sleep(200);
                Assert.Contains(Entries(), e => e.Contains("<when_off>2026-12-14 02:10</when_off>"));

                Assert.Equal("OK", controller.Ack("lab", "101", "Door shut", "checked"));
                // The ack is form-encoded to /events/{id}/ack, so "Door shut" arrives as
                // "Door+shut". Exactly one POST is expected.
                Assert.Equal(new[] { "/events/101/ack ack_action_taken=Door+shut&ack_comments=checked" }, server.Posts);

                Assert.Equal("OK", controller.Disconnect("lab"));
                controller.Stop();
            }
        }

        [Fact]
        public void FailedConnectAndUnknownSourceAnswerTheirText()
        {
            using (new ViewLincDouble())
            {
                BridgeController controller = new BridgeController();
                // The double rejects the wrong password with 401, and Connect returns text
                // containing that status rather than "OK".
                Assert.Contains("(401)", controller.Connect("lab", ViewLincDouble.Address, "user", "wrong"));
                // Disconnect and Ack on a source never connected both answer the same fixed
                // message.
                Assert.Equal("The specified source could not be found", controller.Disconnect("never"));
                Assert.Equal("The specified source could not be found", controller.Ack("never", "101", "a", "c"));
            }
        }
    }
}
