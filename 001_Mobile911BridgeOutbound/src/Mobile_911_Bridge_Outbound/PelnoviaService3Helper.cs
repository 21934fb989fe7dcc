/*
 * Sends calls to the remote service through the generated WCF client and chooses the endpoint each
 * call uses. Every send method builds a fresh client, gets an address from AttemptEndpoint for the
 * given attempt, makes one call, logs the outcome and returns true or false with the exception
 * message. With discovery on, a UDP discovery result is cached in a static field and reused until
 * a send or test fails and clears it, so the next call discovers again. With discovery off, the
 * First and Second attempts use the primary URI and Third uses the secondary. Retrying is left to
 * callers, which call again with the next Attempt value.
 */
using System;
using System.Linq;

using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Xml.Linq;
using Mobile_911_Bridge_Outbound.PelnoviaServiceReference3;

namespace Mobile_911_Bridge_Outbound
{
    static class PelnoviaService3Helper
    {
        /// <summary>
        /// Null means no endpoint is cached. DiscoverEndpoint fills it, and every exception path in
        /// the send and test methods sets it back to null.
        /// </summary>
        private static EndpointAddress DiscoveredEndpoint;

        #region Public Interface
        /// <summary>
        /// Selects the configured server only when discovery is off; with discovery on, all three
        /// values lead to the same discovered endpoint.
        /// </summary>
        public enum Attempt { First, Second, Third };

        /// <summary>
        /// Returns true at once when an endpoint is already cached. Otherwise it runs discovery,
        /// logs every endpoint found and caches the one whose URI sorts first. The result is true
        /// only if an endpoint ends up cached; errorMsg stays empty when no server answers, so
        /// false with an empty message means none were found.
        /// </summary>
        public static bool DiscoverEndpoint(out string errorMsg)
        {
            errorMsg = String.Empty;

            if (DiscoveredEndpoint == null)
            {
                try
                {
                    using (DiscoveryClient dc = new DiscoveryClient(new UdpDiscoveryEndpoint()))
                    {
                        try
                        {
                            // FindCriteria matches endpoints that advertise this contract;
                            // Duration caps how long Find waits for replies, here three seconds.
                            var criteria = new FindCriteria(typeof(IPelnoviaServer3)) { Duration = new TimeSpan(0, 0, 3) };

                            FindResponse discoveredEndpoints = dc.Find(criteria);
                            // This first pass only logs what answered. The endpoint is taken from
                            // the second Find below, which waits another three seconds.
                            Program.EventLog.WriteEntry("Discovered " + discoveredEndpoints.Endpoints.Count().ToString() + " endpoints", System.Diagnostics.EventLogEntryType.Information);
                            foreach (EndpointDiscoveryMetadata endpoint in discoveredEndpoints.Endpoints)
                            {
                                string contractTypeNames = "";
                                string extensions = "";
                                string listenUris = "";
                                string scopes = "";

                                foreach (var s in endpoint.ContractTypeNames)
                                    contractTypeNames += s.ToString() + " ";

                                foreach (var e in endpoint.Extensions)
                                    extensions += e.ToString() + " ";

                                foreach (var u in endpoint.ListenUris)
                                    listenUris += u.ToString() + " ";

                                foreach (var s in endpoint.Scopes)
                                    scopes += s.ToString() + " ";

                                Program.EventLog.WriteEntry("Discovered a Mobile-911 V2.03 server" +
                                    "\n  Address " + endpoint.Address.ToString() +
                                    "\n  ContractTypeNames " + contractTypeNames +
                                    "\n  Extensions " + extensions +
                                    "\n  ListenUris " + listenUris +
                                    "\n  Scopes " + scopes +
                                    "\n  Version " + endpoint.Version.ToString(), System.Diagnostics.EventLogEntryType.Information);
                            }

                            // find only compatible endpoints
                            FindResponse compatibleEndpoints = dc.Find(new FindCriteria(typeof(IPelnoviaServer3)) { Duration = new TimeSpan(0, 0, 3) });

                            if (compatibleEndpoints.Endpoints.Count() > 0)
                            {
                                foreach (EndpointDiscoveryMetadata endpoint in compatibleEndpoints.Endpoints)
                                {
                                    string contractTypeNames = "";
                                    string extensions = "";
                                    string listenUris = "";
                                    string scopes = "";

                                    foreach (var s in endpoint.ContractTypeNames)
                                        contractTypeNames += s.ToString() + " ";

                                    foreach (var e in endpoint.Extensions)
                                        extensions += e.ToString() + " ";

                                    foreach (var u in endpoint.ListenUris)
                                        listenUris += u.ToString() + " ";

                                    foreach (var s in endpoint.Scopes)
                                        scopes += s.ToString() + " ";

                                    Program.EventLog.WriteEntry("Discovered Mobile-911 V2.03 server" +
                                        "\n  Address " + endpoint.Address.ToString() +
                                        "\n  ContractTypeNames " + contractTypeNames +
                                        "\n  Extensions " + extensions +
                                        "\n  ListenUris " + listenUris +
                                        "\n  Scopes " + scopes +
                                        "\n  Version " + endpoint.Version.ToString(), System.Diagnostics.EventLogEntryType.Information);
                                }

                                DiscoveredEndpoint = (from endpoint in compatibleEndpoints.Endpoints orderby endpoint.Address.Uri.ToString() select endpoint).FirstOrDefault().Address;
                                Program.EventLog.WriteEntry("Using Mobile-911 V2.03 server at " + DiscoveredEndpoint.ToString(), System.Diagnostics.EventLogEntryType.Information);
                            }
                            else
                            {
                                Program.EventLog.WriteEntry("No Mobile-911 V2.03 servers could be discovered", System.Diagnostics.EventLogEntryType.Information);
                            }
                        }
                        catch (Exception e)
                        {
                            // A Find failure is logged and returned through errorMsg; the cache
                            // stays null, so the method returns false.
                            Program.EventLog.WriteEntry("DiscoveryClient::Find failed - " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                            errorMsg = e.Message;
                        }

                        dc.Close();
                    }
                }
                catch (Exception e)
                {
                    // Catches failures creating or disposing the discovery client; the cache stays
                    // null.
                    Program.EventLog.WriteEntry("new DiscoveryClient failed - " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = e.Message;
                }
            }

            return DiscoveredEndpoint != null;
        }

        /// <summary>
        /// Returns null when discovery finds nothing or when Third is asked for and no secondary
        /// URI is configured.
        /// </summary>
        private static EndpointAddress AttemptEndpoint(Attempt attempt, out string errorMsg)
        {
            errorMsg = String.Empty;

            // Discover (or abbreviate) pecking order
            if (Program.CurrentSettings.UseDiscovery)
            {
                // The attempt value is ignored here. A cached endpoint is reused, and after a
                // failure has cleared the cache, discovery runs again, which can take several
                // seconds.
                DiscoverEndpoint(out errorMsg);
                return DiscoveredEndpoint;
            }

            // Try a configured server
            switch (attempt)
            {
                // First and Second both resolve to the primary URI, so a caller's three attempts
                // hit the primary twice before the secondary.
                case Attempt.First:
                case Attempt.Second:
                    return new EndpointAddress(Program.CurrentSettings.PrimaryURI);

                case Attempt.Third:
                    if (String.IsNullOrEmpty(Program.CurrentSettings.SecondaryURI))
                    {
                        // Logged only as Information; the caller receives null together with this
                        // message.
                        errorMsg = "A secondary Mobile-911 V2.03 server was not configured";
                        Program.EventLog.WriteEntry(errorMsg, System.Diagnostics.EventLogEntryType.Information);
                        return null;
                    }

                    return new EndpointAddress(Program.CurrentSettings.SecondaryURI);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Without discovery, Second is skipped because it resolves to the same primary URI as
        /// First, so the primary is tried once and then the secondary.
        /// </summary>
        public static bool FindEndpoint(out string errorMsg)
        {
            errorMsg = String.Empty;

            if (Program.CurrentSettings.UseDiscovery)
            {
                return DiscoverEndpoint(out errorMsg);
            }


            if (TestServer(Attempt.First, out errorMsg))
                return true;

            if (TestServer(Attempt.Third, out errorMsg))
                return true;

            return false;
        }

        /// <summary>
        /// Makes one call with no retry inside. errorMsg first holds any message from
        /// AttemptEndpoint, and an exception replaces it.
        /// </summary>
        public static bool SendEventMessage(string address, string id, bool active, bool acked, string body, Attempt attempt, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    // Each call builds its own client, so the address set here applies only to
                    // this one call.
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);

                    // Program.SystemName is passed as the last argument of every operation,
                    // identifying the sender by machine name.
                    client.SendEventMessage(address, id, active, acked, body, Program.SystemName);
                    Program.EventLog.WriteEntry("EventMessage successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), System.Diagnostics.EventLogEntryType.Information);
                    return true;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("EventMessage could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = e.Message;

                    // Clearing the cache makes the next attempt rediscover when discovery is on;
                    // with discovery off, endpoint choice does not use the cache.
                    DiscoveredEndpoint = null;
                    return false;
                }
            }
        }

        public static bool SendErrorResponse(string address, errorType type, string description, string id, Attempt attempt, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);

                    // A null or empty id selects the call without an id, so <id></id> and a
                    // missing id element behave alike.
                    if (String.IsNullOrEmpty(id))
                    {
                        client.SendErrorResponse(address, type, description, Program.SystemName);
                    }
                    else
                    {
                        client.SendErrorResponseWithId(address, id, type, description, Program.SystemName);
                    }

                    Program.EventLog.WriteEntry("ErrorResponse successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), System.Diagnostics.EventLogEntryType.Information);
                    return true;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("ErrorResponse could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = e.Message;

                    DiscoveredEndpoint = null;

                    return false;
                }
            }
        }

        public static bool SendHealthResponse(string address, healthResponseType type, string status, Attempt attempt, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);

                    client.SendHealthResponse(address, type, status, Program.SystemName);
                    Program.EventLog.WriteEntry("HealthResponse successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), System.Diagnostics.EventLogEntryType.Information);

                    return true;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("HealthResponse could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = e.Message;

                    DiscoveredEndpoint = null;

                    return false;
                }
            }
        }

        public static bool SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, Attempt attempt, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);

                    client.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, Program.SystemName);
                    Program.EventLog.WriteEntry("ReportResponse successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), System.Diagnostics.EventLogEntryType.Information);

                    return true;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("ReportResponse could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = e.Message;

                    DiscoveredEndpoint = null;

                    return false;
                }
            }
        }

        public static bool SendRefreshRequest(Attempt attempt, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);

                    client.SendRefreshRequest(Program.SystemName);
                    Program.EventLog.WriteEntry("RequestRefresh successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), System.Diagnostics.EventLogEntryType.Information);

                    return true;
                }
                catch (Exception e)
                {
                    // Unlike the other send methods, the log adds the inner exception message
                    // directly after the outer one, with no separator; errorMsg keeps only the
                    // outer message.
                    Program.EventLog.WriteEntry("RequestRefresh could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message + (e.InnerException != null ? e.InnerException.Message : String.Empty), System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = e.Message;

                    DiscoveredEndpoint = null;

                    return false;
                }
            }
        }

        /// <summary>
        /// Opening a client channel is the whole test. A null address returns false with
        /// AttemptEndpoint's message and no exception.
        /// </summary>
        public static bool TestServer(Attempt attempt, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);
                    if (client.Endpoint.Address != null)
                    {
                        client.Open();
                        Program.EventLog.WriteEntry("TestServer opened a client to the Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), System.Diagnostics.EventLogEntryType.Information);
                        return true;
                    }

                    return false;
                }
                catch (System.ServiceModel.Security.SecurityNegotiationException e)
                {
                    Program.EventLog.WriteEntry("TestServer failed while negotiating security with the Mobile-911 server at " + client.Endpoint.Address.ToString() + ".  All Mobile-911 servers, TELTATRA V7 Bridge services, and TELTATRA V8 Mobile-911 Runtime services must run in the same account (same name and password) and must have administrative permissions.  " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = e.Message;

                    DiscoveredEndpoint = null;

                    return false;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("TestServer could not open a client to the Mobile-911 server at " + client.Endpoint.Address.ToString() + " - " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = e.Message;

                    DiscoveredEndpoint = null;

                    return false;
                }
            }
        }
        #endregion
    }
}
