/*
 * A WCF service for the version 1.0 interface that passes each call to a WebSDK and turns the
 * WebSDKReturn into the older return shapes. String operations return the value or
 * "ERROR\tcode\tmessage", and int operations return a value or a -1/0/1 status. Several operations
 * are stubs that return code -900 or its message without calling WebSDK. Apart from the stubs and
 * GetRecordListByStartRecordTime, every call logs its name and arguments through the static
 * Logging event, which SDKService subscribes to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;


namespace VCLogWebSDK
{
    [ServiceBehavior(Namespace = "http://www.privelia.com/")]
    public class VCLogService:IVCLogService
    {
        #region Inplement of IService
        #region Constants
        /// <summary>
        /// Static, so handlers attached by the host apply to every service instance.
        /// </summary>
        public static event Action<LogMode, string> Logging;
        /// <summary>
        /// Static and replaced by each new instance's constructor, so all instances share whichever
        /// WebSDK was created most recently.
        /// </summary>
        private static WebSDK mWebSDK;
#endregion
        #region Method
        public VCLogService()
        {
            // Logs the creation before building the WebSDK that later calls use.
            SubLogRequest("NewVCLogService");
            mWebSDK = new WebSDK();
        }

        /// <summary>
        /// Joins category and message with a tab; the message is dropped when nothing is
        /// subscribed.
        /// </summary>
        private static void SubLogging(LogMode mode, string category, string msg)
        {
            if (Logging != null)
            {
                Logging(mode, string.Format("{0}\t{1}", category, msg));
            }
        }
        /// <summary>
        /// A tab follows each argument, e.g. ("A","B") gives "A\tB\t". The whole text goes as the
        /// category with an empty message, so the logged line ends in a tab.
        /// </summary>
        private void SubLogRequest(string methodName, params string[] args)
        {
            string sArgs = string.Empty;
            foreach (string item in args)
            {
                sArgs = sArgs + item + "\t";
            }
            SubLogging(LogMode.Debug, string.Format("Call method:[{0}]\tArgs:{1}", methodName, sArgs), string.Empty);
        }
#endregion

        #region Public API for websdk 1.0
        public string GetVoiceIPByVoiceID(int voiceid)
        {
           // Stubs build a WebSDKReturn with code -900 only to return its message for string
           // operations, or its code for int operations. GetVoiceCount leaves its ref list
           // unchanged.
           return new WebSDKReturn() { Result = false, Code = -900, Message = string.Format("Function [{0}] not implimented", "GetVoiceIPByVoiceID") }.Message;
        }

        public int GetVoiceCount(ref List<int> voiceid)
        {
            return new WebSDKReturn() { Result = false, Code = -900, Message = string.Format("Function [{0}] not implimented", "GetVoiceCount") }.Code;
        }

        public int GetChannelCountVoiceID(int voiceid)
        {
            return new WebSDKReturn() { Result = false, Code = -900, Message = string.Format("Function [{0}] not implimented", "GetChannelCountVoiceID") }.Code;
        }

        /// <summary>
        /// Code -100 is returned as the plain text "not found". Other failures use the ERROR form,
        /// e.g. code -5 with message "x" gives "ERROR\t-5\tx".
        /// </summary>
        public string GetRefID(string extension)
        {
            SubLogRequest("GetRefID", extension);
            WebSDKReturn ret = mWebSDK.GetRefID(extension);
            if (!ret.Result)
            {
                if (ret.Code == -100)
                    return String.Format("not found");
                else
                    return string.Format("{0}\t{1}\t{2}", "ERROR", ret.Code, ret.Message);
            }

            return ret.StringValue;
        }

        public string GetFileHttpPath(string RefID)
        {           
            SubLogRequest("GetFileHttpPath", RefID);
            WebSDKReturn ret = mWebSDK.GetFileHttpPath(RefID);
            if (!ret.Result)
            {
                return string.Format("{0}\t{1}\t{2}", "ERROR", ret.Code, ret.Message);
            }

            return ret.StringValue;
        }

        public string GetFilePathbyReservedFields(string reservedFields)
        {
            SubLogRequest("GetFilePathbyReservedFields", reservedFields);
            WebSDKReturn ret = mWebSDK.GetFilePathbyReservedFields(reservedFields);
            if (!ret.Result)
            {
                return string.Format("{0}\t{1}\t{2}", "ERROR", ret.Code,ret.Message);
            }

            return ret.StringValue;
           
        }

        public string SaveRecordFile(string RecordReference)
        {
            return new WebSDKReturn() { Result = false, Code = -900, Message = string.Format("Function [{0}] not implimented", "SaveRecordFile") }.Message;
        }

        public string GetChannelByExt(string extension)
        {
            SubLogRequest("GetChannelByExt", extension);
            WebSDKReturn ret = mWebSDK.GetChannelByExt(extension);
            if (!ret.Result)
            {
                return string.Format("{0}\t{1}\t{2}", "ERROR", ret.Code, ret.Message);
            }

            return ret.StringValue;
        }

        public string GetRecordArchiveStatus(string RecordReference)
        {
            return new WebSDKReturn() { Result = false, Code = -900, Message = string.Format("Function [{0}] not implimented", "GetRecordArchiveStatus") }.Message;
        }

        /// <summary>
        /// Any failure becomes -1 after its code and message are logged; success returns WebSDK's
        /// IntValue.
        /// </summary>
        public int UpdateRecordDataExt(string Extension, string Data)
        {
            SubLogRequest("UpdateRecordDataExt", Extension, Data);
            WebSDKReturn ret = mWebSDK.UpdateRecordDataByExt(Extension, Data);
            if (!ret.Result)
            {
                SubLogging(LogMode.Error, "UpdateRecordDataExt", string.Format("{0}\t{1}", ret.Code, ret.Message));
                return -1;
            }
            return ret.IntValue;
        }

        public int UpdateRecordDataByID(string RefID, string Data)
        {
            SubLogRequest("UpdateRecordDataByID", RefID, Data);
            WebSDKReturn ret = mWebSDK.UpdateRecordDataByID(RefID, Data);
            if (!ret.Result)
            {
                SubLogging(LogMode.Error, "UpdateRecordDataByID", string.Format("{0}\t{1}", ret.Code, ret.Message));
                return -1;
            }
            return ret.IntValue;
        }

        public int UpdateRecordDataByUCID(string UCID, string Data)
        {
            return new WebSDKReturn() { Result = false, Code = -900, Message = string.Format("Function [{0}] not implimented", "UpdateRecordDataByUCID") }.Code;
        }
        /// <summary>
        /// Get out record file list
        /// </summary>
        /// <param name="from"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public string GetRecordListByStartRecordTime(string from, string end)
        {
            // Passes an empty conditions string, and unlike GetRecordList logs no request.
            WebSDKReturn ret = mWebSDK.GetRecordList(from, end,string.Empty);           
            if (!ret.Result)
            {
                return string.Format("{0}\t{1}\t{2}", "ERROR", ret.Code, ret.Message);
            }
            return ret.StringValue;
        }

        public string GetRecordList(string from, string end, string JsonOtherConditions)
        {
            SubLogRequest("GetRecordList", from, end, JsonOtherConditions);

            WebSDKReturn ret = mWebSDK.GetRecordList(from, end, JsonOtherConditions);
            if (!ret.Result)
            {
                return string.Format("{0}\t{1}\t{2}", "ERROR", ret.Code, ret.Message);
            }
            return ret.StringValue;
        }

        /// <summary>
        /// Returns 1 on success and -1 for codes -100 and -130, which are logged as errors. Any
        /// other failure returns 0 without being logged.
        /// </summary>
        public int StartRecord(string Extension, string Data)
        {
            SubLogRequest("StartRecord", Extension, Data);
            WebSDKReturn ret = mWebSDK.StartRecord(Extension, Data);
            if (!ret.Result)
            {
                if (ret.Code == -100 || ret.Code == -130)
                {
                    SubLogging(LogMode.Error, "StartRecord", string.Format("{0}\t{1}", ret.Code, ret.Message));
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Same 1 / -1 / 0 mapping as StartRecord.
        /// </summary>
        public int StopRecord(string Extension, string Data)
        {
            SubLogRequest("StopRecord", Extension, Data);
            WebSDKReturn ret = mWebSDK.StopRecord(Extension, Data);
            if (!ret.Result)
            {
                if (ret.Code == -100 || ret.Code == -130)
                {
                    SubLogging(LogMode.Error, "StopRecord", string.Format("{0}\t{1}", ret.Code, ret.Message));
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Same 1 / -1 / 0 mapping as StartRecord.
        /// </summary>
        public int PauseRecord(string Extension, string Data)
        {
            SubLogRequest("PauseRecord", Extension, Data);
            WebSDKReturn ret = mWebSDK.PauseRecord(Extension, Data);
            if (!ret.Result)
            {
                if (ret.Code == -100 || ret.Code == -130)
                {
                    SubLogging(LogMode.Error, "PauseRecord", string.Format("{0}\t{1}", ret.Code, ret.Message));
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Same 1 / -1 / 0 mapping as StartRecord.
        /// </summary>
        public int ResumeRecord(string Extension, string Data)
        {
            SubLogRequest("ResumeRecord", Extension, Data);
            WebSDKReturn ret = mWebSDK.ResumeRecord(Extension, Data);
            if (!ret.Result)
            {
                if (ret.Code == -100 || ret.Code == -130)
                {
                    SubLogging(LogMode.Error, "ResumeRecord", string.Format("{0}\t{1}", ret.Code, ret.Message));
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Same 1 / -1 / 0 mapping as StartRecord; AgentID is passed to WebSDK unchanged.
        /// </summary>
        public int AgentLogin(string Extension, string AgentID)
        {
            SubLogRequest("AgentLogin", Extension, AgentID);
            WebSDKReturn ret = mWebSDK.AgentLogin(Extension, AgentID);
            if (!ret.Result)
            {
                if (ret.Code == -100 || ret.Code == -130)
                {
                    SubLogging(LogMode.Error, "AgentLogin", string.Format("{0}\t{1}", ret.Code, ret.Message));
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Same 1 / -1 / 0 mapping as StartRecord.
        /// </summary>
        public int Agentlogout(string Extension)
        {
            SubLogRequest("Agentlogout", Extension);
            WebSDKReturn ret = mWebSDK.Agentlogout(Extension);
            if (!ret.Result)
            {
                if (ret.Code == -100 || ret.Code == -130)
                {
                    SubLogging(LogMode.Error, "Agentlogout", string.Format("{0}\t{1}", ret.Code, ret.Message));
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            return 1;
        }

        #endregion

       
        #endregion
    }
}
