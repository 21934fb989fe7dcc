namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference {
    
    
    /// <summary>
    /// Represents a proxy for the Web Service interface: PelnoviaServer.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PelnoviaServerClient : System.ServiceModel.ClientBase<Mobile_911_Bridge_Outbound.PelnoviaServiceReference.IPelnoviaServer>, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.IPelnoviaServer {
        
        public PelnoviaServerClient() {
        }
        
        public PelnoviaServerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PelnoviaServerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PelnoviaServerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PelnoviaServerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SendEventMessage(string address, string id, bool active, bool acked, string body) {
            base.Channel.SendEventMessage(address, id, active, acked, body);
        }
        
        public void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description) {
            base.Channel.SendErrorResponse(address, type, description);
        }
        
        public void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description) {
            base.Channel.SendErrorResponseWithId(address, id, type, description);
        }
        
        public void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.healthResponseType type, string status) {
            base.Channel.SendHealthResponse(address, type, status);
        }
        
        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body) {
            base.Channel.SendReportResponse(address, reportNumber, itemNumber, itemCount, body);
        }
    }
}
namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Mobile911.ServiceModel.Server", ConfigurationName="PelnoviaServiceReference.IPelnoviaServer")]
    public interface IPelnoviaServer {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendEventMessage", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendEventMessageResponse")]
        void SendEventMessage(string address, string id, bool active, bool acked, string body);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendErrorResponse", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendErrorResponseResponse")]
        void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendErrorResponseWithId", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendErrorResponseWithIdResponse")]
        void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendHealthResponse", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendHealthResponseResponse")]
        void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.healthResponseType type, string status);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendReportResponse", ReplyAction="http://Mobile911.ServiceModel.Server/IPelnoviaServer/SendReportResponseResponse")]
        void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body);
    }
}
namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="errorType", Namespace="http://schemas.datacontract.org/2004/07/Mobile911.Server")]
    public enum errorType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Informational = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standby = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="healthResponseType", Namespace="http://schemas.datacontract.org/2004/07/Mobile911.Server")]
    public enum healthResponseType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standby = 2,
    }
}
