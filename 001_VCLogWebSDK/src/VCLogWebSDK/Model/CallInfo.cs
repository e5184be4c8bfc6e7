/*
 * Plain data holder for one call: VoiceID and VoiceIP, ChannelID and Extension, a Reference,
 * Direction, CallerID and CalledID, AgentID, record start and stop times, the last action code and
 * an ExtStatus.
 */
namespace VCLogWebSDK.Model
{
    public class CallInfo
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

        public int ChannelID
        {
            get;
            set;
        }

        public string Extension
        {
            get;
            set;
        }

        public string Reference
        {
            get;
            set;
        }

        public string Direction
        {
            get;
            set;
        }

        public string CallerID
        {
            get;
            set;
        }

        public string CalledID
        {
            get;
            set;
        }

        public string AgentID
        {
            get;
            set;
        }

        /// <summary>
        /// The record start and stop times are strings, so the code that sets and reads them does
        /// any parsing or formatting.
        /// </summary>
        public string StartRecordTime
        {
            get;
            set;
        }

        public string StopRecordTime
        {
            get;
            set;
        }

        /// <summary>
        /// 最后一次的动作
        /// </summary>
        public int nAction
        {
            get;
            set;
        }

        public ExtStatus ExtStatus { get; set; }


    }
}
