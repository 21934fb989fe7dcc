namespace Mobile_911_Bridge
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO.Pipes;
    using System.ServiceProcess;
    using System.Text;
    using Mobile_911_Bridge_Outbound;

    #region Mobile911BridgePipeService

    /// <summary>
    /// Windows service serving the Mobile-911 V7 Bridge Outbound pipe
    /// </summary>
    internal class Mobile911BridgePipeService : ServiceBase
    {
        private static string _pipeName = "WIN911SmartphoneBridge";
        private static int _bufferSize = 65536;

        private NamedPipeProtocol _protocol = new NamedPipeProtocol();
        private NamedPipeServerStream _pipe;
        private BackgroundWorker _worker;
        private volatile bool _running;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Constructor
        /// </summary>
        public Mobile911BridgePipeService()
        {
            this.ServiceName = "Mobile911BridgePipeService";
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Service started
        /// </summary>
        protected override void OnStart(string[] args)
        {
            _running = true;
            _worker = new BackgroundWorker();
            // The pipe is served on a worker thread, so OnStart returns at once.
            _worker.DoWork += (o, e) =>
                {
                    Program.EventLog.WriteEntry("Mobile911BridgePipeService Started", EventLogEntryType.Information);

                    if (NamedPipeProtocol.FindEndpoint())
                    {
                        Program.ServerType = Program.ServerTypes.PelnoviaService3;
                    }
                    else
                    {
                        Program.EventLog.WriteEntry(NamedPipeProtocol._errorServerUnreachable, EventLogEntryType.Warning);
                    }

                    ServePipe();
                };
            _worker.RunWorkerAsync();
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Service stopped
        /// </summary>
        protected override void OnStop()
        {
            _running = false;
            // Disposing the pipe ends a wait for the next client.
            NamedPipeServerStream pipe = _pipe;
            if (pipe != null) { pipe.Dispose(); }

            _protocol.Stop();
            Program.EventLog.WriteEntry("Mobile911BridgePipeService Stopped", EventLogEntryType.Information);
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Answer one client at a time until the service stops. Byte mode, because Mono refuses
        /// message mode.
        /// </summary>
        private void ServePipe()
        {
            byte[] buffer = new byte[_bufferSize];
            while (_running)
            {
                try
                {
                    // One pipe serves every client in turn, so a client that connects while the
                    // previous one is answered waits for it.
                    if (_pipe == null)
                    {
                        _pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte);
                    }

                    _pipe.WaitForConnection();

                    // A client that closes without writing (the inbound's presence check) reads
                    // 0 bytes and gets no answer.
                    int bytesRead = _pipe.Read(buffer, 0, buffer.Length);
                    if (bytesRead > 0)
                    {
                        string response = _protocol.ProcessRequest(Encoding.ASCII.GetString(buffer, 0, bytesRead));
                        byte[] responseBytes = Encoding.ASCII.GetBytes(response);
                        _pipe.Write(responseBytes, 0, responseBytes.Length);
                        _pipe.Flush();
                    }

                    _pipe.Disconnect();
                }
                catch (Exception e)
                {
                    if (_running)
                    {
                        Program.EventLog.WriteEntry("Mobile911BridgePipeService pipe error: " + e.Message, EventLogEntryType.Error);
                    }

                    // A broken pipe is replaced on the next turn.
                    if (_pipe != null) { _pipe.Dispose(); }
                    _pipe = null;
                }
            }
        }
    }
    #endregion
}
