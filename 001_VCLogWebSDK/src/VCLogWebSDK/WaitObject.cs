/*
 * Mutable data holder with an ID, an extension, a finished flag, and a result, code and message;
 * it has no logic.
 */
namespace VCLogWebSDK
{
    public class WaitObject
    {
        public string ID { get; set; }
        public string Extension { get; set; }
        public bool Isfinished { get; set; }
        public bool Result { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
