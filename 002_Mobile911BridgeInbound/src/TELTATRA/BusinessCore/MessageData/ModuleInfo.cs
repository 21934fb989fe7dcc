namespace TELTATRA.BusinessCore.MessageData
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Data returned on a GetModuleInfo request
    /// </summary>
    [DataContract(Namespace="TELTATRA.BusinessCore.MessageData")]
    public class ModuleInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Module type.</param>
        /// <param name="peerGroup">the peer group the module belongs to.</param>
        /// <param name="system">the specific system the module belongs to.</param>
        public ModuleInfo(string type, string peerGroup = "Default", string system="Default")
        {
            // The serializer does not run this constructor when reading a message, so these
            // defaults apply only in code. With EmitDefaultValue false, a null member is left out
            // of the message. Order fixes the sequence Type, PeerGroup, System.
            this.Type = type;
            this.PeerGroup = peerGroup;
            this.System = system;
        }

        /// <summary>
        /// Gets or sets Module type - the type of Teltatra module (e.g OPCServers, TELTATRABridge, Mobile Users, etc)
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order=1)]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets PeerGroup - the peer group the module belongs to.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 2)]
        public string PeerGroup { get; set; }

        /// <summary>
        /// Gets or sets System - specific system the module belongs to.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 3)]
        public string System { get; set; }
    }
}
