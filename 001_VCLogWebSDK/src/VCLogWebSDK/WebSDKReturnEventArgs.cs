/*
 * Two data-contract types whose members all carry DataMember. WebSDKReturn holds a success flag, a
 * code, an integer or string payload and a message. WebSDKEventArgs holds a code, a description
 * and a string value.
 */
using System.Runtime.Serialization;

namespace VCLogWebSDK
{
    [DataContract]
    public class WebSDKReturn {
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

    [DataContract]
    public class WebSDKEventArgs {
        [DataMember]
        public int Code { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string StringValue { get; set; }
    }
}
