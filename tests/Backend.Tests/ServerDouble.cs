using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using Out = Mobile_911_Bridge_Outbound.PelnoviaServiceReference3;
using In = Mobile_911_Bridge_Inbound.PelnoviaServiceReference3;

namespace Backend.Tests
{
    /// <summary>
    /// Plays the Mobile-911 server on loopback for both bridges' contracts and records each call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServerDouble : Out.IPelnoviaServer3, In.IPelnoviaServer3, IDisposable
    {
        public const string Uri = "http://localhost:59121/Mobile911Server/Service/Mobile911Service";
        /// <summary>
        /// A concurrent queue is used because ConcurrencyMode.Multiple lets WCF run several
        /// incoming calls on different threads at once.
        /// </summary>
        public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
        private readonly ServiceHost _host;

        public ServerDouble()
        {
            // Passing the instance itself to ServiceHost only works with
            // InstanceContextMode.Single. That is why every call, from either contract, lands on
            // this one object and its single Calls queue.
            _host = new ServiceHost(this);
            BasicHttpBinding binding = new BasicHttpBinding();
            // Both contracts share one binding and one URI, so either bridge's client can reach
            // the same double.
            _host.AddServiceEndpoint(typeof(Out.IPelnoviaServer3), binding, Uri);
            _host.AddServiceEndpoint(typeof(In.IPelnoviaServer3), binding, Uri);
            _host.Open();
        }

        /// <summary>
        /// Abort tears the host down at once rather than waiting for in-flight calls to finish.
        /// </summary>
        public void Dispose() => _host.Abort();

        /// <summary>
        /// For example, Record("SendRefreshRequest", "lab") enqueues "SendRefreshRequest|lab".
        /// Bools appear as "True" or "False", and null arguments become empty fields.
        /// </summary>
        private void Record(params object[] values) => Calls.Enqueue(string.Join("|", values));

        public void SendEventMessage(string address, string id, bool active, bool acked, string body, string system) => Record("SendEventMessage", address, id, active, acked, body, system);
        /// <summary>
        /// The error and health operations come in pairs, one per generated errorType or
        /// healthResponseType, but both record the same text.
        /// </summary>
        public void SendErrorResponse(string address, Out.errorType type, string description, string system) => Record("SendErrorResponse", address, type, description, system);
        public void SendErrorResponse(string address, In.errorType type, string description, string system) => Record("SendErrorResponse", address, type, description, system);
        public void SendErrorResponseWithId(string address, string id, Out.errorType type, string description, string system) => Record("SendErrorResponseWithId", address, id, type, description, system);
        public void SendErrorResponseWithId(string address, string id, In.errorType type, string description, string system) => Record("SendErrorResponseWithId", address, id, type, description, system);
        public void SendHealthResponse(string address, Out.healthResponseType type, string status, string system) => Record("SendHealthResponse", address, type, status, system);
        public void SendHealthResponse(string address, In.healthResponseType type, string status, string system) => Record("SendHealthResponse", address, type, status, system);
        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system) => Record("SendReportResponse", address, reportNumber, itemNumber, itemCount, body, system);
        public void SendRefreshRequest(string system) => Record("SendRefreshRequest", system);
    }
}
