/*
 * Carries a received byte Buffer with its Size and a VoiceID and VoiceIP; nothing here ties Size
 * to Buffer.Length.
 */
using System;

namespace VCLogWebSDK.Model
{
    public class ReceiveInfo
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

        public int Size
        {
            get;
            set;
        }

        public byte[] Buffer
        {
            get;
            set;
        }
    }
}
