/*
 * Plain data holder pairing an integer VoiceID with a VoiceIP string.
 */
namespace VCLogWebSDK.Model
{
    public class VoiceParam
    {
        public int VoiceID
        {
            get;
            set;
        }

        public string VoiceIP
        {
            get;
            set;
        }

    }
}
