// Stand-in for the Mobile-911 server, which cannot be had here. It hosts both IPelnoviaServer3
// contracts that the bridges call and prints each call, and it calls the inbound bridge as the
// server does. It decides nothing: what it prints and answers comes from the calls.
using System;
using System.ServiceModel;
using Mobile_911_Bridge;
using Out = Mobile_911_Bridge_Outbound.PelnoviaServiceReference3;
using In = Mobile_911_Bridge_Inbound.PelnoviaServiceReference3;

namespace Stubs
{
    public class Mobile911Server : Out.IPelnoviaServer3, In.IPelnoviaServer3
    {
        public const string ServerUri = "http://localhost:59111/Mobile911Server/Service/Mobile911Service";
        public const string BridgeUri = "http://localhost:59112/Mobile911Bridge";

        public static void Serve()
        {
            using (ServiceHost host = new ServiceHost(typeof(Mobile911Server)))
            {
                // The two contracts' actions differ, so both can share the one address and binding.
                BasicHttpBinding binding = new BasicHttpBinding();
                host.AddServiceEndpoint(typeof(Out.IPelnoviaServer3), binding, ServerUri);
                host.AddServiceEndpoint(typeof(In.IPelnoviaServer3), binding, ServerUri);
                host.Open();
                Console.WriteLine("Mobile-911 server stand-in listening at " + ServerUri);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Calls the inbound bridge: event ADDRESS TYPE, ack ADDRESS ID CODE, health ADDRESS,
        /// report ADDRESS NUMBER, reportitem ADDRESS NUMBER ITEM, moduleinfo.
        /// </summary>
        public static int Call(string[] args)
        {
            ChannelFactory<IPelnoviaBridge> factory = new ChannelFactory<IPelnoviaBridge>(new BasicHttpBinding(), BridgeUri);
            IPelnoviaBridge bridge = factory.CreateChannel();
            switch (args[0])
            {
                case "event": bridge.RequestEvent(args[1], (eventType)Enum.Parse(typeof(eventType), args[2])); break;
                case "ack": bridge.RequestAck(args[1], args[2], args[3]); break;
                case "health": bridge.RequestHealth(args[1]); break;
                case "report": bridge.RequestReport(args[1], int.Parse(args[2])); break;
                case "reportitem": bridge.RequestReportItem(args[1], int.Parse(args[2]), int.Parse(args[3])); break;
                case "moduleinfo":
                    TELTATRA.BusinessCore.MessageData.ModuleInfo info = bridge.GetModuleInfo();
                    Console.WriteLine("Type=" + info.Type + " PeerGroup=" + info.PeerGroup + " System=" + info.System);
                    break;
                default:
                    Console.Error.WriteLine("unknown operation " + args[0]);
                    return 2;
            }

            factory.Close();
            Console.WriteLine(args[0] + " returned");
            return 0;
        }

        private static void Print(string operation, params object[] nameValues)
        {
            string line = operation;
            for (int i = 0; i < nameValues.Length; i += 2)
                line += " " + nameValues[i] + "=" + nameValues[i + 1];
            Console.WriteLine(line);
        }

        public void SendEventMessage(string address, string id, bool active, bool acked, string body, string system)
        {
            Print("SendEventMessage", "address", address, "id", id, "active", active, "acked", acked, "body", body, "system", system);
        }

        public void SendErrorResponse(string address, Out.errorType type, string description, string system)
        {
            Print("SendErrorResponse", "address", address, "type", type, "description", description, "system", system);
        }

        public void SendErrorResponse(string address, In.errorType type, string description, string system)
        {
            Print("SendErrorResponse", "address", address, "type", type, "description", description, "system", system);
        }

        public void SendErrorResponseWithId(string address, string id, Out.errorType type, string description, string system)
        {
            Print("SendErrorResponseWithId", "address", address, "id", id, "type", type, "description", description, "system", system);
        }

        public void SendErrorResponseWithId(string address, string id, In.errorType type, string description, string system)
        {
            Print("SendErrorResponseWithId", "address", address, "id", id, "type", type, "description", description, "system", system);
        }

        public void SendHealthResponse(string address, Out.healthResponseType type, string status, string system)
        {
            Print("SendHealthResponse", "address", address, "type", type, "status", status, "system", system);
        }

        public void SendHealthResponse(string address, In.healthResponseType type, string status, string system)
        {
            Print("SendHealthResponse", "address", address, "type", type, "status", status, "system", system);
        }

        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system)
        {
            Print("SendReportResponse", "address", address, "reportNumber", reportNumber, "itemNumber", itemNumber, "itemCount", itemCount, "body", body, "system", system);
        }

        public void SendRefreshRequest(string system)
        {
            Print("SendRefreshRequest", "system", system);
        }
    }
}
