/*
 * Result of a WebSDK call as the caller sees it. The DataContract attribute fixes the wire name
 * and namespace to the service's type, matching the VelriMex.JalvaVoWebSDK copy.
 */
using System.Runtime.Serialization;

namespace DranoRen.WebSDK
{
    /// <summary>
    /// The service's WebSDKReturn data contract
    /// </summary>
    [DataContract(Name = "WebSDKReturn", Namespace = "http://schemas.datacontract.org/2004/07/VCLogWebSDK")]
    public class WebSDKReturn
    {
        [DataMember]
        public bool Result { get; set; }
        [DataMember]
        public int Code { get; set; }
        [DataMember]
        public int IntValue { get; set; }
        [DataMember]
        public string StringValue { get; set; }
        [DataMember]
        public string Message { get; set; }
    }
}
