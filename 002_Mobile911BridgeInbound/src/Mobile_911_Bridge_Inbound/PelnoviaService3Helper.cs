namespace Mobile_911_Bridge_Inbound
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Discovery;
    using System.ServiceModel.Security;
    using Mobile_911_Bridge_Inbound.PelnoviaServiceReference3;

    #region PelnoviaService3Helper

    /// <summary>
    /// Pelnovia Service Helper Class
    /// </summary>

    internal static class PelnoviaService3Helper
    {
        #region Public Enums and Variables

        /// <summary>
        /// With discovery off, First and Second both select PrimaryURI and Third selects
        /// SecondaryURI. With discovery on, the attempt value is ignored.
        /// </summary>
        public enum Attempt { First, Second, Third };

        #endregion

        #region Private Variables

        /// <summary>
        /// Shared discovery result. Null means the next call probes again. Every failed send or
        /// test sets it back to null.
        /// </summary>
        private static EndpointAddress DiscoveredEndpoint = null;

        #endregion

        #region Public Methods

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Discover the service
        /// </summary>
        /// <returns>True if discovery was successful. False, otherwise.</returns>

        public static bool DiscoverEndpoint(out string errorMsg)
        {
            errorMsg = String.Empty;

            // A cached endpoint is returned at once, without checking that it still answers.
            if (DiscoveredEndpoint == null)
            {
                try
                {
                    using (var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint()))
                    {
                        try
                        {
                            // A UDP probe for the IPelnoviaServer3 contract that collects replies
                            // for three seconds, so each uncached discovery adds up to about 3 s
                            // to the caller.
                            var criteria = new FindCriteria(typeof(IPelnoviaServer3)) { Duration = new TimeSpan(0, 0, 3) };
                            FindResponse response = discoveryClient.Find(criteria);

                            // When nothing answers, the method returns false with errorMsg still
                            // empty.
                            if (response.Endpoints.Count() > 0)
                            {
                                // Taking the lowest URI text keeps the choice the same across
                                // rediscoveries when several servers answer, instead of depending
                                // on reply order.
                                DiscoveredEndpoint = response.Endpoints.OrderBy(e => e.Address.Uri.ToString()).FirstOrDefault().Address;
                                Program.EventLog.WriteEntry("A Mobile-911 V2.03 server was discovered at " + DiscoveredEndpoint.ToString(), EventLogEntryType.Information);
                            }
                            else
                            {
                                Program.EventLog.WriteEntry("No Mobile-911 V2.03 servers could be discovered", EventLogEntryType.Information);
                            }
                        }
                        catch (Exception e)
                        {
                            // Find failed. The cache stays null, so the next call probes again.
                            Program.EventLog.WriteEntry("DiscoveryClient::Find failed - " + e.Message, EventLogEntryType.Error);
                            errorMsg = e.Message;
                        }

                        discoveryClient.Close();
                    }
                }
                catch (Exception e)
                {
                    // The discovery client could not be created or closed; the result is the same
                    // as a failed probe.
                    Program.EventLog.WriteEntry("new DiscoveryClient failed - " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                }
            }

            // This can be true from an earlier call's cache even when no probe ran now.
            return (DiscoveredEndpoint != null);
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Determine endpoint based on current settings
        /// </summary>
        /// <param name="attempt">Indicates which attempt to create an endpoint</param>
        /// <returns>Endpoint Address</returns>

        private static EndpointAddress AttemptEndpoint(Attempt attempt, out string errorMsg)
        {
            errorMsg = string.Empty;
            // Stays null when discovery finds nothing or when Third is asked for and no secondary
            // is configured. errorMsg explains only the second case or a discovery exception.
            EndpointAddress endpoint = null;

            if (Program.CurrentSettings.UseDiscovery)
            {
                // The return value is not needed because the cached field below holds the same
                // result.
                DiscoverEndpoint(out errorMsg);
                endpoint = DiscoveredEndpoint;
            }
            else
            {
                switch (attempt)
                {
                    // Second repeats the primary, so a caller's second attempt is a plain retry of
                    // the same server.
                    case Attempt.First:
                    case Attempt.Second:
                        endpoint = new EndpointAddress(Program.CurrentSettings.PrimaryURI);
                        break;
                    case Attempt.Third:
                        // An empty SecondaryURI (the default) means there is no fallback server.
                        if (string.IsNullOrEmpty(Program.CurrentSettings.SecondaryURI))
                        {
                            errorMsg = "A secondary Mobile-911 V2.03 server was not configured";
                            Program.EventLog.WriteEntry(errorMsg, EventLogEntryType.Information);
                        }
                        else
                        {
                            endpoint = new EndpointAddress(Program.CurrentSettings.SecondaryURI);
                        }
                        break;
                    default:
                        break;
                }
            }
            return endpoint;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Attempt to find an endpoint
        /// </summary>
        /// <returns>True if an endpoint can be found. False, otherwise</returns>

        public static bool FindEndpoint(out string errorMsg)
        {
            errorMsg = string.Empty;
            bool foundEndpoint = false;

            // Normal operation (no discovery) is to call TestServer once. If it fails, try the
            // secondary server uri.  We do not need to try the primary uri twice.
            if (Program.CurrentSettings.UseDiscovery)
            {
                // With discovery, a single probe decides the result and the server is not opened.
                foundEndpoint = DiscoverEndpoint(out errorMsg);
            }
            else
            {
                // Try to test the primary endpoint
                foundEndpoint = TestServer(Attempt.First, out errorMsg);
                // If the primary endpoint failed, try to test the secondary endpoint
                if (false == foundEndpoint)
                {
                    // errorMsg is overwritten here, so on total failure it holds only the
                    // secondary's error.
                    foundEndpoint = TestServer(Attempt.Third, out errorMsg);
                }
            }
            return foundEndpoint;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Send an EventMessage command
        /// </summary>
        /// <param name="address">Mobile-911 address</param>
        /// <param name="id">Message ID</param>
        /// <param name="active">Event is active true or false</param>
        /// <param name="acked">Event is acknowledged true or false</param>
        /// <param name="body">Message body</param>
        /// <param name="attempt">Indicates which attempt to send a message</param>
        /// <param name="errorMsg">Indicates error condition, if encountered</param>
        /// <returns>True - sent success; False - send failed</returns>

        public static bool SendEventMessage(string address, string id, bool active, bool acked, string body, Attempt attempt, out string errorMsg)
        {
            errorMsg = string.Empty;

            // A new client is made for each call from the default configured endpoint, and only
            // its address is replaced. The using block disposes it on both paths.
            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);
                    // SystemName identifies this bridge to the server.
                    client.SendEventMessage(address, id, active, acked, body, Program.SystemName);
                    Program.EventLog.WriteEntry("EventMessage successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), EventLogEntryType.Information);
                    return true;
                }
                catch (Exception e)
                {
                    // Address is concatenated without ToString, so a null address still produces a
                    // log line.
                    Program.EventLog.WriteEntry("EventMessage could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    // Forces rediscovery on the next call instead of reusing an address that just
                    // failed.
                    DiscoveredEndpoint = null;
                    return false;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Send an ErrorResponse message
        /// </summary>
        /// <param name="address">Mobile-911 address</param>
        /// <param name="type">Error type</param>
        /// <param name="description">Description message</param>
        /// <param name="id">Message ID</param>
        /// <param name="attempt">Indicates which attempt to send a message</param>
        /// <param name="errorMsg">Indicates error condition, if encountered</param>
        /// <returns>True - sent success; False - send failed</returns>

        public static bool SendErrorResponse(string address, PelnoviaServiceReference3.errorType type, string description, string id, Attempt attempt, out string errorMsg)
        {
            errorMsg = string.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);
                    // A null or empty id selects the operation without an id, and any other id
                    // selects the WithId operation.
                    if (string.IsNullOrEmpty(id))
                    {
                        client.SendErrorResponse(address, type, description, Program.SystemName);
                    }
                    else
                    {
                        client.SendErrorResponseWithId(address, id, type, description, Program.SystemName);
                    }
                    Program.EventLog.WriteEntry("ErrorResponse successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), EventLogEntryType.Information);
                    return true;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("ErrorResponse could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    // Same cache reset as for event messages.
                    DiscoveredEndpoint = null;
                    return false;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// HealthResponse message
        /// </summary>
        /// <param name="address">Mobile-911 address</param>
        /// <param name="type">Service type (Error or Ok)</param>
        /// <param name="status">Service status (RUNNING or STOPPED)</param>
        /// <param name="attempt">Indicates which attempt to send a message</param>
        /// <param name="errorMsg">Indicates error condition, if encountered</param>
        /// <returns>True - sent success; False - send failed</returns>

        public static bool SendHealthResponse(string address, PelnoviaServiceReference3.healthResponseType type, string status, Attempt attempt, out string errorMsg)
        {
            errorMsg = string.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);
                    client.SendHealthResponse(address, type, status, Program.SystemName);
                    Program.EventLog.WriteEntry("HealthResponse successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), EventLogEntryType.Information);
                    return true;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("HealthResponse could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    // Same cache reset as for event messages.
                    DiscoveredEndpoint = null;
                    return false;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Send a ReportResponse command
        /// </summary>
        /// <param name="reportNumber">Report number</param>
        /// <param name="itemNumber">Item number</param>
        /// <param name="itemCount">Item count</param>
        /// <param name="body">Body of the response</param>
        /// <param name="attempt">Indicates which attempt to send a message</param>
        /// <param name="errorMsg">Indicates error condition, if encountered</param>
        /// <returns>True - sent success; False - send failed</returns>

        public static bool SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, Attempt attempt, out string errorMsg)
        {
            errorMsg = string.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);
                    client.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, Program.SystemName);
                    Program.EventLog.WriteEntry("ReportResponse successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), EventLogEntryType.Information);
                    return true;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("ReportResponse could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    // Same cache reset as for event messages.
                    DiscoveredEndpoint = null;
                    return false;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Send a RefreshRequest command
        /// </summary>
        /// <param name="attempt">Indicates which attempt to send a message</param>
        /// <param name="errorMsg">Indicates error condition, if encountered</param>
        /// <returns>True - sent success; False - send failed</returns>

        public static bool SendRefreshRequest(Attempt attempt, out string errorMsg)
        {
            errorMsg = string.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);
                    client.SendRefreshRequest(Program.SystemName);
                    Program.EventLog.WriteEntry("RequestRefresh successfully sent to Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), EventLogEntryType.Information);
                    return true;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("RequestRefresh could not be sent to Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message + (e.InnerException != null ? e.InnerException.Message : string.Empty), EventLogEntryType.Error);
                    errorMsg = e.Message;
                    // Same cache reset as for event messages.
                    DiscoveredEndpoint = null;
                    return false;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Test the server by attempting to open a session - NOTE that this requires the server
        /// and all session clients to run in the same account (same name and password, not just
        /// the same group) On default RDP sessions, that account must also have Administrator 
        /// privileges
        /// </summary>
        /// <param name="attempt">Indicates which attempt to create an endpoint</param>
        /// <param name="errorMsg">Indicates error condition, if encountered</param>
        /// <returns>True - test success; False - test failed</returns>

        public static bool TestServer(Attempt attempt, out string errorMsg)
        {
            errorMsg = string.Empty;

            using (PelnoviaServer3Client client = new PelnoviaServer3Client())
            {
                try
                {
                    client.Endpoint.Address = AttemptEndpoint(attempt, out errorMsg);
                    // Open only sets up the channel, including security negotiation, and calls no
                    // operation. The using block closes it again.
                    client.Open();
                    Program.EventLog.WriteEntry("TestServer opened a client to the Mobile-911 V2.03 server at " + client.Endpoint.Address.ToString(), EventLogEntryType.Information);
                    return true;
                }
                catch (SecurityNegotiationException e)
                {
                    Program.EventLog.WriteEntry("TestServer failed while negotiating security with the Mobile-911 server at " + client.Endpoint.Address.ToString() + ".  All Mobile-911 servers, TELTATRA V7 Bridge services, and TELTATRA V8 Mobile-911 Runtime services must run in the same account (same name and password) and must have administrative permissions.  " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    DiscoveredEndpoint = null;
                    return false;
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("TestServer could not open a client to the Mobile-911 V2.03 server at " + client.Endpoint.Address + " - " + e.Message + (e.InnerException != null ? e.InnerException.Message : string.Empty), EventLogEntryType.Error);
                    errorMsg = e.Message;
                    DiscoveredEndpoint = null;
                    return false;
                }
            }
        }

        #endregion
    }
    #endregion
}
