/*
 * Defines the WCF contract the bridge host exposes. Mobile911BridgeWCFService implements each
 * request operation by building an XML message and forwarding it over named pipes. RequestHealth
 * falls back to sending a STOPPED health response to the server, and GetModuleInfo returns the
 * module's identity. eventType is declared as a known type for RequestEvent.
 */
namespace Mobile_911_Bridge
{
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using TELTATRA.BusinessCore.MessageData;

    #region IPelnoviaBridge

    /// <summary>
    /// Mobile-911 V7 Bridge Inbound Module ---------------------------------------------------------
    /// </summary>

    // Service contract
    [ServiceContract(Namespace= "http://Mobile911.ServiceModel.Server")]
    [ServiceKnownType(typeof(eventType))]
    public interface IPelnoviaBridge
    {
        // Event callback
        [OperationContract]
        void RequestEvent(string address, eventType type);

        // Acknolege change callback
        [OperationContract]
        void RequestAck(string address, string id, string ackCode);

        // Health callback
        [OperationContract]
        void RequestHealth(string address);

        // Report callback
        [OperationContract]
        void RequestReport(string address, int reportNumber);

        // Report item callback
        [OperationContract]
        void RequestReportItem(string address, int reportNumber, int itemNumber);

        // Teltatra Module Connection callbacks
        [OperationContract]
        ModuleInfo GetModuleInfo();
    }
    #endregion

    #region Event Type

    /// <summary>
    /// RequestEvent puts the member name, via ToString, into the forwarded XML, so renaming a
    /// member changes what the pipe receiver gets.
    /// </summary>
    [DataContract]
    public enum eventType
    {
        [EnumMember]
        ALL,
        [EnumMember]
        ACTIVE,
        [EnumMember]
        UNACKED,
        [EnumMember]
        ACTIVE_UNACKED,
        [EnumMember]
        INACTIVE_UNACKED,
        [EnumMember]
        ACTIVE_ACKED
    }
    #endregion

}
