namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference3 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="errorType", Namespace="http://schemas.datacontract.org/2004/07/Pelnovia.Models")]
    public enum errorType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Informational = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standby = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="healthResponseType", Namespace="http://schemas.datacontract.org/2004/07/Pelnovia.Models")]
    public enum healthResponseType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standby = 2,
    }
}

namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference3 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.IPelnoviaServer3")]
    public interface IPelnoviaServer3 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPelnoviaServer3/SendEventMessage", ReplyAction="http://tempuri.org/IPelnoviaServer3/SendEventMessageResponse")]
        void SendEventMessage(string address, string id, bool active, bool acked, string body, string system);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPelnoviaServer3/SendErrorResponse", ReplyAction="http://tempuri.org/IPelnoviaServer3/SendErrorResponseResponse")]
        void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.errorType type, string description, string system);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPelnoviaServer3/SendErrorResponseWithId", ReplyAction="http://tempuri.org/IPelnoviaServer3/SendErrorResponseWithIdResponse")]
        void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.errorType type, string description, string system);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPelnoviaServer3/SendHealthResponse", ReplyAction="http://tempuri.org/IPelnoviaServer3/SendHealthResponseResponse")]
        void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.healthResponseType type, string status, string system);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPelnoviaServer3/SendReportResponse", ReplyAction="http://tempuri.org/IPelnoviaServer3/SendReportResponseResponse")]
        void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPelnoviaServer3/SendRefreshRequest", ReplyAction="http://tempuri.org/IPelnoviaServer3/SendRefreshRequestResponse")]
        void SendRefreshRequest(string system);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IPelnoviaServer3Channel : Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.IPelnoviaServer3, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PelnoviaServer3Client : System.ServiceModel.ClientBase<Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.IPelnoviaServer3>, System.IDisposable, Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.IPelnoviaServer3 {
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        void System.IDisposable.Dispose() {
            if ((this.State != System.ServiceModel.CommunicationState.Faulted)) {
                try {
                    this.Close();
                }
                catch {
                    // Mono's Abort builds the channel that failed to build, and throws again.
                    try { this.Abort(); } catch { }
                }
            }
            else {
                this.Abort();
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public PelnoviaServer3Client() {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public PelnoviaServer3Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public PelnoviaServer3Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public PelnoviaServer3Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public PelnoviaServer3Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void SendEventMessage(string address, string id, bool active, bool acked, string body, string system) {
            base.Channel.SendEventMessage(address, id, active, acked, body, system);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.errorType type, string description, string system) {
            base.Channel.SendErrorResponse(address, type, description, system);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.errorType type, string description, string system) {
            base.Channel.SendErrorResponseWithId(address, id, type, description, system);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.healthResponseType type, string status, string system) {
            base.Channel.SendHealthResponse(address, type, status, system);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system) {
            base.Channel.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, system);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void SendRefreshRequest(string system) {
            base.Channel.SendRefreshRequest(system);
        }
    }
}
