/*
 * Plain data holder pairing a ChannelID with a VoiceID and an Extension string.
 */
namespace VCLogWebSDK.Model
{
    public class ChannelParam
    {
        public int ChannelID
        {
            get;
            set;
        }

        public int VoiceID
        {
            get;
            set;
        }

        public string Extension
        {
            get;
            set;
        }
    }
}
