namespace Mobile_911_Bridge
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Pipes;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Configuration;
    using System.ServiceModel.Discovery;
    using System.ServiceProcess;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;
    using Mobile_911_Bridge_Inbound;
    using Mobile_911_Bridge_Inbound.PelnoviaServiceReference3;
    using TELTATRA.BusinessCore.MessageData;
    #region Mobile911BridgeWCFService

    /// <summary>
    /// Mobile-911 V7 Bridge Inbound Module ---------------------------------------------------------
    /// </summary>
    public class Mobile911BridgeWCFService : IPelnoviaBridge
    {
        /// <summary>
        /// In milliseconds. It is both the pipe connect timeout and the pause before the retry. One
        /// forward is two connects, so a failing request can take about 1+1 + 1 + 1+1 = 5 s before
        /// any reads.
        /// </summary>
        private static int _timeout = 1000;
        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Request an event message be sent to the TELTATRA X Smartphone App
        /// </summary>
        /// <param name="address">Mobile-911 address of the data we want</param>
        /// <param name="type">Type of event notification</param>
        public void RequestEvent(string address, eventType type)
        {
            // These element names are the pipe protocol, for example
            // <eventRequest><address>A</address><type>ACTIVE</type></eventRequest>.
            // type.ToString() gives the enum member name.
            XElement message = new XElement("eventRequest",
                    new XElement("address", address),
                    new XElement("type", type.ToString()));


            // The operation is request-reply, so the caller waits through any retry. A failure is
            // only logged.
            ForwardMessageWithRetries(message);
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Request an acknowlege change message be sent to the TELTATRA X Smartphone App
        /// </summary>
        /// <param name="address">Mobile-911 address of the data we want</param>
        /// <param name="id">The event ID</param>
        /// <param name="ackCode">1 for acknowledged, 0 for not acknowledged</param>
        public void RequestAck(string address, string id, string ackCode)
        {
            // ackCode is passed through as given, without checking it.
            XElement message = new XElement("ackRequest",
                    new XElement("address", address),
                    new XElement("id", id),
                    new XElement("ackCode", ackCode));


            ForwardMessageWithRetries(message);
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Respond to a health request with a "STOPPED" health response - indicating that we
        /// could not find the Smartphone App. 
        /// </summary>
        /// <param name="address">Mobile-911 address of the data we want</param>
        public void RequestHealth(string address)
        {
            XElement message = new XElement("healthRequest",
                    new XElement("address", address));

            // Runs on a pool thread so the WCF call returns at once. The STOPPED reply goes back
            // separately through the server's own contract.
            ThreadPool.QueueUserWorkItem(o =>
            {
                string errorMsg;
                // Forward message to TELTATRA if the message is forwarded, then TELTATRA will generate the proper health response
                if (false == ForwardMessageWithRetries(message))
                {
                    // If we could not forward the message, return "STOPPED" status
                    if (false == PelnoviaService3Helper.SendHealthResponse(address, healthResponseType.Error, "STOPPED", PelnoviaService3Helper.Attempt.First, out errorMsg))
                    {
                        // Second reuses the primary or discovered endpoint, and Third then tries
                        // the secondary if one is configured.
                        if (false == PelnoviaService3Helper.SendHealthResponse(address, healthResponseType.Error, "STOPPED", PelnoviaService3Helper.Attempt.Second, out errorMsg))
                        {
                            PelnoviaService3Helper.SendHealthResponse(address, healthResponseType.Error, "STOPPED", PelnoviaService3Helper.Attempt.Third, out errorMsg);
                        }
                    }
                }

            });
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Request report for the TELTATRA X Smartphone App
        /// </summary>
        /// <param name="address">Mobile-911 address of the data we want</param>
        /// <param name="reportNumber">Report number as set in TELTATRA</param>
        public void RequestReport(string address, int reportNumber)
        {
            XElement message = new XElement("reportRequest",
                    new XElement("address", address),
                    new XElement("reportNumber", reportNumber));


            ForwardMessageWithRetries(message);
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Request report item for the TELTATRA X Smartphone App
        /// </summary>
        /// <param name="address">Mobile-911 address of the data we want</param>
        /// <param name="reportNumber">Report number as set in TELTATRA</param>
        /// <param name="itemNumber">Item number to request</param>
        public void RequestReportItem(string address, int reportNumber, int itemNumber)
        {
            // Same element name as a whole report. The itemNumber child marks an item request.
            XElement message = new XElement("reportRequest",
                   new XElement("address", address),
                   new XElement("reportNumber", reportNumber),
                   new XElement("itemNumber", itemNumber));


            ForwardMessageWithRetries(message);
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Forward the messages to the Smartphone App with retries
        /// </summary>
        /// <param name="message">The XML message we want to send</param>
        private static bool ForwardMessageWithRetries(XElement message)
        {
            // Null input returns false with no log entry and no retry.
            if (message == null)
            {
                return false;
            }

            // ToString indents by default, so the text spans several lines, and WriteLine adds a
            // final line break.
            string outMessage = message.ToString();
            if (string.IsNullOrEmpty(outMessage))
            {
                return false;
            }

            bool success = ForwardMessage(outMessage);
            if (false == success)
            {
                // One retry only, after the same 1000 ms pause.
                Thread.Sleep(_timeout);
                success = ForwardMessage(outMessage);
                if (false == success)
                {
                    Program.EventLog.WriteEntry("Mobile911BridgeWCFService retry failed - dropping message", EventLogEntryType.Error);
                }
            }

            return success;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Forward the messages to the Smartphone App
        /// </summary>
        /// <param name="message">The XML message we want to send</param>
        private static bool ForwardMessage(string message)
        {
            bool success = true;
            using (NamedPipeClientStream bridgePipe = new NamedPipeClientStream(".", "WIN911SmartphoneBridge", PipeDirection.InOut, PipeOptions.Asynchronous))
            {
                try
                {
                    // The bridge pipe is only a presence check: it is closed at once and nothing
                    // is written to it. If it cannot be reached, the notifier is never tried.
                    bridgePipe.Connect(_timeout);
                    bridgePipe.Close();
                    using (NamedPipeClientStream smartphonePipe = new NamedPipeClientStream(".", "WIN911SmartphoneNotifier", PipeDirection.InOut, PipeOptions.Asynchronous))
                    {
                        try
                        {
                            smartphonePipe.Connect(_timeout);
                            // This must be set after Connect, because a client pipe's read mode
                            // can only be changed once it is connected. ReadFromPipe depends on
                            // message mode for IsMessageComplete.
                            smartphonePipe.ReadMode = PipeTransmissionMode.Message;
                            using (StreamWriter streamWriter = new StreamWriter(smartphonePipe))
                            {
                                // Without AutoFlush the line could stay buffered while
                                // ReadFromPipe waits for a reply.
                                streamWriter.AutoFlush = true;
                                streamWriter.WriteLine(message);
                                string response = ReadFromPipe(smartphonePipe);
                                // Any reply containing "OK" anywhere counts as success.
                                if (false == response.Contains("OK"))
                                {
                                    Program.EventLog.WriteEntry("Mobile911BridgeWCFService received error response: " + response, EventLogEntryType.Error);
                                    success = false;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Program.EventLog.WriteEntry("Mobile911BridgeWCFService encountered exception while forwarding message: " + e.Message, EventLogEntryType.Error);
                            success = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("Mobile911BridgeWCFService failed to detect the outbound bridge pipe: " + e.Message, EventLogEntryType.Error);
                    success = false;
                }
            }
            return success;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Read single message from pipe stream
        /// </summary>
        /// <param name="pipe">Client pipe to read</param>
        /// <returns>message read from pipe</returns>
        private static string ReadFromPipe(NamedPipeClientStream pipe)
        {
            StringBuilder outMessage = new StringBuilder();
            // Reads 8 bytes at a time, so a 20-byte reply takes three reads (8, 8, 4). Each chunk
            // is decoded as ASCII.
            int bufferSize = 8;
            byte[] buffer = new byte[bufferSize];
            do
            {
                // Read more data from the pipe; append ASCII text to the StringBuilder text
                int bytesRead = pipe.Read(buffer, 0, bufferSize);
                outMessage.Append(Encoding.ASCII.GetString(buffer, 0, bytesRead));
            } while (false == pipe.IsMessageComplete);
            return outMessage.ToString();
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Get the module name, type, and peerGroup
        /// </summary>
        /// <returns>String detailing the module's name, type, and peerGroup</returns>
        public ModuleInfo GetModuleInfo()
        {
            return new ModuleInfo("Mobile911", "Default", Program.SystemName);
        }
    }
    #endregion

    #region Mobile911BridgeWCFHostService

    /// <summary>
    /// Windows service hosting the Mobile-911 V7 Bridge Inbound WCF service
    /// </summary>
    internal class Mobile911BridgeWCFHostService : ServiceBase
    {
        private ServiceHost serviceHost;
        private BackgroundWorker _worker;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Constructor
        /// </summary>
        public Mobile911BridgeWCFHostService()
        {
            this.ServiceName = "Mobile911BridgeWCFHostService";
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Service started
        /// </summary>
        protected override void OnStart(string[] args)
        {
            _worker = new BackgroundWorker();
            // The host opens on a worker thread, so OnStart returns before the endpoints are
            // listening.
            _worker.DoWork += (o, e) =>
                {
                    Program.EventLog.WriteEntry("Mobile911BridgeWCFHostService Started", EventLogEntryType.Information);
                    // Close the ServiceHost.
                    if (serviceHost != null) { serviceHost.Close(); }

                    // No base addresses are given, so endpoints and bindings come from the
                    // application configuration.
                    serviceHost = new ServiceHost(typeof(Mobile911BridgeWCFService));
                    serviceHost.Open();
                };
            // A host that could not be built or opened leaves no endpoints, so the error is logged
            // and the service stops.
            _worker.RunWorkerCompleted += (o, e) =>
                {
                    if (e.Error != null)
                    {
                        Program.EventLog.WriteEntry("Mobile911BridgeWCFHostService could not open its endpoints - " + e.Error.Message, EventLogEntryType.Error);
                        serviceHost = null;
                        Stop();
                    }
                };
            _worker.RunWorkerAsync();
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Service stopped
        /// </summary>
        protected override void OnStop()
        {
            // A start still opening the host is waited for, so that its host is closed too.
            while (_worker != null && _worker.IsBusy) { Thread.Sleep(100); }

            // Null if start never created or could not open the host; then nothing is closed and
            // nothing is logged.
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
                Program.EventLog.WriteEntry("Mobile911BridgeWCFHostService Stopped", EventLogEntryType.Information);
            }
        }
    }
    #endregion

}
