namespace Mobile_911_Bridge_Inbound.PelnoviaServiceReference3
{
    using System.ServiceModel;

    #region IPelnoviaServer3

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://Mobile911.ServiceModel.Server", ConfigurationName="PelnoviaServiceReference3.IPelnoviaServer3")]
    public interface IPelnoviaServer3
    {
        [OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendEventMessage", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendEventMessageResponse")]
        void SendEventMessage(string address, string id, bool active, bool acked, string body, string system);

        [OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendErrorResponse", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendErrorResponseResponse")]
        void SendErrorResponse(string address, Mobile_911_Bridge_Inbound.PelnoviaServiceReference3.errorType type, string description, string system);

        [OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendErrorResponseWithId", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendErrorResponseWithIdResponse")]
        void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Inbound.PelnoviaServiceReference3.errorType type, string description, string system);

        [OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendHealthResponse", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendHealthResponseResponse")]
        void SendHealthResponse(string address, Mobile_911_Bridge_Inbound.PelnoviaServiceReference3.healthResponseType type, string status, string system);

        [OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendReportResponse", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendReportResponseResponse")]
        void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system);

        [OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendRefreshRequest", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer3/SendRefreshRequestResponse")]
        void SendRefreshRequest(string system);
    }
    #endregion

    #region ErrorType

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="errorType", Namespace="http://schemas.datacontract.org/2004/07/Mobile911.Server")]
    public enum errorType
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Informational = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standby = 2,
    }
    #endregion

    #region HealthResponseType

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="healthResponseType", Namespace="http://schemas.datacontract.org/2004/07/Mobile911.Server")]
    public enum healthResponseType
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standby = 2,
    }
    #endregion

    #region PelnoviaServer3Client

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PelnoviaServer3Client : System.ServiceModel.ClientBase<IPelnoviaServer3>, System.IDisposable, IPelnoviaServer3 
    {
        void System.IDisposable.Dispose() {
            // Close throws on a channel that a failed call or Open faulted, and Mono's Close and
            // Abort build the channel that failed to build (no secondary server configured), and
            // throw again. Either way the client is aborted and nothing leaves the using block.
            try {
                this.Close();
            }
            catch {
                try { this.Abort(); } catch { }
            }
        }

        public PelnoviaServer3Client() {
        }

        public PelnoviaServer3Client(string endpointConfigurationName)
            : base(endpointConfigurationName) {
        }

        public PelnoviaServer3Client(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress) {
        }

        public PelnoviaServer3Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress) {
        }

        public PelnoviaServer3Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
            : base(binding, remoteAddress) {
        }

        public void SendEventMessage(string address, string id, bool active, bool acked, string body, string system) {
            base.Channel.SendEventMessage(address, id, active, acked, body, system);
        }

        public void SendErrorResponse(string address, Mobile_911_Bridge_Inbound.PelnoviaServiceReference3.errorType type, string description, string system) {
            base.Channel.SendErrorResponse(address, type, description, system);
        }

        public void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Inbound.PelnoviaServiceReference3.errorType type, string description, string system) {
            base.Channel.SendErrorResponseWithId(address, id, type, description, system);
        }

        public void SendHealthResponse(string address, Mobile_911_Bridge_Inbound.PelnoviaServiceReference3.healthResponseType type, string status, string system) {
            base.Channel.SendHealthResponse(address, type, status, system);
        }

        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system) {
            base.Channel.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, system);
        }

        public void SendRefreshRequest(string system) {
            base.Channel.SendRefreshRequest(system);
        }
    }
    #endregion
}
