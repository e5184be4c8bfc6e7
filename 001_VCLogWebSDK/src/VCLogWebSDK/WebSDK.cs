using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

using System.ServiceModel;
using System.ServiceModel.Channels;

using System.IO.Pipes;
using System.Xml;

using System.Threading;

using System.Configuration;
using System.Configuration.Install;

using VCLogWebSDKCommon;
using VCLogWebSDK.Model;

namespace VCLogWebSDK
{
    /// <summary>
    /// Interface of attend web service provides for tender third-party system.
    /// </summary>
    public class WebSDK : IWebSDK
    {
        /// <summary>
        /// Event raises as log info.
        /// </summary>
        public static event Action<LogMode, string> Logging;
        /// <summary>
        /// Formats one log line as the caller endpoint and request id captured at construction,
        /// then the category and the text, all tab-separated. Nothing is raised when no handler is
        /// attached to the static Logging event.
        /// </summary>
        private void SubLogging(LogMode mode, string category, string msg)
        {
            if (Logging != null)
            {
                Logging(mode, string.Format("Remote:{0}\tRequestID:{1}\t{2}\t{3}", mRemoteInfo, mRequestID, category, msg));
            }
        }
        /// <summary>
        /// Writes a request trace. The arguments are tab-joined, and the whole "Call method" line
        /// is passed as the category with an empty message, so it fills the third column of the log
        /// line. For example, SubLogRequest("GetRefID", "8001") ends with "Call
        /// method:[GetRefID]\tArgs:8001\t".
        /// </summary>
        private void SubLogRequest(string methodName, params string[] args)
        {
            string strArgs = string.Join("\t", args);
            SubLogging(LogMode.Info, string.Format("Call method:[{0}]\tArgs:{1}", methodName, strArgs), string.Empty);
        }

        /// <summary>
        /// Static event for an audit trail kept apart from Logging. Handlers receive the client
        /// endpoint as "address:port" and a text of the form
        /// "Function:&lt;name&gt;\tMessage:&lt;text&gt;".
        /// </summary>
        public static event Action<string, string> OpertionLogging;
        /// <summary>
        /// Reports a finished operation to OpertionLogging, reading the client endpoint afresh from
        /// the current WCF OperationContext instead of using mRemoteInfo. With no handler attached
        /// it returns before touching the context. If there is no current context, the property
        /// lookup throws and the catch writes only the exception text as an Info log, so the lookup
        /// error does not reach the calling operation. When the endpoint property is absent,
        /// nothing is raised.
        /// </summary>
        private void SubOperationLogging(string operationName, string msg)
        {
            if (OpertionLogging == null)
            {
                return;
            }

            try
            {
                OperationContext context = OperationContext.Current;
                MessageProperties properties = context.IncomingMessageProperties;
                RemoteEndpointMessageProperty endpoint = properties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                if (endpoint != null)
                {
                    // The audit entry is mirrored into the general log at Info level before the
                    // audit handler runs.
                    SubLogging(LogMode.Info, "SubOperationLogging", string.Format("Client:{0}:{1}\t{2}", endpoint.Address, endpoint.Port, msg));
                    OpertionLogging(
                        string.Format("{0}:{1}", endpoint.Address, endpoint.Port),
                        string.Format("Function:{0}\tMessage:{1}", operationName, msg)
                        );
                }
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Info, "SubOperationLogging", ex.Message);
            }

        }

        /// <summary>
        /// Id of every request.
        /// </summary>
        public static int RequestID = 0;
        private static readonly object RequestIDLocker = new object();
        /// <summary>
        /// This instance's id, taken once from CreateSessionID so that all log lines from one
        /// service object can be grouped.
        /// </summary>
        private int mRequestID;

        /// <summary>
        /// Caller "address:port" captured at construction by GetRemoteInfo; it is empty when there
        /// is no WCF context or no endpoint property.
        /// </summary>
        private string mRemoteInfo;

        private static object m_objXMLFileLocker = new object();

        /// <summary>
        /// Constructor..
        /// </summary>
        public WebSDK()
        {
            // The id is assigned before GetRemoteInfo runs, because GetRemoteInfo's error path
            // logs through SubLogging, which prints mRequestID.
            mRequestID = CreateSessionID();
            mRemoteInfo = GetRemoteInfo();

            SubLogRequest("NewWebSDK", new string[] { mRequestID.ToString(), mRemoteInfo });
        }

        /// <summary>
        /// Sends one text command to the recorder that serves an extension. The extension is
        /// resolved to the first matching ChannelParam, whose VoiceID picks the VCLog6Connector.
        /// The connector receives "ext=&lt;extension&gt;;&lt;msg&gt;" followed by CRLF. Result
        /// codes: -2 no license, -400 empty input, -130 no channel, -100 no connector, -1 any
        /// exception, and 0 with Result true after the send.
        /// </summary>
        private WebSDKReturn SendMessageToVoice(string extension, string msg)
        {
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("SendMessageToVoice", new string[] { extension, msg });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(extension) || string.IsNullOrEmpty(msg))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                string strMsg = string.Empty;
                string strVoiceID = string.Empty;

                ChannelParam channel = SDKServer.m_ListChannelParams.FirstOrDefault(c => c.Extension == extension);
                // When an extension is configured on several channels, only the first one in the
                // list is used here.
                if (channel == null)
                {
                    ret.Result = false;
                    ret.Code = -130;
                    ret.Message = string.Format("Channel or extension not exist.\t{0}", extension);
                    return ret;
                }

                strVoiceID = channel.VoiceID.ToString();

                // VoiceID is compared through ToString on both sides, and the first connector
                // whose text matches wins.
                VCLog6Connector vclogconn = SDKServer.ListVCLog6Connector.FirstOrDefault(c => c.VoiceID.ToString() == strVoiceID);
                if (vclogconn == null)
                {
                    ret.Result = false;
                    ret.Code = -100;
                    ret.Message = string.Format("VCLog6Connector not exist.\t{0}", extension);
                    return ret;
                }

                // Example: extension "8001" with msg "record=1;" becomes "ext=8001;record=1;\r\n".
                // The trailing CRLF is part of what is sent; the log copy below turns it into a
                // tab so the log entry stays on one line.
                msg = string.Format("ext={0};{1}\r\n", extension, msg);
                vclogconn.SendMessage(msg);

                strMsg = msg.Replace("\r\n", "\t");

                SubLogging(LogMode.Debug, "SendMessageToVoice", string.Format("Send message [{0}] to {1}", strMsg, vclogconn.VoiceIP));

                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "SendMessageToVoice", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// Create RequestID, self-augment.
        /// </summary>
        /// <returns>RequestID</returns>
        public int CreateSessionID()
        {
            // Hands out the next request id under RequestIDLocker, so concurrent constructors get
            // distinct values. The counter rises by one per call until it exceeds 100000, and the
            // call after that resets it to 0. Trace: at 100000 the test 100000 > 100000 fails, so
            // the value becomes 100001 and is returned; the next call sees 100001 > 100000 and
            // returns 0. Returned ids therefore run from 0 through 100001 and then repeat.
            lock (RequestIDLocker)
            {
                // Math.Pow returns a double, so the comparison is done in floating point; 10^5 is
                // exact, so the limit is exactly 100000.
                if (RequestID > Math.Pow(10, 5))
                {
                    RequestID = 0;
                }
                else
                {
                    RequestID += 1;
                }

                return RequestID;
            }
        }

        /// <summary>
        /// Reads the caller endpoint from the current WCF OperationContext as "address:port". It
        /// returns an empty string when the endpoint property is missing or when any step throws,
        /// for example when there is no current context; that failure is logged as Error.
        /// </summary>
        private string GetRemoteInfo()
        {
            try
            {
                OperationContext context = OperationContext.Current;
                MessageProperties properties = context.IncomingMessageProperties;
                RemoteEndpointMessageProperty endpoint = properties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                if (endpoint != null)
                {
                    return string.Format("{0}:{1}", endpoint.Address, endpoint.Port);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetRemoteInfo", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Registers a fresh wait record for a start-record request on an extension. Under
        /// SDKServer.ListRecordWaitObjectLocker it removes an earlier record for the same extension
        /// before adding the new one, so a later request replaces one still pending. The new record
        /// starts unfinished with Result false and Code 0, and its Guid id tells it apart from any
        /// record it replaced.
        /// </summary>
        private WaitObject CreateStartRecordWaitObject(string extension)
        {
            WaitObject waitObject = new WaitObject();
            waitObject.ID = Guid.NewGuid().ToString();
            waitObject.Extension = extension;
            waitObject.Isfinished = false;
            waitObject.Result = false;
            waitObject.Code = 0;

            lock (SDKServer.ListRecordWaitObjectLocker)
            {
                WaitObject was = SDKServer.ListStartRecordWaitObjects.FirstOrDefault(w => w.Extension == waitObject.Extension);
                if (was != null)
                {
                    SDKServer.ListStartRecordWaitObjects.Remove(was);
                }
                SDKServer.ListStartRecordWaitObjects.Add(waitObject);
            }

            return waitObject;
        }
        /// <summary>
        /// Polls the wait record every 10 ms until Isfinished becomes true. In this file Isfinished
        /// is set only on timeout, so a successful wait depends on another holder of
        /// SDKServer.ListStartRecordWaitObjects marking the record finished. count is tested before
        /// it is incremented, so the timeout branch runs after 201 sleeps, about 2 s plus
        /// scheduling delay. The record is then marked finished with Code -401 and a timeout
        /// message under the list lock, and false is returned. A true return only means the record
        /// finished; its Result and Code are not read here.
        /// </summary>
        private bool WaiteForStartRecordObject(WaitObject waitObject)
        {
            int count = 0;

            while (true)
            {
                if (waitObject.Isfinished)
                {
                    return true;
                }
                else
                {
                    if (count > 200)
                    {
                        lock (SDKServer.ListRecordWaitObjectLocker)
                        {
                            waitObject.Isfinished = true;
                            waitObject.Result = false;
                            waitObject.Code = -401;
                            waitObject.Message = string.Format("Wait for StartRecordObject[{0}] timeout", waitObject.Extension);
                        }
                        return false;
                    }

                    count++;

                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Turns a value into SQL literal text. Text that parses as a decimal under invariant
        /// culture with NumberStyles.Float is written back in invariant decimal form, so "1e3"
        /// becomes 1000 and " 42 " becomes 42. Anything else is wrapped in single quotes with
        /// embedded quotes doubled, so O'Neil becomes 'O''Neil'. A number beyond the decimal range,
        /// such as 1e30, fails to parse and is quoted. Null is treated as empty text, which does
        /// not parse and so becomes a pair of quotes.
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            string text = value == null ? string.Empty : value.ToString();
            decimal number;
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return "'" + text.Replace("'", "''") + "'";
        }

        #region Tools
        /// <summary>
        /// Get Json string of CallInfo Object.
        /// </summary>
        /// <param name="callInfo">CallInfo Object.</param>
        /// <returns>Json string.</returns>
        public static string GetStringCallInfo(CallInfo callInfo)
        {
            // Builds the CallInfo JSON by concatenation in a fixed key order. ChannelID is written
            // unquoted, every other value is quoted, and each value is inserted as its plain
            // ToString text. The Reference property appears under the key "RecordReference". A
            // null CallInfo yields an empty string rather than "{}".
            string strCallInfo = string.Empty;
            if (callInfo == null)
            {
                return strCallInfo;
            }

            strCallInfo += "{";
            strCallInfo += string.Format("\"{0}\":{1},", "ChannelID", callInfo.ChannelID);
            strCallInfo += string.Format("\"{0}\":\"{1}\",", "Extension", callInfo.Extension);
            strCallInfo += string.Format("\"{0}\":\"{1}\",", "RecordReference", callInfo.Reference);
            strCallInfo += string.Format("\"{0}\":\"{1}\",", "Direction", callInfo.Direction);
            strCallInfo += string.Format("\"{0}\":\"{1}\",", "CallerID", callInfo.CallerID);
            strCallInfo += string.Format("\"{0}\":\"{1}\",", "CalledID", callInfo.CalledID);
            strCallInfo += string.Format("\"{0}\":\"{1}\",", "StartRecordTime", callInfo.StartRecordTime);
            strCallInfo += string.Format("\"{0}\":\"{1}\",", "StopRecordTime", callInfo.StopRecordTime);
            strCallInfo += string.Format("\"{0}\":\"{1}\",", "AgentID", callInfo.AgentID);
            strCallInfo += string.Format("\"{0}\":\"{1}\"", "ExtStatus", callInfo.ExtStatus);
            strCallInfo += "}";

            return strCallInfo;
        }

        /// <summary>
        /// Create XML file to backup updateRecordData
        /// </summary>
        /// <param name="strRecordReference"></param>
        /// <param name="strInsertCFData"></param>
        /// <param name="strUpdateCFData"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool CreateXMLFile(string strRecordReference, string strInsertCFData, string strUpdateCFData, ref string msg)
        {
            // Writes one backup XML file holding the insert and update SQL fragments for a record
            // reference; UpdateRecordDataByID calls it when backup-to-file mode is on. The
            // document is saved under a .temp name and then moved to the .xml name, so the .xml
            // name appears only after the document has been fully written. It returns true on
            // success; on failure msg carries the exception text, both paths are deleted and false
            // is returned.
            msg = string.Empty;
            string strXMLFile = string.Empty;
            string strXMLTempFile = string.Empty;
            try
            {
                //文件只写在备份目录中
                if (strRecordReference.IndexOfAny(new char[] { '/', '\\' }) >= 0)
                {
                    msg = "Record reference invalid.";
                    return false;
                }
                // The backup directory is created on demand, so a missing directory does not fail
                // the write.
                if (!Directory.Exists(SDKServer.m_strXMLFilePath))
                    Directory.CreateDirectory(SDKServer.m_strXMLFilePath);
                //获取文件名
                strXMLTempFile = Path.Combine(SDKServer.m_strXMLFilePath, string.Format("{0}-{1}.temp", DateTime.Now.ToString("yyyMMddHHmmssfff"), strRecordReference));
                // Names are "<timestamp to milliseconds>-<reference>" with .temp and .xml
                // extensions, so backup files sort by creation time. The clock is read once for
                // each of the two names.
                strXMLFile = Path.Combine(SDKServer.m_strXMLFilePath, string.Format("{0}-{1}.xml", DateTime.Now.ToString("yyyMMddHHmmssfff"), strRecordReference));

                // Removes files left over under the same names; File.Delete does not throw when a
                // file is absent.
                File.Delete(strXMLTempFile);
                File.Delete(strXMLFile);
                //创建XML
                XmlDocument doc = new XmlDocument();

                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                doc.AppendChild(xmldecl);
                XmlElement root = doc.CreateElement("ROOT");
                doc.AppendChild(root);
                XmlElement nodeCF = doc.CreateElement("CF");
                // The fragments are stored as attributes. XmlDocument escapes them on save, and
                // GetAttribute in GetXMLFile returns them unescaped.
                nodeCF.SetAttribute("InsertCFData", strInsertCFData);
                nodeCF.SetAttribute("UpdateCFData", strUpdateCFData);
                nodeCF.SetAttribute("RecordReference", strRecordReference);
                root.AppendChild(nodeCF);

                doc.Save(strXMLTempFile);
                File.Move(strXMLTempFile, strXMLFile);
            }
            catch (Exception ex)
            {
                msg = ex.Message.ToString();
                File.Delete(strXMLTempFile);
                File.Delete(strXMLFile);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Read the backup CF data, xml file data
        /// </summary>
        /// <param name="strXMLFilePath"></param>
        /// <param name="strInsertCFData"></param>
        /// <param name="strUpdateCFData"></param>
        /// <param name="strRecordReference"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool GetXMLFile(string strXMLFilePath, ref string strInsertCFData, ref string strUpdateCFData, ref string strRecordReference, ref string msg)
        {
            // Reads back a file made by CreateXMLFile, taking all three attributes from the first
            // child element under ROOT. The out values are cleared first, so they stay empty on
            // any failure. It returns true only when both the insert and the update fragments are
            // non-empty; the record reference is not checked. A load or parse error, including a
            // file without ROOT (SelectSingleNode returns null and ChildNodes then throws), puts
            // the exception text in msg and returns false. On success msg is left as passed.
            strInsertCFData = string.Empty;
            strUpdateCFData = string.Empty;
            strRecordReference = string.Empty;

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(strXMLFilePath);

                XmlNodeList nodeRoot = doc.SelectSingleNode("ROOT").ChildNodes;
                if (nodeRoot.Count > 0)
                {
                    strInsertCFData = ((XmlElement)nodeRoot[0]).GetAttribute("InsertCFData");
                    strUpdateCFData = ((XmlElement)nodeRoot[0]).GetAttribute("UpdateCFData");
                    strRecordReference = ((XmlElement)nodeRoot[0]).GetAttribute("RecordReference");
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            // The single | evaluates both Equals calls, and the result is true only when neither
            // fragment is empty.
            if (!(strInsertCFData.Equals(string.Empty) | strUpdateCFData.Equals(string.Empty)))
                return true;
            else
                return false;
        }
        #endregion

        #region IWebSDK implement
        /// <summary>
        /// get recording file reference Id based on the device
        /// This method returns the RecordReference of the current streaming call established on a VoiceIP and Channel of the device. 
        /// If there is no streaming call on a device it returns "NOT FOUND".
        /// This method will obsoleted in the future, please use GetCallInfoByExt instead.
        /// </summary>
        /// <param name="Extension">extension number of the device</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn GetRefID(string Extension)
        {
            // Resolves an extension's current record reference. The in-memory cache
            // SDKServer.m_ListExtCallInfoMappings is searched first under ListExtRefMappingLocker
            // for the key "SI_<extension>"; extension 8001 looks for "SI_8001". A hit returns the
            // cached CallInfo.Reference. On a miss the database is consulted only when
            // m_bSaveExtRefMappingsInDB is set; otherwise the result is Result false, Code -140,
            // "NOT FOUND" with an empty StringValue. UpdateRecordDataByExt relies on this method
            // to find its reference.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetRefID", new string[] { Extension });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(Extension))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                CallInfo callInfo = null;

                // Only the list search runs under the lock; the CallInfo is read after the lock is
                // released.
                lock (SDKServer.ListExtRefMappingLocker)
                {
                    CacheObject extRefMap = SDKServer.m_ListExtCallInfoMappings.FirstOrDefault(c => c.Key == string.Format("SI_{0}", Extension));
                    if (extRefMap != null)
                    {
                        callInfo = extRefMap.Obj as CallInfo;
                    }
                }

                if (callInfo != null)
                {
                    SubLogging(LogMode.Debug, "GetRefID", string.Format("GetRefID from Cache.\t{0}", callInfo.Reference));
                    SubOperationLogging("GetRefID", string.Format("Extension:{0}\tRefID:{1}", Extension, callInfo.Reference));
                    ret.StringValue = callInfo.Reference;
                    return ret;
                }
                else
                {
                    SubLogging(LogMode.Debug, "GetRefID", string.Format("GetRefID from ExtCallInfoMapping is null.\t{0}", Extension));
                }

                // The not-found result is set up front so that the path without a database falls
                // through with it, and the database path overwrites it on success.
                // SubOperationLogging still runs for that not-found outcome.
                ret.Result = false;
                ret.Code = -140;
                ret.Message = "NOT FOUND";

                string strRefID = string.Empty;

                if (SDKServer.m_bSaveExtRefMappingsInDB)
                {
                    string strErrMsg = string.Empty;
                    // A missing connection reports -700. strErrMsg is still empty at this point,
                    // so the Error log line carries no detail.
                    if (SDKServer.m_dbextRefMapConnection == null)
                    {
                        SubLogging(LogMode.Error, "GetRefID", strErrMsg);
                        ret.Result = false;
                        ret.Code = -700;
                        ret.Message = "DATABASE ACCESS FAIL";
                        return ret;
                    }

                    strRefID = SDKServer.m_dbextRefMapConnection.GetRefID(Extension, ref strErrMsg);
                    // The connection's GetRefID reports failure in-band as an empty string,
                    // "ERROR" or "NOT FOUND". Only "NOT FOUND" maps to -140; the others map to
                    // -700.
                    if (string.IsNullOrEmpty(strRefID) || strRefID == "ERROR" || strRefID == "NOT FOUND")
                    {
                        SubLogging(LogMode.Debug, "GetRefID", string.Format("GetRefID from Database.\t{0}", strRefID));
                        SubLogging(LogMode.Error, "GetRefID", strErrMsg);
                        ret.Result = false;
                        if (strRefID == "NOT FOUND")
                        {
                            ret.Code = -140;
                            ret.Message = "NOT FOUND";
                        }
                        else
                        {
                            ret.Code = -700;
                            ret.Message = "DATABASE ACCESS FAIL";
                        }
                        return ret;
                    }

                    ret.Code = 0;
                    ret.Message = string.Empty;
                    ret.Result = true;
                }

                ret.StringValue = strRefID;

                SubOperationLogging("GetRefID", string.Format("Extension:{0}\tRefID:{1}", Extension, strRefID));
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetRefID", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// get http file url on the Media Gateway Web Server
        /// </summary>
        /// <param name="RefID">RecordReference</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn GetFileHttpPath(string RefID)
        {
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetFileHttpPath", new string[] { RefID });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(RefID))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                string strErrMsg = string.Empty;
                string strMediaIP = ConfigurationManager.AppSettings["MediaIP"];
                string strMediaPort = ConfigurationManager.AppSettings["MediaPort"];

                string strUrl = string.Empty;
                // A reference ending in "avi", in any letter case, has those three letters cut off
                // before the positions are taken, and ".avi" is appended to the file name:
                // "abcdefghijklmnavi" gives "ghijklmn/bc/def/abcdefghijklmn.avi". A reference
                // shorter than three characters throws here, and one too short for the fixed
                // positions throws in the Substring calls; the catch reports either case as Code
                // -1.
                if (RefID.Substring(RefID.Length - 3).ToLower().Equals("avi".ToLower()))
                {
                    string strTemp = RefID.Substring(0, RefID.Length - 3);
                    strUrl = string.Format(@"{0}/{1}/{2}/{3}.avi", strTemp.Substring(6, 8), strTemp.Substring(1, 2), strTemp.Substring(3, 3), strTemp);
                }
                else
                {
                    strUrl = string.Format(@"{0}/{1}/{2}/{3}", RefID.Substring(6, 8), RefID.Substring(1, 2), RefID.Substring(3, 3), RefID);
                }
                strUrl = Util.base64Encode(strUrl, ref strErrMsg);

                // An empty encoded result counts as an encoding failure. It is returned as -1
                // "ERROR", and the encoder's message appears only in the log.
                if (string.IsNullOrEmpty(strUrl))
                {
                    SubLogging(LogMode.Error, "GetFileHttpPath", strErrMsg);

                    ret.Result = false;
                    ret.Code = -1;
                    ret.Message = "ERROR";
                    return ret;
                }

                // The URL always ends in .wav, including for .avi references whose encoded path
                // already names an .avi file.
                strUrl = string.Format("http://{0}:{1}/{2}.wav", strMediaIP, strMediaPort, strUrl);

                SubLogging(LogMode.Debug, "GetFileHttpPath", string.Format("File url:{0}", strUrl));
                ret.StringValue = strUrl;

                SubOperationLogging("GetFileHttpPath", string.Format("RefID:{0}\tFileUrl:{1}", RefID, strUrl));
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetFileHttpPath", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }
        
        /// <summary>
        /// update custom field data, structure Json string, by RecordReference
        /// </summary>
        /// <param name="Extension">extension number of the Agent</param>
        /// <param name="Data">custom fields data. For example: "{"f1":100,"f2":"abc"}"</param>
        /// <returns></returns>
        public WebSDKReturn UpdateRecordDataByExt(string Extension, string Data)
        {
            // Attaches custom field data to the recording currently running on an extension:
            // GetRefID turns the extension into a record reference, and UpdateRecordDataByID does
            // the rest. The audit event is raised before the lookup, so it is recorded even when
            // the lookup fails. Any GetRefID failure, including -140 not found, is returned
            // unchanged.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("UpdateRecordDataByExt", new string[] { Extension, Data });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                SubOperationLogging("UpdateRecordDataByExt", string.Format("Extension:{0}\tData:{1}", Extension, Data));

                // ret is replaced by GetRefID's result, so the license and input checks run again
                // there; an empty extension fails there with -400.
                ret = GetRefID(Extension);
                if (!ret.Result)
                {
                    return ret;
                }
                string strRefID = ret.StringValue;

                return UpdateRecordDataByID(strRefID, Data);
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "UpdateRecordDataByExt", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }
        /// <summary>
        /// update custom field data, structure Json string, by RecordReference
        /// </summary>
        /// <param name="RefID">recording file reference Id</param>
        /// <param name="Data">custom fields data. For example: "{"f1":100,"f2":"abc"}"</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn UpdateRecordDataByID(string RefID, string Data)
        {
            // Stores custom field data for a record reference and, when the call is still cached,
            // forwards selected fields to the recorder. FieldOperator.GetFieldList parses Data
            // into fields, whose keys are matched case-insensitively against configured FieldName
            // values and rewritten to the configured spelling. Next the call-info message is sent
            // when it applies. SQL fragments are then built from fields that exactly match a
            // configured FieldName and go either to the customer field database or to a backup XML
            // file. On success IntValue holds the store result, and starttime gives the elapsed
            // time for the closing trace.
            DateTime starttime = DateTime.Now;

            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("UpdateRecordDataByID Start", new string[] { RefID, Data });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                {
                    SubOperationLogging("UpdateRecordDataByID", string.Format("RefID:{0}\tData:{1}", RefID, Data));

                    if (string.IsNullOrEmpty(RefID) || string.IsNullOrEmpty(Data))
                    {
                        ret.Result = false;
                        ret.Code = -400;
                        ret.Message = "PARAM INVALID";
                        return ret;
                    }

                    string strErrMsg = string.Empty;
                    List<Model.Field> ListFields = FieldOperator.GetFieldList(Data, ref strErrMsg);
                    // Unparseable Data and a JSON object with no fields are both reported as -400.
                    if (ListFields == null || ListFields.Count <= 0)
                    {
                        SubLogging(LogMode.Error, "UpdateRecordDataByID", strErrMsg);
                        ret.Result = false;
                        ret.Code = -400;
                        ret.Message = "PARAM INVALID";
                        return ret;
                    }

                    foreach (Model.Field field in ListFields)
                    {
                        string key = field.Key;
                        // Keys with no configured field are only logged with -100 and left
                        // unchanged; they drop out later because the SQL loop requires an exact
                        // FieldName match. For example, with "CustName" configured, "custname" is
                        // rewritten to "CustName" and kept, while "other" is skipped.
                        FieldMapConfig fieldConfig = SDKServer.m_ListConfigFields.FirstOrDefault(p => p.FieldName.ToLower() == key.ToLower());
                        if (fieldConfig != null)
                        {
                            key = fieldConfig.FieldName;
                        }
                        else
                        {
                            strErrMsg = string.Format("{0}\t{1}", -100, key);
                            SubLogging(LogMode.Info, "UpdateRecordDataByID", strErrMsg);
                            continue;
                        }

                        field.Key = key;
                    }

                    SubLogging(LogMode.Debug, "UpdateRecordDataByID", string.Format("Mapping custom field end."));

                    string strMsg = string.Empty;
                    string strVCLogMsg = string.Empty;

                    // Here the cache is searched by record reference rather than by extension; the
                    // lock again covers only the search.
                    CallInfo callinfo = null;
                    lock (SDKServer.ListExtRefMappingLocker)
                    {
                        CacheObject extRefMap = SDKServer.m_ListExtCallInfoMappings.FirstOrDefault(c => c.strRecordReference == RefID);
                        if (extRefMap != null)
                        {
                            callinfo = extRefMap.Obj as CallInfo;
                        }
                    }
                    if (callinfo != null)
                    {
                        // Call info is sent only when the mapping list is non-empty and
                        // m_bSendCallInfoToVoice is on. Each mapping looks for the incoming field
                        // whose key equals its CustomerName, ignoring case, and appends
                        // "<FieldName in lower case>=<value>;". A mapping whose FieldName is
                        // "callin" instead supplies a separate prefix, and when no such field
                        // arrives the cached call's Direction fills it. Example: mapping cust to
                        // CustNo with cust=42 and Direction D gives "callin=D;custno=42;".
                        if (SDKServer.ListCallInfoMapConfigs != null && SDKServer.ListCallInfoMapConfigs.Count > 0 && SDKServer.m_bSendCallInfoToVoice)
                        {
                            int callInfoMappingCount = SDKServer.ListCallInfoMapConfigs.Count;
                            for (int i = 0; i < callInfoMappingCount; i++)
                            {
                                FieldMapConfig fieldConfig = SDKServer.ListCallInfoMapConfigs[i];
                                Model.Field field = ListFields.FirstOrDefault(f => f.Key.ToUpper() == fieldConfig.CustomerName.ToUpper());
                                if (field != null)
                                {
                                    string strInfoName = fieldConfig.FieldName;
                                    if (strInfoName.ToLower() == "callin")
                                    {
                                        strVCLogMsg = string.Format("callin={0};", field.Value);
                                    }
                                    else
                                    {
                                        strMsg += string.Format("{0}={1};", strInfoName.ToLower(), field.Value);
                                    }
                                }
                            }

                            if (string.IsNullOrEmpty(strVCLogMsg))
                            {
                                strVCLogMsg = string.Format("callin={0};", callinfo.Direction);
                            }
                        }

                        // The message is sent only when at least one non-callin value was found,
                        // so a callin value alone is never sent. The send result is not checked,
                        // so a failed send does not stop the database step.
                        if (!string.IsNullOrEmpty(strMsg))
                        {
                            string strExt = callinfo.Extension;
                            SendMessageToVoice(strExt, strVCLogMsg + strMsg);
                        }

                        SubLogging(LogMode.Debug, "UpdateRecordDataByID", string.Format("Send callinfo to voice end."));
                    }

                    // strErrMsg may still hold the note for the last unmatched key from the
                    // mapping loop, and that is what this Error log shows.
                    if (SDKServer.m_dbcustomerFieldDataConnection == null)
                    {
                        SubLogging(LogMode.Error, "UpdateRecordDataByID", strErrMsg);
                        ret.Result = false;
                        ret.Code = -700;
                        ret.Message = "DATABASE ACCESS FAIL";
                        return ret;
                    }

                    // Builds three fragments from the fields that exactly match a configured
                    // FieldName. Values of any type other than Numeric are quoted with quotes
                    // doubled, and Numeric values go through ToSqlLiteral. Example: f1 Numeric 100
                    // and f2 text abc give the names "f1,f2", the values "100,'abc'" and the
                    // set-list "f1 = 100,f2 = 'abc'". The insert fragment becomes "(<key
                    // column>,f1,f2,state) values ('<RefID>',100,'abc',0)", where the key column
                    // is SDKServer.m_strCFKeyRefName.
                    string strCFInsertSql = string.Empty;
                    string strCFUpdateSql = string.Empty;
                    string strValues = string.Empty;
                    {
                        string strFeildNames = string.Empty;
                        string strFeildValues = string.Empty;
                        foreach (Model.Field field in ListFields)
                        {
                            string key = field.Key;
                            if (!SDKServer.m_ListConfigFields.Any(p => p.FieldName == key))
                            {
                                continue;
                            }
                            string value;
                            if (field.Type != FieldType.Numeric)
                            {
                                value = "'" + field.Value.ToString().Replace("'", "''") + "'";
                            }
                            else
                            {
                                value = ToSqlLiteral(field.Value);
                            }
                            strFeildNames = strFeildNames + key + ",";
                            strFeildValues = strFeildValues + value + ",";
                            strValues = strValues + string.Format("{0} = {1},", key, value);
                        }

                        // If no field matched, no SQL is attempted and -400 is returned.
                        if (strFeildNames.Length == 0)
                        {
                            SubLogging(LogMode.Error, "UpdateRecordDataByID", strErrMsg);
                            ret.Result = false;
                            ret.Code = -400;
                            ret.Message = "PARAM INVALID";
                            return ret;
                        }

                        // Trims the trailing commas. All three lists were filled in the same loop,
                        // so after the empty check above each of them is non-empty.
                        if (strFeildNames.Length > 0)
                            strFeildNames = strFeildNames.Substring(0, strFeildNames.Length - 1);

                        if (strFeildValues.Length > 0)
                            strFeildValues = strFeildValues.Substring(0, strFeildValues.Length - 1);

                        if (strValues.Length > 0)
                            strValues = strValues.Substring(0, strValues.Length - 1);

                        strCFInsertSql = string.Format("({3},{0},state) values ('{1}',{2},0)", strFeildNames, RefID.Replace("'", "''"), strFeildValues, SDKServer.m_strCFKeyRefName);
                    }

                    int iRet = -1;

                    // In direct mode InsertUpdateCFData receives the insert fragment, the set-list
                    // and the reference. Its return value becomes IntValue, and any negative value
                    // counts as failure.
                    if (!SDKServer.m_bSaveUpdateDatainXMLFile)
                    {
                        iRet = SDKServer.m_dbcustomerFieldDataConnection.InsertUpdateCFData(strCFInsertSql, strValues, RefID, ref strErrMsg);
                        SubLogging(LogMode.Debug, "UpdateRecordDataByID", string.Format("InsertUpdateCFData {0}\t{1}", iRet, strErrMsg));
                    }
                    else
                    {
                        // In backup mode the fragments are written to an XML file with up to three
                        // attempts 50 ms apart. Success sets iRet to 1, and three failures leave
                        // it at -1. The text in strError is not copied into strErrMsg.
                        string strError = string.Empty;
                        for (int i = 0; i < 3; i++)
                        {
                            if (CreateXMLFile(RefID, strCFInsertSql, strValues, ref strError))
                            {
                                iRet = 1;
                                break;
                            }
                            else
                            {
                                Thread.Sleep(50);
                            }
                        }
                    }

                    // Any negative result, including the initial -1, maps to -700 with a combined
                    // message.
                    if (iRet == -1 || iRet < 0)
                    {
                        SubLogging(LogMode.Error, "UpdateRecordDataByID", string.Format("{0}\t{1}", iRet, strErrMsg));
                        ret.Result = false;
                        ret.Code = -700;
                        ret.Message = string.Format("Database access fail or config file invalid or input field name invalid.");
                        return ret;
                    }

                    ret.IntValue = iRet;

                    DateTime endtime = DateTime.Now;
                    // The closing trace writes the elapsed minutes directly followed by the
                    // reference; for example, 0.0025 minutes for reference R1 logs "0.0025R1".
                    SubLogRequest("UpdateRecordDataByID End", new string[] { string.Format("{0}{1}", (endtime - starttime).TotalMinutes, RefID) });
                    return ret;
                }
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "UpdateRecordDataByID", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }
        
        /// <summary>
        /// start to record phone call and save customer data for the extension, this method should be used in the beginning of every call.
        /// if you have the RecordReference, you should call UpdateRecordDataByID to update custom fields data. 
        /// If you don't have the RecordReference, you should call this method to save custom fields data.
        /// </summary>
        /// <param name="Extension">extension number of the device</param>
        /// <param name="Data">custom fields data. For example: "{"f1":100,"f2":"abc"}"</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn StartRecord(string Extension, string Data)
        {
            // The public record-control methods pass Force false; the methods ending in F pass
            // true to the same private implementations.
            return StartRecord(Extension, false, Data);
        }

        /// <summary>
        /// end to record phone call for the extension and save customer data for the extension.
        /// </summary>
        /// <param name="Extension">extension number of the device</param>
        /// <param name="Data">custom fields data. For example: "{"f1":100,"f2":"abc"}"</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn StopRecord(string Extension, string Data)
        {
            // Delegates to the private StopRecord, which sends "record=0;".
            return StopRecord(Extension, false, Data);
        }

        /// <summary>
        /// pause to record phone call for the device and save customer data for the extension.
        /// </summary>
        /// <param name="Extension">extension number of the device</param>
        /// <param name="Data">custom fields data. For example: "{"f1":100,"f2":"abc"}"</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn PauseRecord(string Extension, string Data)
        {
            // Delegates to the private PauseRecord, which sends "record=3;".
            return PauseRecord(Extension, false, Data);
        }

        /// <summary>
        /// resume to record phone call for the device and save customer data for the extension.
        /// </summary>
        /// <param name="Extension">extension number of the device</param>
        /// <param name="Data">custom fields data. For example: "{"f1":100,"f2":"abc"}"</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn ResumeRecord(string Extension, string Data)
        {
            // Delegates to the private ResumeRecord, which sends "record=4;".
            return ResumeRecord(Extension, false, Data);
        }

        /// <summary>
        /// login the device as a agent
        /// </summary>
        /// <param name="Extension">extension number of the device</param>
        /// <param name="AgentID">agent's id</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn AgentLogin(string Extension, string AgentID)
        {
            // Logs an agent in on an extension by sending "agentlogin=<AgentID>" through
            // SendMessageToVoice; agent A7 on extension 8001 goes out as
            // "ext=8001;agentlogin=A7\r\n". On success StringValue repeats the agent id. Failures
            // from the send, such as -130 or -100, are returned as they come.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;
            SubLogRequest("AgentLogin", new string[] { Extension, AgentID });
            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(Extension) || string.IsNullOrEmpty(AgentID))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                string strMsg = string.Format("agentlogin={0}", AgentID);
                // ret is replaced by the send result; SendMessageToVoice repeats the license
                // check.
                ret = SendMessageToVoice(Extension, strMsg);
                if (!ret.Result)
                {
                    return ret;
                }

                ret.StringValue = AgentID;

                SubOperationLogging("AgentLogin", string.Format("Extension:{0}\tAgentID:{1}", Extension, AgentID));
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "AgentLogin", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }
        /// <summary>
        /// agent logout
        /// </summary>
        /// <param name="Extension">extension number of the device</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn Agentlogout(string Extension)
        {
            // Logs out by sending agentlogin with a single space as its value through
            // SendMessageToVoice. StringValue repeats the extension, and send failures pass
            // through unchanged.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("Agentlogout", new string[] { Extension });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(Extension))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                string strMsg = string.Format("agentlogin= ");
                ret = SendMessageToVoice(Extension, strMsg);
                if (!ret.Result)
                {
                    return ret;
                }

                ret.StringValue = Extension;

                SubOperationLogging("Agentlogout", string.Format("Extension:{0}", Extension));
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "Agentlogout", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// get all RecordReference from customer fields
        /// </summary>
        /// <param name="from">begin time, such as '2016-11-11 8:00:00'</param>
        /// <param name="end">end time,such as '2016-11-11 8:00:00'</param>
        /// <param name="JsonOtherConditions">select conditions, Json string, for example: "{"f1":100,"f2":"abc"}"</param>
        /// <returns>WebSDKReturn. IntValue: line count of the result, StringValue: result string.</returns>
        public WebSDKReturn GetRecordList(string from, string end, string JsonOtherConditions)
        {
            // Queries recorded calls between two times, with optional JSON conditions, and returns
            // them as a JSON array. Names are translated twice through SelectConditionMapping.xml
            // in the application directory. Client keys (CustomerName) become column names
            // (FieldName) for the condition, and result columns become client keys again, with
            // unmapped columns dropped. The query selects every configured FieldName. IntValue is
            // the number of rows written, which can be smaller than the number of rows fetched
            // when the output is cut off.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetRecordList", new string[] { from, end, JsonOtherConditions });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                DateTime dtFrom = DateTime.Now;
                DateTime dtEnd = DateTime.Now;
                // Both times must parse with DateTime.TryParse under the current culture, or -400
                // is returned. They are passed to the database as "yyyy-MM-dd HH:mm:ss".
                if (!(DateTime.TryParse(from, out dtFrom) && DateTime.TryParse(end, out dtEnd)))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                string strErrMsg = string.Empty;
                string strOtherCondition = string.Empty;

                string strConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelectConditionMapping.xml");
                List<FieldMapConfig> ListFieldConfigs = FieldMappingOperator.GetFieldMappingList(strConfigPath, ref strErrMsg);
                if (ListFieldConfigs == null)
                {
                    SubLogging(LogMode.Error, "GetRecordList", strErrMsg);
                    ret.Result = false;
                    ret.Code = -500;
                    ret.Message = string.Format("Get field list from config file fail.\t{0}", strErrMsg);
                    return ret;
                }

                if (!string.IsNullOrEmpty(JsonOtherConditions))
                {
                    // Conditions that fail to parse give -400. An empty field list is accepted and
                    // adds no condition.
                    List<Model.Field> ListFields = FieldOperator.GetFieldList(JsonOtherConditions, ref strErrMsg);
                    if (ListFields == null)
                    {
                        SubLogging(LogMode.Error, "GetRecordList", strErrMsg);
                        ret.Result = false;
                        ret.Code = -400;
                        ret.Message = "PARAM INVALID";
                        return ret;
                    }

                    // Iterating over a copy allows fields to be removed from ListFields inside the
                    // loop. Unmatched keys are logged with -100 and dropped instead of failing the
                    // call.
                    foreach (Model.Field field in ListFields.ToList())
                    {
                        string key = field.Key;
                        FieldMapConfig fieldConfig = ListFieldConfigs.FirstOrDefault(p => p.CustomerName.ToLower() == key.ToLower());
                        if (fieldConfig != null)
                        {
                            key = fieldConfig.FieldName;
                        }
                        else
                        {
                            strErrMsg = string.Format("{0}\t{1}", -100, key);
                            SubLogging(LogMode.Error, "GetRecordList", strErrMsg);
                            ListFields.Remove(field);
                            continue;
                        }

                        field.Key = key;
                    }

                    foreach (Model.Field field in ListFields)
                    {
                        string key = field.Key;
                        string value;
                        // Only FieldType.String values are quoted directly. Every other type goes
                        // through ToSqlLiteral, which still quotes text that is not numeric.
                        if (field.Type == FieldType.String)
                        {
                            value = "'" + field.Value.ToString().Replace("'", "''") + "'";
                        }
                        else
                        {
                            value = ToSqlLiteral(field.Value);
                        }
                        strOtherCondition = strOtherCondition + string.Format("{0}={1} and ", key, value);
                    }

                    // Each term ends in " and ". Cutting four characters removes "and " but keeps
                    // a trailing space, so "a='x' and b=5 and " becomes "a='x' and b=5 ".
                    if (strOtherCondition.Length > 0)
                        strOtherCondition = strOtherCondition.Substring(0, strOtherCondition.Length - 4);

                    SubLogging(LogMode.Debug, "GetRecordList", strOtherCondition);
                }
                if (SDKServer.m_dbOriginalRecordDataConnection == null)
                {
                    SubLogging(LogMode.Error, "GetRecordList", strErrMsg);
                    ret.Result = false;
                    ret.Code = -700;
                    ret.Message = "DATABASE ACCESS FAIL";
                    return ret;
                }
                // The column list is every configured FieldName joined by commas;
                // strOtherCondition may be empty, leaving only the time range.
                DataSet ds = SDKServer.m_dbOriginalRecordDataConnection.GetHistoryRecordDataSet(dtFrom.ToString("yyyy-MM-dd HH:mm:ss"), dtEnd.ToString("yyyy-MM-dd HH:mm:ss"), 
                    strOtherCondition, string.Join(",", ListFieldConfigs.Select(p => p.FieldName).ToArray()), ref strErrMsg);
                if (ds == null)
                {
                    SubLogging(LogMode.Error, "GetRecordList", strErrMsg);
                    ret.Result = false;
                    ret.Code = -700;
                    ret.Message = string.Format("Database access fail or config file invalid or input field name invalid.");
                    return ret;
                }

                // Only the first table of the returned DataSet is read.
                List<List<Model.Field>> ListListFields = FieldOperator.GetFieldListList(ds.Tables[0], ref strErrMsg);
                if (ListListFields == null)
                {
                    SubLogging(LogMode.Error, "GetRecordList", strErrMsg);
                    ret.Result = false;
                    ret.Code = -1;
                    ret.Message = "ERROR";
                    return ret;
                }

                // Result columns are matched to FieldName ignoring case and renamed to
                // CustomerName; columns missing from the mapping are left out of each row.
                List<List<Model.Field>> _ListListFields = new List<List<Model.Field>>();
                foreach (List<Model.Field> ListFields in ListListFields)
                {
                    List<Model.Field> _ListFields = new List<Model.Field>();
                    foreach (Model.Field field in ListFields)
                    {
                        FieldMapConfig fieldConfig = ListFieldConfigs.FirstOrDefault(f => f.FieldName.ToLower() == field.Key.ToLower());
                        if (fieldConfig != null)
                        {
                            field.Key = fieldConfig.CustomerName;
                            _ListFields.Add(field);
                        }
                    }
                    _ListListFields.Add(_ListFields);
                }

                string strFieldList = string.Empty;
                strFieldList += "[";
                //迭代所有记录，构建json字符串
                int count = 0;
                // Rows are appended until the text exceeds 10240 characters. The row that crosses
                // the limit is still included, and then the loop stops. Partial output is reported
                // only in the log, not in the result. Rows whose JSON cannot be built are skipped
                // and not counted.
                bool bIsPartial = false;
                foreach (List<Model.Field> ListFields in _ListListFields)
                {
                    string strLine = FieldOperator.GetListFieldString(ListFields, ref strErrMsg);
                    if (string.IsNullOrEmpty(strLine))
                    {
                        SubLogging(LogMode.Error, "GetRecordList", strErrMsg);
                        continue;
                    }

                    strFieldList = strFieldList + strLine + ",";

                    count++;

                    if (strFieldList.Length > 10240)
                    {
                        bIsPartial = true;
                        break;
                    }
                }

                // Removes the trailing comma. With no rows the text is just "[", which fails the
                // length test, so the result becomes "[]".
                if (strFieldList.Length > 1)
                    strFieldList = strFieldList.Substring(0, strFieldList.Length - 1);
                strFieldList += "]";

                SubLogging(LogMode.Debug, "GetRecordList", string.Format("Count:{0}\tPartial:{1}\t{2}", count, bIsPartial, strFieldList));
                ret.StringValue = strFieldList;
                ret.IntValue = count;

                SubOperationLogging("GetRecordList", string.Format("From:{0}\tEnd:{1}\tCondition:{2}\tCount:{3}", from, end, JsonOtherConditions, count));
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetRecordList", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }
        /// <summary>
        /// get file list by ReservedFields value.
        /// </summary>
        /// <param name="conditions">ReservedFields value, may be return more than one result.</param>
        /// <returns>WebSDKReturn. IntValue: line count of the result, StringValue: url list.</returns>
        public WebSDKReturn GetFilePathbyReservedFields(string conditions)
        {
            // Chains GetRefIDByReservedField and GetFileHttpPath: the condition finds a record
            // reference, and the URL for that reference is returned. Failures from either step are
            // passed through unchanged.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetFilePathbyReservedFields", new string[] { conditions });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                ret = GetRefIDByReservedField(conditions);
                if (!ret.Result)
                {
                    return ret;
                }
                string RefID = ret.StringValue;
                SubLogging(LogMode.Debug, "GetFilePathbyReservedFields", string.Format("RefID:{0}", RefID));

                // At this point ret.StringValue still holds the reference, so the FileUrl in the
                // audit text is the reference, not the URL built next.
                SubOperationLogging("GetFilePathbyReservedFields", string.Format("Condition:{0}\tFileUrl:{1}", conditions, ret.StringValue));

                return GetFileHttpPath(RefID);
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetFilePathbyReservedFields", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 根据分机号获取分机所在的语音当中所有通道ID
        /// </summary>
        /// <param name="Extension">分机号</param>
        /// <returns></returns>
        public WebSDKReturn GetChannelByExt(string Extension)
        {
            // Lists every channel configured for an extension as VoiceID and ChannelID pairs,
            // built with JsonObject and returned as the text of its "Channels" entry. It returns
            // -130 when no channel matches. SendMessageToVoice uses only the first match, but all
            // matches appear here. No audit event is raised.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetChannelByExt", new string[] { Extension });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(Extension))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                List<ChannelParam> ListChannelParams = SDKServer.m_ListChannelParams.Where(c => c.Extension == Extension).ToList();
                if (ListChannelParams.Count <= 0)
                {
                    ret.Result = false;
                    ret.Code = -130;
                    ret.Message = string.Format("Extension not exist.\t{0}", Extension);
                    return ret;
                }

                JsonObject jsonobjset = new JsonObject();
                jsonobjset["Channels"] = new JsonProperty();

                foreach (ChannelParam cp in ListChannelParams)
                {
                    JsonObject jsonobj = new JsonObject();
                    jsonobj["VoiceID"] = new JsonProperty(cp.VoiceID);
                    jsonobj["ChannelID"] = new JsonProperty(cp.ChannelID);
                    jsonobjset["Channels"].Add(jsonobj);
                }

                ret.StringValue = jsonobjset["Channels"].ToString();

                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetChannelByExt", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// get DBPlus recordreference by keywords.
        /// </summary>
        /// <param name="condition">a literal as select condition or a Json string as a select condition</param>
        /// <returns>get DBPlus recordreference by keywords</returns>
        public WebSDKReturn GetRefIDByReservedField(string condition)
        {
            // Finds one record reference in the original record data using a condition expressed
            // through ReservedFieldMapping.xml. A condition wrapped in braces is treated as JSON.
            // Each of its keys is mapped from CustomerName to FieldName ignoring case, unknown
            // keys are dropped, and the rest become "field=value" terms joined by "and". Any other
            // text is matched as one quoted literal against the first mapped field.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetRefIDByReservedField", new string[] { condition });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                string strErrMsg = string.Empty;
                if (string.IsNullOrEmpty(condition))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                string strOtherCondition = string.Empty;

                string strConfigPath = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "ReservedFieldMapping.xml");

                // Only the first and last characters decide which form is used.
                if (condition.StartsWith("{") && condition.EndsWith("}"))
                {
                    List<Model.Field> ListFields = FieldOperator.GetFieldList(condition, ref strErrMsg);
                    // Here the parser's own message becomes ret.Message, whereas the other -400
                    // paths use "PARAM INVALID".
                    if (ListFields == null || ListFields.Count <= 0)
                    {
                        SubLogging(LogMode.Error, "GetRefIDByReservedField", strErrMsg);
                        ret.Result = false;
                        ret.Code = -400;
                        ret.Message = strErrMsg;
                        return ret;
                    }

                    List<FieldMapConfig> ListFieldConfigs = FieldMappingOperator.GetFieldMappingList(strConfigPath, ref strErrMsg);
                    if (ListFieldConfigs == null)
                    {
                        SubLogging(LogMode.Error, "GetRefIDByReservedField", strErrMsg);
                        ret.Result = false;
                        ret.Code = -500;
                        ret.Message = string.Format("Get field list from config file fail.\t{0}", strErrMsg);
                        return ret;
                    }

                    foreach (Model.Field field in ListFields.ToList())
                    {
                        string key = field.Key;
                        FieldMapConfig fieldConfig = ListFieldConfigs.FirstOrDefault(p => p.CustomerName.ToLower() == key.ToLower());
                        if (fieldConfig != null)
                        {
                            key = fieldConfig.FieldName;
                        }
                        else
                        {
                            strErrMsg = string.Format("{0}\t{1}", -100, key);
                            SubLogging(LogMode.Info, "GetRefIDByReservedField", strErrMsg);
                            ListFields.Remove(field);
                            continue;
                        }
                        field.Key = key;
                    }

                    // If every key was unknown, -400 is returned, and strErrMsg then holds the
                    // note for the last key dropped.
                    if (ListFields.Count <= 0)
                    {
                        SubLogging(LogMode.Error, "GetRefIDByReservedField", strErrMsg);
                        ret.Result = false;
                        ret.Code = -400;
                        ret.Message = "PARAM INVALID";
                        return ret;
                    }

                    foreach (Model.Field field in ListFields)
                    {
                        string strTempSql = string.Empty;
                        string key = field.Key;
                        string value = field.Value.ToString();
                        // Numeric values go through ToSqlLiteral, and others are quoted with
                        // quotes doubled. Example: keys mapped to F1 and F2 with text A'1 and
                        // Numeric 5 give "F1='A''1' and F2=5 " once the trailing "and " is cut.
                        if (field.Type == FieldType.Numeric)
                        {
                            strTempSql = string.Format("{0}={1}", key, ToSqlLiteral(field.Value));
                        }
                        else
                        {
                            strTempSql = string.Format("{0}='{1}'", key, value.Replace("'", "''"));
                        }
                        strOtherCondition = strOtherCondition + strTempSql + " and ";
                    }

                    if (strOtherCondition.Length > 0)
                        strOtherCondition = strOtherCondition.Substring(0, strOtherCondition.Length - 4);
                }
                else
                {
                    // In the literal form GetFirstMappingFieldName supplies the column. An error
                    // message starting with "NOT FOUND" falls back to ReservedFour, and any other
                    // error returns -1 with that message. Example: literal ABC with no mapping
                    // found gives "ReservedFour='ABC'".
                    string firstMappingField = FieldMappingOperator.GetFirstMappingFieldName(strConfigPath, ref strErrMsg);
                    if (string.IsNullOrEmpty(firstMappingField))
                    {
                        if (strErrMsg.StartsWith("NOT FOUND"))
                        {
                            SubLogging(LogMode.Info, "GetRefIDByReservedField", strErrMsg);
                            firstMappingField = "ReservedFour";
                        }
                        else
                        {
                            SubLogging(LogMode.Error, "GetRefIDByReservedField", strErrMsg);
                            ret.Result = false;
                            ret.Code = -1;
                            ret.Message = strErrMsg;
                            return ret;
                        }
                    }
                    strOtherCondition = string.Format("{0}='{1}'", firstMappingField, condition.Replace("'", "''"));
                }

                SubLogging(LogMode.Debug, "GetRefIDByReservedField", strOtherCondition);

                if (SDKServer.m_dbOriginalRecordDataConnection == null)
                {
                    SubLogging(LogMode.Error, "GetRefIDByReservedField", strErrMsg);
                    ret.Result = false;
                    ret.Code = -700;
                    ret.Message = "DATABASE ACCESS FAIL";
                    return ret;
                }
                string strRecordFile = SDKServer.m_dbOriginalRecordDataConnection.GetRefIDByReservedField(
                    strOtherCondition,
                    ref strErrMsg);
                // As on GetRefID's database path, the connection reports "NOT FOUND" or "ERROR"
                // in-band; here not found uses Code -100 instead of -140.
                if (string.IsNullOrEmpty(strRecordFile) || strRecordFile == "NOT FOUND" || strRecordFile == "ERROR")
                {
                    ret.Result = false;
                    if (strRecordFile == "NOT FOUND")
                    {
                        SubLogging(LogMode.Error, "GetRefIDByReservedField", "Record not found.");
                        ret.Code = -100;
                        ret.Message = "NOT FOUND";
                    }
                    else
                    {
                        SubLogging(LogMode.Error, "GetRefIDByReservedField", strErrMsg);
                        ret.Code = -700;
                        ret.Message = string.Format("Database access fail or config file invalid or input field name invalid.");
                    }
                    return ret;
                }
                else
                {
                    ret.StringValue = strRecordFile;

                    SubOperationLogging("GetRefIDByReservedField", string.Format("Condition:{0}\tRefID:{1}", condition, strRecordFile));

                    return ret;
                }
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetRefIDByReservedField", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 根据分机号获取 CallInfo
        /// </summary>
        /// <param name="Extension">分机号</param>
        /// <returns></returns>
        public WebSDKReturn GetCallInfoByExt(string Extension)
        {
            // Returns the cached CallInfo for an extension as JSON built by GetStringCallInfo,
            // using the same "SI_<extension>" key as GetRefID. There is no database fallback, so a
            // cache miss returns -130.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetCallInfoByExt", new string[] { Extension });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(Extension))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                CallInfo callinfo = null;
                lock (SDKServer.ListExtRefMappingLocker)
                {
                    CacheObject extRefMap = SDKServer.m_ListExtCallInfoMappings.FirstOrDefault(c=> c.Key == string.Format("SI_{0}", Extension));
                    if (extRefMap != null)
                    {
                        callinfo = extRefMap.Obj as CallInfo;
                    }
                }
                if (callinfo == null)
                {
                    ret.Result = false;
                    ret.Code = -130;
                    ret.Message = string.Format("Extension not exist from cache.\t{0}", Extension);
                    return ret;
                }

                ret.StringValue = GetStringCallInfo(callinfo);

                // IntValue is not assigned in this method, so the audit text shows whatever value
                // WebSDKReturn starts with.
                SubOperationLogging("GetCallInfoByExt", string.Format("Extension:{0}\t{1}({2})", Extension, ret.IntValue, ret.StringValue));
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetCallInfoByExt", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 根据录音文件ID获取 CallInfo
        /// </summary>
        /// <param name="RefID">录音文件ID</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn GetCallInfoByRefID(string RefID)
        {
            // Works like GetCallInfoByExt but searches the cache by record reference; a miss
            // returns -100. No audit event is raised.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetCallInfoByRefID", new string[] { RefID });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(RefID))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                CallInfo callinfo = null;
                lock (SDKServer.ListExtRefMappingLocker)
                {
                    CacheObject extRefMap = SDKServer.m_ListExtCallInfoMappings.FirstOrDefault(c => c.strRecordReference == RefID);
                    if (extRefMap != null)
                    {
                        callinfo = extRefMap.Obj as CallInfo;
                    }
                }
                if (callinfo == null)
                {
                    ret.Result = false;
                    ret.Code = -100;
                    ret.Message = string.Format("CallInfo not exist from cache.\t{0}", RefID);
                    return ret;
                }

                ret.StringValue = GetStringCallInfo(callinfo);
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetCallInfoByRefID", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
            }
            // The catch block does not return on its own; it falls through to this shared return
            // with the error fields set.
            return ret;
        }

        /// <summary>
        /// 根据分机号获取分机状态
        /// </summary>
        /// <param name="Extension">分机号</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn GetExtensionStatus(string Extension)
        {
            // Reads ExtStatus from the cached CallInfo under "SI_<extension>". StringValue gets
            // its ToString text and IntValue its integer value; a cache miss returns -130.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetExtensionStatus", new string[] { Extension });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(Extension))
                {
                    ret.Result = false;
                    ret.Code = -400;
                    ret.Message = "PARAM INVALID";
                    return ret;
                }

                CallInfo callinfo = null;
                lock (SDKServer.ListExtRefMappingLocker)
                {
                    CacheObject extRefMap = SDKServer.m_ListExtCallInfoMappings.FirstOrDefault(c => c.Key == string.Format("SI_{0}", Extension));
                    if (extRefMap != null)
                    {
                        callinfo = extRefMap.Obj as CallInfo;
                    }
                }
                if (callinfo == null)
                {
                    ret.Result = false;
                    ret.Code = -130;
                    ret.Message = string.Format("Extension not exist from cache.\t{0}", Extension);
                    return ret;
                }

                ret.StringValue = callinfo.ExtStatus.ToString();
                ret.IntValue = (int)callinfo.ExtStatus;

                SubOperationLogging("GetExtensionStatus", string.Format("Extension:{0}\t{1}({2})", Extension, ret.IntValue, ret.StringValue));
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetExtensionStatus", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// get all RecordReference from customer fields
        /// </summary>
        /// <param name="from">begin time, such as '2016-11-11 8:00:00'</param>
        /// <param name="end">end time,such as '2016-11-11 8:00:00'</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn GetRecordListByStartRecordTime(string from, string end)
        {
            // Runs GetRecordList with no extra conditions, so only the time range filters the
            // rows.
            return GetRecordList(from, end, string.Empty);
        }

        /// <summary>
        /// Get Voice IP By VoiceID
        /// </summary>
        /// <param name="voiceid">VoiceID</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn GetVoiceIPByVoiceID(int voiceid)
        {
            // Looks up the configured voice entry by VoiceID and returns its IP, or -110 when none
            // matches. This method does not check the license flag.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetVoiceIPByVoiceID", new string[] { voiceid.ToString() });

            try
            {
                VoiceParam voice = SDKServer.m_ListVoiceParams.FirstOrDefault(v => v.VoiceID == voiceid);
                if (voice == null)
                {
                    ret.Result = false;
                    ret.Code = -110;
                    ret.Message = string.Format("Voice not exist.\t{0}", voiceid);
                    return ret;
                }

                ret.StringValue = voice.VoiceIP;

                SubOperationLogging("GetVoiceIPByVoiceID", string.Format("VoiceID:{0}\tVoiceIP:{1}", voiceid, ret.StringValue));
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetVoiceIPByVoiceID", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// force start&save
        /// </summary>
        /// <param name="Extension">分机号</param>
        /// <param name="Data">自定义字段，JSON格式</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn StartRecordF(string Extension, string Data)
        {
            // The force variants send "forcerec=" instead of "record=" with the same numeric
            // values.
            return StartRecord(Extension, true, Data);
        }

        /// <summary>
        /// force stop&save
        /// </summary>
        /// <param name="Extension">分机号</param>
        /// <param name="Data">自定义字段，JSON格式</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn StopRecordF(string Extension, string Data)
        {
            return StopRecord(Extension, true, Data);
        }

        /// <summary>
        /// force pause&save
        /// </summary>
        /// <param name="Extension">分机号</param>
        /// <param name="Data">自定义字段，JSON格式</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn PauseRecordF(string Extension, string Data)
        {
            return PauseRecord(Extension, true, Data);
        }

        /// <summary>
        /// force resume&save
        /// </summary>
        /// <param name="Extension">分机号</param>
        /// <param name="Data">自定义字段，JSON格式</param>
        /// <returns>WebSDKReturn</returns>
        public WebSDKReturn ResumeRecordF(string Extension, string Data)
        {
            return ResumeRecord(Extension, true, Data);
        }
        #endregion

        #region private method
        /// <summary>
        /// Starts recording on an extension by sending "record=1;", or "forcerec=1;" when Force is
        /// set. StopRecord, PauseRecord and ResumeRecord follow the same pattern with the values 0,
        /// 3 and 4. When Data is non-empty, this method first waits up to about 2 s for the
        /// start-record wait object to finish, then stores Data through UpdateRecordDataByExt and
        /// returns that result. A timeout returns the wait object's Code -401 and message. The
        /// audit event is raised only when Data is empty.
        /// </summary>
        private WebSDKReturn StartRecord(string Extension, bool Force, string Data)
        {
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("StartRecord", new string[] { Extension, Data });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                string strMsg = string.Empty;

                if (Force)
                {
                    strMsg = string.Format("forcerec=1;");
                }
                else
                {
                    strMsg = string.Format("record=1;");
                }

                ret = SendMessageToVoice(Extension, strMsg);
                if (!ret.Result)
                {
                    return ret;
                }

                if (!string.IsNullOrEmpty(Data))
                {
                    // Only whether the wait object finished in time is checked; its Result field
                    // is not read.
                    WaitObject waitObject = CreateStartRecordWaitObject(Extension);
                    if (!WaiteForStartRecordObject(waitObject))
                    {
                        SubLogging(LogMode.Error, "StartRecord", string.Format("{0}\t{1}", waitObject.Code, waitObject.Message));
                        ret.Result = false;
                        ret.Code = waitObject.Code;
                        ret.Message = waitObject.Message;
                        return ret;
                    }

                    return UpdateRecordDataByExt(Extension, Data);
                }

                SubOperationLogging("StartRecord", 
                    string.Format("Extension:{0}\tData:{1}\tForceRecord:{2}", Extension, Data, Force)
                    );
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StartRecord", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }
        
        /// <summary>
        /// Stops recording with the value 0. Unlike StartRecord, non-empty Data is stored
        /// immediately through UpdateRecordDataByExt without waiting, and that result is returned.
        /// </summary>
        private WebSDKReturn StopRecord(string Extension, bool Force, string Data)
        {
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("StopRecord", new string[] { Extension, Data });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                string strMsg = string.Empty;

                if (Force)
                {
                    strMsg = string.Format("forcerec=0;");
                }
                else
                {
                    strMsg = string.Format("record=0;");
                }

                ret = SendMessageToVoice(Extension, strMsg);
                if (!ret.Result)
                {
                    return ret;
                }

                if (!string.IsNullOrEmpty(Data))
                {
                    return UpdateRecordDataByExt(Extension, Data);
                }

                SubOperationLogging("StopRecord",
                    string.Format("Extension:{0}\tData:{1}\tForceRecord:{2}", Extension, Data, Force)
                    );
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StopRecord", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }
        
        /// <summary>
        /// Pauses recording with the value 3; Data is handled as in StopRecord.
        /// </summary>
        private WebSDKReturn PauseRecord(string Extension, bool Force, string Data)
        {
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("PauseRecord", new string[] { Extension, Data });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                string strMsg = string.Empty;

                if (Force)
                {
                    strMsg = string.Format("forcerec=3;");
                }
                else
                {
                    strMsg = string.Format("record=3;");
                }

                ret = SendMessageToVoice(Extension, strMsg);
                if (!ret.Result)
                {
                    return ret;
                }

                if (!string.IsNullOrEmpty(Data))
                {
                    return UpdateRecordDataByExt(Extension, Data);
                }

                SubOperationLogging("PauseRecord",
                    string.Format("Extension:{0}\tData:{1}\tForceRecord:{2}", Extension, Data, Force)
                    );
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "PauseRecord", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// Resumes recording with the value 4; Data is handled as in StopRecord.
        /// </summary>
        private WebSDKReturn ResumeRecord(string Extension, bool Force, string Data)
        {
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("ResumeRecord", new string[] { Extension, Data });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                string strMsg = string.Empty;

                if (Force)
                {
                    strMsg = string.Format("forcerec=4;");
                }
                else
                {
                    strMsg = string.Format("record=4;");
                }

                ret = SendMessageToVoice(Extension, strMsg);
                if (!ret.Result)
                {
                    return ret;
                }

                if (!string.IsNullOrEmpty(Data))
                {
                    return UpdateRecordDataByExt(Extension, Data);
                }

                SubOperationLogging("ResumeRecord",
                    string.Format("Extension:{0}\tData:{1}\tForceRecord:{2}", Extension, Data, Force)
                    );
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "ResumeRecord", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 获取语音录音节点数量
        /// </summary>
        /// <param name="voiceid"></param>
        /// <returns></returns>
        public WebSDKReturn GetVoiceCount(ref List<int> voiceid)
        {
            // Placeholder returning Result false with Code -900. It checks no license and leaves
            // the ref list as passed.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetVoiceCount");

            try
            {
                ret.Result = false;
                ret.Code = -900;
                ret.Message = "NOT IMPLIMENT";
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetVoiceCount", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 获取语音的ChannelCount
        /// </summary>
        /// <param name="voiceid"></param>
        /// <returns></returns>
        public WebSDKReturn GetChannelCountByVoiceID(int voiceid)
        {
            // Placeholder returning Result false with Code -900, without a license check.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetChannelCountByVoiceID", new string[] {voiceid.ToString() });

            try
            {
                ret.Result = false;
                ret.Code = -900;
                ret.Message = "NOT IMPLIMENT";
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetChannelCountByVoiceID", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// Checks the license, then returns Result false with Code -900.
        /// </summary>
        public WebSDKReturn SaveRecordFile(string RecordReference)
        {
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("SaveRecordFile", new string[] { RecordReference });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                ret.Result = false;
                ret.Code = -900;
                ret.Message = "NOT IMPLIMENT";
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "SaveRecordFile", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 获取录音文件的状态，是否保存
        /// </summary>
        /// <param name="RecordReference"></param>
        /// <returns></returns>
        public WebSDKReturn GetRecordArchiveStatus(string RecordReference)
        {
            // Checks the license, then returns Result false with Code -900.
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("GetRecordArchiveStatus", new string[] { RecordReference });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                ret.Result = false;
                ret.Code = -900;
                ret.Message = "NOT IMPLIMENT";
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "GetRecordArchiveStatus", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 订阅录音结束事件
        /// </summary>
        /// <returns></returns>
        public WebSDKReturn SubscribeRecordingStopEvent()
        {
            // Returns Result true together with Code -900, so a caller that checks only Result
            // sees success. No license check or request logging is done.
            return new WebSDKReturn
            {
                Result = true,
                Code = -900,
                Message = string.Format("SubscribeRecordingStopEvent not impliment")
            };
        }

        /// <summary>
        /// 退订录音结束事件
        /// </summary>
        /// <returns></returns>
        public WebSDKReturn UnsubscribeRecordingStopEvent()
        {
            // Same as SubscribeRecordingStopEvent: Result true with Code -900, no license check
            // and no logging.
            return new WebSDKReturn
            {
                Result = true,
                Code = -900,
                Message = string.Format("UnsubscribeRecordingStopEvent not impliment")
            };
        }

        /// <summary>
        /// Checks the license, then returns Result false with Code -900.
        /// </summary>
        public WebSDKReturn UpdateRecordDataByUCID(string UCID, string Data)
        {
            WebSDKReturn ret = new WebSDKReturn();
            ret.Result = true;
            ret.Code = 0;

            SubLogRequest("UpdateRecordDataByUCID", new string[] { UCID, Data });

            if (!SDKServer.m_bHasLicense)
            {
                ret.Result = false;
                ret.Code = -2;
                ret.Message = "NO LICENSE";
                return ret;
            }

            try
            {
                ret.Result = false;
                ret.Code = -900;
                ret.Message = "NOT IMPLIMENT";
                return ret;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "UpdateRecordDataByUCID", ex.Message);
                ret.Result = false;
                ret.Code = -1;
                ret.Message = ex.Message;
                return ret;
            }
        }

        #endregion
    }
}
