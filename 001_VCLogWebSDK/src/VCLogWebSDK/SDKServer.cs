/*
 * Connects to the servers listed in the VoiceToMonitor setting, parses the line-based recording
 * commands they send, and publishes record start, stop, pause and resume events through the static
 * SDKEvent. Start reads app settings, loads voice and channel rows, opens one VCLog6Connector per
 * server and then launches the worker threads; Stop clears m_bWorkStart, aborts those threads and
 * closes the database operators. Raw buffers in QueueReceiveInfo, which this class only dequeues,
 * are turned by ReceiveInfoProcessWorker into CallInfo items in QueueRecordInfo.
 * RecordInfoEventWorker then caches an extension-to-reference mapping for each item, optionally
 * saves it to a database, releases a waiting caller and raises the event. Other threads re-check
 * the license, copy customer-field rows into the record database, import XML files into the
 * customer-field table, and prune the cache while logging counters. Most state is static and
 * shared between threads, and each queue or list has its own lock object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Configuration;
using System.IO;

using VCLogWebSDK;
using VCLogWebSDK.Model;
using VCLogWebSDK.DataAccess;
using VCLogWebSDKCommon;

namespace VCLogWebSDK
{
    /// <summary>
    /// Instance members drive the lifecycle and logging, while the static fields are shared state
    /// that other types can reach. The constructor assigns new objects to those static fields, so
    /// building a second SDKServer replaces the queues, lists and lock objects that any running
    /// instance is using.
    /// </summary>
    public class SDKServer
    {
        /// <summary>
        /// Customer-field table operator created in InitConfig from the CPCEDAL setting.
        /// UpdateOriginalDataWorker reads and updates rows through it, CheckXMLFileWorker inserts
        /// rows through it, and Stop closes it when it is not null.
        /// </summary>
        public static VCLogWebSDK.DataAccess.CustomerFieldData m_dbcustomerFieldDataConnection = null;
        /// <summary>
        /// Created only when SaveExtRefMappingsInDB is "1"; otherwise it stays null and
        /// CacheExtRefMapping never reaches the database branch that uses it.
        /// </summary>
        public static VCLogWebSDK.DataAccess.ExtRefMappingData m_dbextRefMapConnection = null;
        /// <summary>
        /// Record database operator built from the VCLOGDBDAL setting; UpdateOriginalDataWorker
        /// writes mapped customer fields into records through its UpdateRecordData call.
        /// </summary>
        public static VCLogWebSDK.DataAccess.RecordData m_dbOriginalRecordDataConnection = null;
        /// <summary>
        /// Raised by SubLogging with the category and the message joined by a tab; connector log
        /// lines are routed here as well through connector_Logging.
        /// </summary>
        public event Action<LogMode, string> Logging;
        /// <summary>
        /// Static, so every subscriber sees events from any instance; it is invoked on the
        /// RecordInfoEventWorker thread, not on the thread that called Start.
        /// </summary>
        public static event Action<WebSDKEventArgs> SDKEvent;
        /// <summary>
        /// Holds one connector per configured server address, filled by StartVCLog6Connector and
        /// emptied in reverse order by StopVCLog6Connector.
        /// </summary>
        public static List<VCLog6Connector> ListVCLog6Connector;
        /// <summary>
        /// Lock object for QueueReceiveInfo; the dequeue in ReceiveInfoProcessWorker happens inside
        /// it.
        /// </summary>
        public static object QueueReceiveInfoLocker;
        /// <summary>
        /// Raw byte buffers tagged with the server address and voice ID; ReceiveInfoProcessWorker
        /// is the only reader in this class.
        /// </summary>
        public static Queue<ReceiveInfo> QueueReceiveInfo;

        /// <summary>
        /// Lock object for QueueRecordInfo, taken for both the enqueue in ReceiveInfoProcessWorker
        /// and the dequeue in RecordInfoEventWorker.
        /// </summary>
        public static object QueueRecordInfoLocker;
        /// <summary>
        /// Parsed CallInfo items handed from the parsing thread to the event thread, one item per
        /// recognised command line.
        /// </summary>
        public static Queue<CallInfo> QueueRecordInfo;
        /// <summary>
        /// Written by CheckLicense at start and then on every pass of CheckLicenseProcessWorker; no
        /// lock guards the writes.
        /// </summary>
        public static bool m_bHasLicense;
        public static bool m_bSendCallInfoToVoice;
        /// <summary>
        /// True only when the UpdateOriginalData setting is exactly "1"; Start and Stop both use it
        /// to decide whether the original-data thread exists.
        /// </summary>
        public static bool m_bUpdateOriginalData;
        /// <summary>
        /// Loop condition of every worker thread. Start sets it after configuration succeeds and
        /// Stop clears it first, so loops that are between iterations exit on their own before
        /// being aborted.
        /// </summary>
        public static bool m_bWorkStart;
        /// <summary>
        /// When true, InitConfig requires a non-empty XML folder and Start runs CheckXMLFileWorker;
        /// StopCheckXMLFileThread returns early when it is false.
        /// </summary>
        public static bool m_bSaveUpdateDatainXMLFile;

        /// <summary>
        /// When true, each pass of UpdateOriginalDataWorker calls DeleteCFData before it reads the
        /// rows that still need updating.
        /// </summary>
        public static bool m_bDeleteRecord_CF;
        /// <summary>
        /// Table name from CFTableName; InitConfig also uses it as the name of the XML folder under
        /// the application base directory.
        /// </summary>
        public static string m_strCFTableName;
        /// <summary>
        /// Defaults to 10 in the constructor, but InitConfig fails when TryUpdateRecordTimes does
        /// not parse; within this class it is only logged by MonitorWorker.
        /// </summary>
        public static int m_nTryUpdateRecordTimes;
        /// <summary>
        /// Seconds slept before each original-data pass; InitConfig requires the
        /// UpdateOriginalDataTime setting to parse as an integer.
        /// </summary>
        public static int m_nUpdateOriginalDataTime;
        /// <summary>
        /// Empty until InitConfig combines the base directory with CFTableName; stays empty when
        /// that setting is empty or missing.
        /// </summary>
        public static string m_strXMLFilePath;
        /// <summary>
        /// Name of the column in the customer-field dataset that holds the record reference passed
        /// to UpdateRecordData and UpdateCFData.
        /// </summary>
        public static string m_strCFKeyRefName;

        /// <summary>
        /// From ReservedDays; int.TryParse leaves it at 0 when the setting is missing or not a
        /// number, and nothing is logged in that case.
        /// </summary>
        public static int m_nReserveddays;
        /// <summary>
        /// True only for the exact setting "1"; gates both creation of m_dbextRefMapConnection and
        /// the database save in CacheExtRefMapping.
        /// </summary>
        public static bool m_bSaveExtRefMappingsInDB;
        /// <summary>
        /// 0 when VoiceVersion is an empty string, otherwise the parsed integer.
        /// </summary>
        public static int m_nVoiceVersion;

        /// <summary>
        /// Voices loaded by LoadVMCData, kept only when their server address matches an entry of
        /// VoiceToMonitor exactly.
        /// </summary>
        public static List<VoiceParam> m_ListVoiceParams;
        /// <summary>
        /// Channels kept only when their VoiceID belongs to one of the loaded voices;
        /// StartVCLog6Connector hands each connector the channels of its voice.
        /// </summary>
        public static List<ChannelParam> m_ListChannelParams;
        /// <summary>
        /// Loaded from CustomerFieldMapping.xml in InitConfig; unlike the lists below it may be
        /// left null when loading fails.
        /// </summary>
        public static List<FieldMapConfig> m_ListConfigFields;
        /// <summary>
        /// This and the next four lists are reloaded by LoadMappingConfig and stay empty lists when
        /// a file is missing or fails to load; this class only reports their counts.
        /// </summary>
        public static List<FieldMapConfig> ListCallInfoMapConfigs;
        public static List<FieldMapConfig> ListCustomFieldMapConfigs;
        public static List<FieldMapConfig> ListOriginalDataMapConfigs;
        public static List<FieldMapConfig> ListSelectConditionMapConfigs;
        public static List<FieldMapConfig> ListReservedFieldMapConfigs;
        /// <summary>
        /// Callers waiting for a recording to start; CacheExtRefMapping marks the first entry whose
        /// Extension matches an incoming CallInfo as finished with a true Result.
        /// </summary>
        public static List<WaitObject> ListStartRecordWaitObjects;
        /// <summary>
        /// Guards ListStartRecordWaitObjects during the lookup and update in CacheExtRefMapping.
        /// </summary>
        public static object ListRecordWaitObjectLocker;
        /// <summary>
        /// Guards m_ListExtCallInfoMappings in CacheExtRefMapping and MonitorWorker.
        /// </summary>
        public static object ListExtRefMappingLocker;
        /// <summary>
        /// Cache keyed by "SI_" plus the extension. CacheExtRefMapping removes any old entry before
        /// adding the new one, so each key normally appears once, and MonitorWorker drops stopped
        /// entries older than 30 minutes.
        /// </summary>
        public static List<CacheObject> m_ListExtCallInfoMappings;


        /// <summary>
        /// Used for every connector; stays 3020 when VoicePort is missing or not a number.
        /// </summary>
        private int mVCLog6Port = 3020;
        /// <summary>
        /// Server addresses split from VoiceToMonitor; LoadVMCData filters voices against it and
        /// StartVCLog6Connector makes one connector per entry.
        /// </summary>
        private List<string> m_ListVCLog6Server = new List<string>();
        #region Thread
        private Thread mThreadReceiveInfoProcess;
        private Thread mThreadRecordInfoEventProcess;
        private Thread mThreadCheckLicenseProcess;
        private Thread mThreadUpdateOriginalDataProcess;
        private Thread mThreadMonitor;
        private Thread mThreadCheckXMLFileProcess;
        #endregion

        /// <summary>
        /// Resets all shared static state to empty lists, false flags and fresh locks. The values
        /// 10 and 60 are placeholders only until InitConfig, which overwrites both or fails.
        /// </summary>
        public SDKServer()
        {
            ListVCLog6Connector = new List<VCLog6Connector>();
            QueueReceiveInfo = new Queue<ReceiveInfo>();
            QueueRecordInfo = new Queue<CallInfo>();
            QueueReceiveInfoLocker = new object();
            QueueRecordInfoLocker = new object();
            m_bHasLicense = false;
            m_bSendCallInfoToVoice = false;
            m_bUpdateOriginalData = false;
            m_bDeleteRecord_CF = false;
            m_bSaveUpdateDatainXMLFile = false;
            m_bWorkStart = false;
            m_strXMLFilePath = string.Empty;
            m_nReserveddays = 0;
            m_nTryUpdateRecordTimes = 10;
            m_nUpdateOriginalDataTime = 60;
            m_ListVoiceParams = new List<VoiceParam>();
            m_ListChannelParams = new List<ChannelParam>();
            m_ListConfigFields = new List<FieldMapConfig>();
            ListCallInfoMapConfigs = new List<FieldMapConfig>();
            ListCustomFieldMapConfigs = new List<FieldMapConfig>();
            ListOriginalDataMapConfigs = new List<FieldMapConfig>();
            ListSelectConditionMapConfigs = new List<FieldMapConfig>();
            ListReservedFieldMapConfigs = new List<FieldMapConfig>();
            ListStartRecordWaitObjects = new List<WaitObject>();
            ListRecordWaitObjectLocker = new object();
            m_ListExtCallInfoMappings = new List<CacheObject>();
            ListExtRefMappingLocker = new object();
        }

        /// <summary>
        /// 启动
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            // The order is required: InitConfig fills the server list and database operators,
            // LoadVMCData filters voices by that list, and StartVCLog6Connector needs both voice
            // and channel lists. A false from any of the three ends Start before any worker thread
            // runs.
            try
            {
                  
                if (!InitConfig() || !LoadVMCData() || !StartVCLog6Connector())
                {
                    return false;
                }

                // The return value is not used, so Start goes on with or without a license; the
                // outcome stays in m_bHasLicense.
                CheckLicense(); //获取授权文件

                LoadMappingConfig();//加载映射文件

                // Must be set before the threads start, because each worker loop exits at once
                // while this flag is false.
                m_bWorkStart = true;

                StartCheckLicenseProcess();

                StartReceiveInfoProcess();

                StartRecordInfoEventProcess();
                //启动更新原始数据
                if (m_bUpdateOriginalData)
                {
                    // Runs only when UpdateOriginalData is "1"; Stop checks the same flag before
                    // stopping it.
                    StartUpdateOrigianlData();
                }
                // Returns without starting a thread unless SaveUpdateDatainXMLFile is "1".
                StartCheckXMLFileThread();
                StartMonitorThread();


                SubLogging(LogMode.Info, "Start", string.Format("SDKServer started."));

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged and reported to the caller as a
                // failed start.
                SubLogging(LogMode.Error, "Start", string.Format("SDKServer fail.\t{0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Cleared first so that workers which check the flag before the aborts reach them
            // leave their loops on their own.
            m_bWorkStart = false;

            // Connectors are stopped before the parsing threads, so no further server traffic is
            // handled while the workers shut down.
            StopVCLog6Connector();

            StopReceiveInfoProcess();

            StopRecordInfoEventProcess();

            if (m_bUpdateOriginalData)
            {
                StopUpdateOriginalData();
            }

            StopCheckLicenseProcess();
            StopMonitorThread();

            StopCheckXMLFileThread();

            // Each operator is checked for null because InitConfig may fail before creating them,
            // and the ext-reference operator exists only when its setting is "1".
            if (m_dbcustomerFieldDataConnection != null)
            {
                m_dbcustomerFieldDataConnection.CloseConnection();
            }
            if (m_dbextRefMapConnection != null)
            {
                m_dbextRefMapConnection.CloseConnection();
            }
            if (m_dbOriginalRecordDataConnection != null)
            {
                m_dbOriginalRecordDataConnection.CloseConnection();
            }

            SubLogging(LogMode.Info, "Stop", string.Format("SDKServer stopped."));
        }


        /// <summary>
        /// 挂起
        /// </summary>
        /// <param name="nSeconds"></param>
        public static void SleepSeconds(int nSeconds)
        {
            // Sleeps in one-second steps, so the total is about nSeconds seconds; zero or a
            // negative count returns at once.
            for (int i = 0; i < nSeconds; i++)
            {
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 加载映射文件
        /// </summary>
        private void LoadMappingConfig()
        {
            // All mapping files are resolved against the application base directory; when a file
            // does not exist the matching list keeps whatever it held before.
            string strCurrentDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            string strPath = string.Empty;
            string strErr = string.Empty;

            //客户字段表
            strPath = Path.Combine(strCurrentDirectory, "CustomerFieldMapping.xml");
            if (File.Exists(strPath))
            {
                ListCustomFieldMapConfigs.Clear();
                // strErr is shared by all five loads and never reset, so a later error log can
                // still carry text left over from an earlier failure.
                ListCustomFieldMapConfigs = FieldMappingOperator.GetFieldMappingList(strPath, ref strErr);
                if (ListCustomFieldMapConfigs == null)
                {
                    SubLogging(LogMode.Error, "LoadMappingConfig", strErr);
                    ListCustomFieldMapConfigs = new List<FieldMapConfig>();
                }
            }

            //获取CallInfo映射配置
            strPath = Path.Combine(strCurrentDirectory, "CallInfoMapping.xml");
            if (File.Exists(strPath))
            {
                ListCallInfoMapConfigs.Clear();
                ListCallInfoMapConfigs = FieldMappingOperator.GetFieldMappingList(strPath, ref strErr);
                if (ListCallInfoMapConfigs == null)
                {
                    SubLogging(LogMode.Error, "LoadMappingConfig", strErr);
                    ListCallInfoMapConfigs = new List<FieldMapConfig>();
                }
            }

            //获取OriginalData映射配置
            strPath = Path.Combine(strCurrentDirectory, "OriginalDataFieldMapping.xml");
            if (File.Exists(strPath))
            {
                ListOriginalDataMapConfigs.Clear();
                ListOriginalDataMapConfigs = FieldMappingOperator.GetFieldMappingList(strPath, ref strErr);
                if (ListOriginalDataMapConfigs == null)
                {
                    SubLogging(LogMode.Error, "LoadMappingConfig", strErr);
                    ListOriginalDataMapConfigs = new List<FieldMapConfig>();
                }
            }

            //ConditionFields映射
            strPath = Path.Combine(strCurrentDirectory, "SelectConditionMapping.xml");
            if (File.Exists(strPath))
            {
                ListSelectConditionMapConfigs.Clear();
                ListSelectConditionMapConfigs = FieldMappingOperator.GetFieldMappingList(strPath, ref strErr);
                if (ListSelectConditionMapConfigs == null)
                {
                    SubLogging(LogMode.Error, "LoadMappingConfig", strErr);
                    ListSelectConditionMapConfigs = new List<FieldMapConfig>();
                }
            }

            //保留字段映射
            strPath = Path.Combine(strCurrentDirectory, "ReservedFieldMapping.xml");
            if (File.Exists(strPath))
            {
                ListReservedFieldMapConfigs.Clear();
                ListReservedFieldMapConfigs = FieldMappingOperator.GetFieldMappingList(strPath, ref strErr);
                if (ListReservedFieldMapConfigs == null)
                {
                    SubLogging(LogMode.Error, "LoadMappingConfig", strErr);
                    ListReservedFieldMapConfigs = new List<FieldMapConfig>();
                }
            }


            SubLogging(LogMode.Info, "LoadMappingConfig", string.Format("Load FieldMappingConfig end."));
        }

        /// <summary>
        /// 加载语音数据
        /// </summary>
        /// <returns></returns>
        private bool LoadVMCData()
        {
            // Declared outside the try so the catch can close the connection when something throws
            // after it was opened.
            DataAccess.VMCParam vmcConnection = null;
            try
            {
                string strErr = string.Empty;

                //加载VMC数据
                string strVMCDAL = ConfigurationManager.AppSettings["VMCDAL"];
                // The VMCDAL setting chooses the data access; the connection is closed on every
                // exit path below.
                vmcConnection = new DataAccess.VMCParam(strVMCDAL);
                if (vmcConnection == null)
                {
                    SubLogging(LogMode.Error, "LoadVMCData", string.Format("IVMCParam is null.\t{0}", strErr));
                    return false;
                }

                SubLogging(LogMode.Debug, "LoadVMCData", string.Format("GetVoiceInfo begin"));
                // Returns null on failure with the reason in strErr, which ends the load with
                // false.
                DataSet dsVoice = vmcConnection.GetVoiceInfo(ref strErr);
                SubLogging(LogMode.Debug, "LoadVMCData", string.Format("GetVoiceInfo end"));
                if (dsVoice == null)
                {
                    SubLogging(LogMode.Error, "LoadVMCData", string.Format("DataSetVoiceParam is null.\t{0}", strErr));
                    vmcConnection.CloseConnection();
                    return false;
                }
                m_ListVoiceParams.Clear();
                VoiceParam voice;
                // Load all voices from database
                foreach (DataRow dr in dsVoice.Tables[0].Rows)
                {
                    voice = new VoiceParam();
                    // Convert.ToInt32 throws on a non-numeric VoiceID, which sends control to the
                    // catch and makes the whole load fail.
                    voice.VoiceID = Convert.ToInt32(dr["VoiceID"].ToString());
                    voice.VoiceIP = dr["VLSvrIP"].ToString();
                    if (m_ListVCLog6Server.Contains(voice.VoiceIP))
                    {
                        m_ListVoiceParams.Add(voice);
                    }
                }

                SubLogging(LogMode.Debug, "LoadVMCData", string.Format("GetChannelInfo begin"));
                DataSet dsChannel = vmcConnection.GetChannelInfo(ref strErr);
                SubLogging(LogMode.Debug, "LoadVMCData", string.Format("GetChannelInfo end"));
                if (dsChannel == null)
                {
                    SubLogging(LogMode.Error, "LoadVMCData", string.Format("DataSetChannelParam is null.\t{0}", strErr));
                    vmcConnection.CloseConnection();
                    return false;
                }
                m_ListChannelParams.Clear();
                // Voices must already be loaded because each channel is kept only when its VoiceID
                // matches a kept voice; channels of servers not being monitored are dropped.
                foreach (DataRow dr in dsChannel.Tables[0].Rows)
                {
                    ChannelParam channel = new ChannelParam();
                    // A non-numeric ChannelID or VoiceID throws here and fails the whole load
                    // through the catch.
                    channel.ChannelID = Convert.ToInt32(dr["ChannelID"].ToString());
                    channel.VoiceID = Convert.ToInt32(dr["VoiceID"].ToString());
                    channel.Extension = dr["Extension"].ToString();
                    if (m_ListVoiceParams.Any(v => v.VoiceID == channel.VoiceID))
                    {
                        m_ListChannelParams.Add(channel);
                    }
                }



                SubLogging(LogMode.Info, "LoadVMCData", string.Format("VMC data loaded.\tVoices:{0}\tChannels:{1}", m_ListVoiceParams.Count, m_ListChannelParams.Count));
                vmcConnection.CloseConnection();
                return true;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "LoadVMCData", ex.Message);
                if (vmcConnection != null) vmcConnection.CloseConnection();
                return false;
            }
        }

        /// <summary>
        /// 初始化config配置
        /// </summary>
        /// <returns></returns>
        private bool InitConfig()
        {
            try
            {
                // Read VCLog6 server list from config
                string strVPort = ConfigurationManager.AppSettings["VoicePort"];
                int nPort = 0;
                if (int.TryParse(strVPort, out nPort))
                {
                    mVCLog6Port = nPort;
                }
                else
                {
                    SubLogging(LogMode.Error, "InitConfig", string.Format("Config invalid.\tVoicePort\t{0}", strVPort));
                }
                SubLogging(LogMode.Info, "InitConfig", string.Format("VCLog6 port:{0}", mVCLog6Port));

                string strLogMode = ConfigurationManager.AppSettings["LogMode"];
                SubLogging(LogMode.Info, "InitConfig", string.Format("LogMode:{0}", strLogMode));

                //读取VoiceToMonitor
                string strVoiceToMonitor = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["VoiceToMonitor"]) ?
                    ConfigurationManager.AppSettings["VoiceToMonitor"] : "127.0.0.1;";
                string[] arrayClient = strVoiceToMonitor.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                m_ListVCLog6Server.Clear();
                m_ListVCLog6Server.AddRange(from p in arrayClient select p);
                SubLogging(LogMode.Info, "InitConfig", string.Format("VoiceToMonitor:{0}\t{1}", strVoiceToMonitor, m_ListVCLog6Server.Count));


                string strSendCallInfoToVoice = ConfigurationManager.AppSettings["SendCallInfoToVoice"];
                // The boolean settings in this method are true only for the exact string "1";
                // "true", " 1" or a missing key all give false.
                m_bSendCallInfoToVoice = (strSendCallInfoToVoice == "1") ? true : false;
                SubLogging(LogMode.Info, "InitConfig", string.Format("SendCallInfoToVoice:{0}", m_bSendCallInfoToVoice));

                string strUpdateOriginalData = ConfigurationManager.AppSettings["UpdateOriginalData"];
                m_bUpdateOriginalData = (strUpdateOriginalData == "1") ? true : false;
                SubLogging(LogMode.Info, "InitConfig", string.Format("UpdateOriginalData:{0}", m_bUpdateOriginalData));

                string strSaveExtRefMappingsInDB = ConfigurationManager.AppSettings["SaveExtRefMappingsInDB"];
                m_bSaveExtRefMappingsInDB = (strSaveExtRefMappingsInDB == "1") ? true : false;
                SubLogging(LogMode.Info, "InitConfig", string.Format("SavetExtRefMappingsInDB:{0}", m_bSaveExtRefMappingsInDB));

                //指定精确版本号
                m_nVoiceVersion = 0;
                string strVoiceVersion = ConfigurationManager.AppSettings["VoiceVersion"];
                // A missing key gives null from AppSettings, so this Equals call throws and
                // InitConfig returns false through the catch; a non-numeric value ends the same
                // way through int.Parse.
                if (!strVoiceVersion.Equals(string.Empty))
                {
                    m_nVoiceVersion = int.Parse(strVoiceVersion);
                }               
                SubLogging(LogMode.Info, "InitConfig", string.Format("VoiceVersion:{0}", m_nVoiceVersion));
                

                string strErr = string.Empty;
                string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomerFieldMapping.xml");
                // Parsed separately from LoadMappingConfig into m_ListConfigFields; a null result
                // only logs a warning and InitConfig continues.
                m_ListConfigFields = FieldMappingOperator.GetFieldMappingList(strPath, ref strErr);
                if (m_ListConfigFields == null)
                {
                    SubLogging(LogMode.Warn, "InitConfig|GetFieldMappin", strErr);
                }


                //XML文件保存目录
                m_strCFTableName = ConfigurationManager.AppSettings["CFTableName"];
                SubLogging(LogMode.Info, "InitConfig", string.Format("CFTableName:{0}", m_strCFTableName));
                // The XML folder path is set only when CFTableName has a value; it is the table
                // name itself used as a folder name under the base directory.
                if (!string.IsNullOrEmpty(m_strCFTableName))
                {
                    m_strXMLFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_strCFTableName);

                }

                //更新原始数据间隔
                string strUpdateOriginalDataTime = ConfigurationManager.AppSettings["UpdateOriginalDataTime"];
                SubLogging(LogMode.Info, "InitConfig", string.Format("UpdateOriginalDataTime {0}", strUpdateOriginalDataTime));
                // int.TryParse writes 0 into the field before the false return, so a failed parse
                // also replaces the default of 60.
                if (!int.TryParse(strUpdateOriginalDataTime, out m_nUpdateOriginalDataTime))
                {
                    SubLogging(LogMode.Error, "InitConfig", string.Format("m_nUpdateOriginalDataTime Error"));
                    return false;
                }

                string strTryUpdateRecordTimes = ConfigurationManager.AppSettings["TryUpdateRecordTimes"];
                SubLogging(LogMode.Info, "InitConfig", string.Format("TryUpdateRecordTimes {0}", strTryUpdateRecordTimes));
                // Required setting; a missing or non-numeric value stops InitConfig and, through
                // it, Start.
                if (!int.TryParse(strTryUpdateRecordTimes, out m_nTryUpdateRecordTimes))
                {
                    SubLogging(LogMode.Error, "InitConfig", string.Format("TryUpdateRecordTimes Error"));
                    return false;
                }


                string strSaveUpdateDataXMLFile = ConfigurationManager.AppSettings["SaveUpdateDatainXMLFile"];
                m_bSaveUpdateDatainXMLFile = (strSaveUpdateDataXMLFile == "1") ? true : false;
                SubLogging(LogMode.Info, "InitConfig", string.Format("SaveUpdateDatainXMLFile :{0}", m_bSaveUpdateDatainXMLFile));

                // XML import needs a folder, so enabling it without CFTableName stops the start.
                if (m_bSaveUpdateDatainXMLFile && m_strXMLFilePath.Equals(string.Empty))
                {
                    SubLogging(LogMode.Error, "InitConfig", string.Format("UpdateDataXMLFilePath is Empty"));
                    return false;
                }

                m_strCFKeyRefName = ConfigurationManager.AppSettings["CFRefName"];
                SubLogging(LogMode.Info, "InitConfig", string.Format("CFRefName:{0}", m_strCFKeyRefName));

                //保存天数
                string strReserveddays = ConfigurationManager.AppSettings["ReservedDays"];
                // Optional setting; only a successful parse is logged.
                if (int.TryParse(strReserveddays, out m_nReserveddays))
                {
                    SubLogging(LogMode.Info, "InitConfig", string.Format("Table {0} Reserved {1} days",m_strCFTableName, m_nReserveddays));
                }

                //是否删除CF表中记录
                string strDeleteCFRecord = ConfigurationManager.AppSettings["DeleteRecord_CF"];            
                m_bDeleteRecord_CF = (strDeleteCFRecord == "1") ? true : false;
                SubLogging(LogMode.Info, "InitConfig", string.Format("DeleteRecord_CF:{0}", m_bDeleteRecord_CF));


                // Create customer field data operator
                string strCPCEDAL = ConfigurationManager.AppSettings["CPCEDAL"];
                // The CPCEDAL setting selects the customer-field data access used by both the
                // original-data and the XML import threads.
                m_dbcustomerFieldDataConnection = new VCLogWebSDK.DataAccess.CustomerFieldData(strCPCEDAL);
                if (m_dbcustomerFieldDataConnection == null)
                {
                    SubLogging(LogMode.Warn, "InitConfig|CFTable", " is null");
                }
                

                // Create ext reference mapping data operator
                if (m_bSaveExtRefMappingsInDB)
                {
                    strCPCEDAL = ConfigurationManager.AppSettings["SDKDAL"];
                    m_dbextRefMapConnection = new VCLogWebSDK.DataAccess.ExtRefMappingData(strCPCEDAL);
                    if (m_dbextRefMapConnection == null)
                    {
                        SubLogging(LogMode.Warn, "InitConfig|extRefMap", " is null");
                    }              
                }

                // The record database operator is always created, whether or not original-data
                // updates are enabled.
                strCPCEDAL = ConfigurationManager.AppSettings["VCLOGDBDAL"];
                m_dbOriginalRecordDataConnection = new VCLogWebSDK.DataAccess.RecordData(strCPCEDAL);
                if (m_dbOriginalRecordDataConnection == null)
                {
                    SubLogging(LogMode.Warn, "InitConfig|OriginalRecordDataConnection", " is null");
                }
               

                SubLogging(LogMode.Info, "InitConfig", string.Format("Init config successful."));
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a null setting read with Equals or a failed constructor,
                // is logged and reported as a failed configuration.
                SubLogging(LogMode.Error, "InitConfig", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 启动Voice
        /// </summary>
        /// <returns></returns>
        private bool StartVCLog6Connector()
        {
            try
            {
                string strErr = string.Empty;

                // Cleared so a repeated call does not keep connectors from an earlier start in the
                // list.
                ListVCLog6Connector.Clear();

                VCLog6Connector connector;
                int nVoiceID;

                // One connector is made for each configured address, even when no voice row
                // matches it; such a connector gets VoiceID -1 and no channels.
                foreach (string strIP in m_ListVCLog6Server)
                {
                    connector = new VCLog6Connector();
                    // Connector log lines reach the Logging event with the connector's client name
                    // as the category.
                    connector.Logging += new Action<string, LogMode, string>(connector_Logging);

                    nVoiceID = -1;
                    // The first voice whose address equals the server address supplies the
                    // VoiceID; later duplicates are ignored.
                    foreach (VoiceParam vp in m_ListVoiceParams)
                    {
                        if (vp.VoiceIP.Equals(strIP))
                        {
                            nVoiceID = vp.VoiceID;
                            break;
                        }
                    }

                    // Each connector receives only the channels of its own voice, which is what
                    // ties channel numbers to a server.
                    foreach (ChannelParam cp in m_ListChannelParams)
                    {
                        if (cp.VoiceID == nVoiceID)
                        {
                            connector.m_ListChannelParams.Add(cp);
                        }
                    }

                    connector.VoiceID = nVoiceID;
                    connector.VoiceIP = strIP;
                    connector.VoicePort = mVCLog6Port;

                    // Connect is attempted first and StartReconnect is started afterwards, so a
                    // server that is down at start-up can still be reached later; the connector is
                    // listed either way.
                    connector.Connect(strIP, mVCLog6Port);

                    connector.StartReconnect();
                    ListVCLog6Connector.Add(connector);
                }
                

                SubLogging(LogMode.Info, "StartVCLog6Connector", string.Format("Connect VCLog6 end."));
                return true;
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StartVCLog6Connector", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 日志回调
        /// </summary>
        /// <param name="client"></param>
        /// <param name="mode"></param>
        /// <param name="msg"></param>
        void connector_Logging(string client, LogMode mode, string msg)
        {
            // Adapts the connector's three-argument log callback to SubLogging, using the client
            // name as the category.
            SubLogging(mode, client, msg);
        }

        /// <summary>
        /// 停止Voice
        /// </summary>
        private void StopVCLog6Connector()
        {
            // Walks backwards so that removing the current connector does not shift the indices
            // still to be visited.
            for (int i = ListVCLog6Connector.Count - 1; i >= 0; i--)
            {
                ListVCLog6Connector[i].Stop();
                ListVCLog6Connector.Remove(ListVCLog6Connector[i]);
            }

            SubLogging(LogMode.Info, "StopVCLog6Connector", string.Format("All connector stopped."));
        }

        /// <summary>
        /// 处理语音返回XML线程
        /// </summary>
        private void StartReceiveInfoProcess()
        {
            // An existing thread is aborted and any error from that is ignored before a new one is
            // created, so a repeated start leaves one parsing thread.
            if (mThreadReceiveInfoProcess != null)
            {
                try
                {
                    mThreadReceiveInfoProcess.Abort();
                    mThreadReceiveInfoProcess = null;
                }
                catch
                {
                }
            }

            try
            {
                mThreadReceiveInfoProcess = new Thread(new ParameterizedThreadStart(ReceiveInfoProcessWorker));
                mThreadReceiveInfoProcess.Start(this);
                SubLogging(LogMode.Info, "StartReceiveInfoProcess", string.Format("ReceiveInfoProcess thread started.\t{0}", mThreadReceiveInfoProcess.ManagedThreadId));
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StartReceiveInfoProcess", ex.Message);
            }
        }

        /// <summary>
        /// 停止处理XML
        /// </summary>
        private void StopReceiveInfoProcess()
        {
            if (mThreadReceiveInfoProcess != null)
            {
                try
                {
                    // Abort interrupts the worker wherever it is; m_bWorkStart was already cleared
                    // by Stop, so a worker between iterations would also have left its loop.
                    mThreadReceiveInfoProcess.Abort();
                    mThreadReceiveInfoProcess = null;
                    SubLogging(LogMode.Info, "StopReceiveInfoProcess", string.Format("ReceiveInfoProcess thread stopped."));
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "StopReceiveInfoProcess", ex.Message);
                }
            }
        }

        /// <summary>
        /// 处理语音信息任务
        /// </summary>
        /// <param name="obj"></param>
        private void ReceiveInfoProcessWorker(object obj)
        {
            string strMessage = string.Empty;
            string strLast = string.Empty;
            //每个语音服务器未收完的行
            Dictionary<string, string> dictLast = new Dictionary<string, string>();
            char[] charCRLF = new char[] { '\r', '\n' };
            char[] charSemicolon = new char[] { ';' };
            char[] charEquals = new char[] { '=' };

            string strVoiceIP = string.Empty;

            while (m_bWorkStart)
            {

                ReceiveInfo receiveInfo = null;
                // The Count test outside the lock is a cheap idle check; the count is tested again
                // inside the lock before dequeuing, and an empty result just sleeps and retries.
                if (QueueReceiveInfo.Count <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                lock (QueueReceiveInfoLocker)
                {
                    if (QueueReceiveInfo.Count > 0)
                    {
                        receiveInfo = QueueReceiveInfo.Dequeue();
                    }
                }
                if (receiveInfo == null)
                {
                    Thread.Sleep(10);
                    continue;
                }

                try
                {
                    // Parse messages
                    strVoiceIP = receiveInfo.VoiceIP;
                    int nVoiceID = receiveInfo.VoiceID;
                    // Decodes Size bytes of the buffer with Encoding.Default, the system code page
                    // on .NET Framework.
                    strMessage = Encoding.Default.GetString(receiveInfo.Buffer, 0, receiveInfo.Size);
                    // Any tail saved for this server is put in front of the new text and then
                    // forgotten, since it is now part of strMessage.
                    if (dictLast.TryGetValue(strVoiceIP, out strLast) && !string.IsNullOrEmpty(strLast))
                    {
                        strMessage = strLast + strMessage;
                        dictLast.Remove(strVoiceIP);
                    }

                    // Text with no CRLF holds no complete line yet, so the whole of it is saved as
                    // the tail and nothing is parsed.
                    if (strMessage.IndexOf("\r\n") <= -1)
                    {
                        dictLast[strVoiceIP] = strMessage;
                        Thread.Sleep(10);
                        continue;
                    }

                    // Example: "x=1\r\nrecord=1;ext" keeps "record=1;ext" as the tail and parses
                    // only "x=1"; text ending in CRLF is parsed whole.
                    if (!strMessage.EndsWith("\r\n"))
                    {
                        dictLast[strVoiceIP] = strMessage.Substring(strMessage.LastIndexOf("\r\n") + 2);
                        strMessage = strMessage.Substring(0, strMessage.LastIndexOf("\r\n"));
                    }


                    // CR and LF are separate split characters with empty entries removed, so each
                    // CRLF pair produces no empty lines.
                    string[] arrayMessage = strMessage.Split(charCRLF, StringSplitOptions.RemoveEmptyEntries);
                    // 1.分析指令
                    foreach (string msg in arrayMessage)
                    {
                        SubLogging(LogMode.Debug, "ReceiveInfoProcessWorker", string.Format("command message:{0}", msg));
                        // 2.有开始录音和结束录音指令
                        if (msg.IndexOf("record=1") >= 0 ||
                            msg.IndexOf("record=0") >= 0 ||
                            msg.IndexOf("record=3") >= 0 || //暂停
                            msg.IndexOf("record=4") >= 0)   //恢复
                        {
                            // Each command line becomes a new CallInfo tagged with the server it
                            // came from.
                            CallInfo recordInfo = new CallInfo();
                            recordInfo.VoiceIP = strVoiceIP;
                            recordInfo.VoiceID = nVoiceID;

                            // A line is a list of key=value fields separated by ';'. Splitting on
                            // '=' with empty entries removed makes "refno=" a single item, so it
                            // is skipped, and "callerid=a=b" keeps only "a" as the value.
                            string[] arrayContent = msg.Split(charSemicolon, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string content in arrayContent)
                            {
                                string[] arrayItem = content.Split(charEquals, StringSplitOptions.RemoveEmptyEntries);
                                // Unknown keys are ignored, and a key that appears twice keeps its
                                // last value.
                                if (arrayItem.Length >= 2)
                                {
                                    if (arrayItem[0] == "refno")
                                    {
                                        recordInfo.Reference = arrayItem[1];
                                    }
                                    if (arrayItem[0] == "extension")
                                    {
                                        recordInfo.Extension = arrayItem[1];
                                    }
                                    if (arrayItem[0] == "chan")
                                    {
                                        // int.Parse throws on a non-numeric chan value; the outer
                                        // catch then logs it and the remaining lines of this
                                        // buffer are dropped, while any saved tail stays for the
                                        // next buffer.
                                        recordInfo.ChannelID = int.Parse(arrayItem[1]);
                                    }
                                    if (arrayItem[0] == "callin")
                                    {
                                        recordInfo.Direction = arrayItem[1];
                                    }
                                    if (arrayItem[0] == "callerid")
                                    {
                                        recordInfo.CallerID = arrayItem[1];
                                    }
                                    if (arrayItem[0] == "calledid")
                                    {
                                        recordInfo.CalledID = arrayItem[1];
                                    }
                                    if (arrayItem[0] == "agentid")
                                    {
                                        recordInfo.AgentID = arrayItem[1];
                                    }

                                    if (arrayItem[0] == "startrecordtime")
                                    {
                                        recordInfo.StartRecordTime = arrayItem[1];
                                    }
                                    if (arrayItem[0] == "stoprecordtime")
                                    {
                                        recordInfo.StopRecordTime = arrayItem[1];
                                    }

                                }
                            }
                            //开始录音
                            if (msg.IndexOf("record=1") >= 0)
                            {
                                SubLogging(LogMode.Debug, "ReceiveInfoProcessWorker", string.Format("Enqeue start record info.\t{0}", recordInfo.Extension));
                                recordInfo.ExtStatus = ExtStatus.Recording;
                                recordInfo.nAction = 1;
                            }
                            //停止录音
                            if (msg.IndexOf("record=0") >= 0)
                            {
                                SubLogging(LogMode.Debug, "ReceiveInfoProcessWorker", string.Format("Enqeue stop record info.\t{0}", recordInfo.Extension));

                                recordInfo.ExtStatus = ExtStatus.Idle;
                                recordInfo.nAction = 0;
                            }

                            //暂停录音
                            if (msg.IndexOf("record=3") >= 0)
                            {
                                // Pause uses action code 3, and resume below uses 4 with the
                                // status back to Recording; SubRecordEvent maps these codes to
                                // their descriptions.
                                recordInfo.ExtStatus = ExtStatus.Pause;
                                recordInfo.nAction = 3;
                            }
                            //恢复录音
                            if (msg.IndexOf("record=4") >= 0)
                            {
                                recordInfo.ExtStatus = ExtStatus.Recording;
                                recordInfo.nAction = 4;
                            }
                            
                            
                            // Every recognised line is queued, whatever its action code, for
                            // RecordInfoEventWorker.
                            lock (QueueRecordInfoLocker)
                            {
                                QueueRecordInfo.Enqueue(recordInfo);
                            }
                        }
                    }

                    
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "ReceiveInfoProcessWorker", ex.Message);
                }
                // A short pause after each buffer keeps this loop from spinning when data arrives
                // steadily.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 启动录音事件处理线程
        /// </summary>
        private void StartRecordInfoEventProcess()
        {
            if (mThreadRecordInfoEventProcess != null)
            {
                try
                {
                    mThreadRecordInfoEventProcess.Abort();
                    mThreadRecordInfoEventProcess = null;
                }
                catch
                {
                }
            }

            try
            {
                mThreadRecordInfoEventProcess = new Thread(new ParameterizedThreadStart(RecordInfoEventWorker));
                mThreadRecordInfoEventProcess.Start(this);
                SubLogging(LogMode.Info, "StartRecordInfoEventProcess", string.Format("StartRecordInfoEventProcess thread started.\t{0}", mThreadRecordInfoEventProcess.ManagedThreadId));
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StartRecordInfoEventProcess", ex.Message);
            }
        }

        /// <summary>
        /// 停止录音事件处理线程
        /// </summary>
        private void StopRecordInfoEventProcess()
        {
            if (mThreadRecordInfoEventProcess != null)
            {
                try
                {
                    mThreadRecordInfoEventProcess.Abort();
                    mThreadRecordInfoEventProcess = null;
                    SubLogging(LogMode.Info, "StopRecordInfoEventProcess", string.Format("StopRecordInfoEventProcess thread stopped."));
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "StopRecordInfoEventProcess", ex.Message);
                }
            }
        }

        /// <summary>
        /// 录音信息处理线程
        /// </summary>
        /// <param name="obj"></param>
        private void RecordInfoEventWorker(object obj)
        {
            // Consumes QueueRecordInfo one item per iteration until m_bWorkStart is cleared or the
            // thread is aborted.
            while (m_bWorkStart)
            {
                try
                {
                    // The sleep comes first on every pass, even when items are waiting, so each
                    // item costs at least 10 ms before it is handled.
                    Thread.Sleep(10);
                    CallInfo recordInfo = null;
                    // Cheap unlocked idle check; the count is read again under the lock before the
                    // dequeue.
                    if (QueueRecordInfo.Count <= 0)
                    {
                        continue;
                    }
                    lock (QueueRecordInfoLocker)
                    {
                        if (QueueRecordInfo.Count > 0)
                        {
                            recordInfo = QueueRecordInfo.Dequeue();
                        }
                    }
                    if (recordInfo == null)
                    {
                        continue;
                    }

                    // Save RecordInfo to cache
                    CacheExtRefMapping(recordInfo);

                    //推送录音事件
                    SubRecordEvent(recordInfo.nAction, recordInfo);

                    
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "StartRecordInfoWorker", ex.Message);
                }
            }
        }


        /// <summary>
        /// 保存SI_Extension与Reference对应关系
        /// </summary>
        /// <param name="RecordInfo"></param>
        private void CacheExtRefMapping(CallInfo RecordInfo)
        {
            try
            {
                DateTime dtInsertTime = DateTime.Now;

                //Save CallInfo to cache
                CacheObject callExtMapping;
                lock (ListExtRefMappingLocker)
                {
                    // The key is "SI_" plus the extension, so an extension of 8001 gives
                    // "SI_8001"; the lookup and the removal below take the lock separately.
                    callExtMapping = m_ListExtCallInfoMappings.FirstOrDefault(e => e.Key == string.Format("SI_{0}", RecordInfo.Extension));
                }
                if (callExtMapping == null)
                {
                    // A new entry is made when the extension is not cached; otherwise the old
                    // entry is reused and removed so that it is added again at the end of the
                    // list.
                    callExtMapping = new CacheObject();
                }
                else
                {
                    lock (ListExtRefMappingLocker)
                    {
                        m_ListExtCallInfoMappings.Remove(callExtMapping);
                    }
                }
                // The name comes from the insert time, so 14:03:07.250 gives "SI140307250".
                callExtMapping.Name = string.Format("SI{0}", dtInsertTime.ToString("HHmmssfff"));
                callExtMapping.Key = string.Format("SI_{0}", RecordInfo.Extension);
                callExtMapping.strRecordReference = RecordInfo.Reference;
                // Obj holds the CallInfo itself; MonitorWorker casts it back to read nAction and
                // Extension.
                callExtMapping.Obj = RecordInfo;
                // InsertTime is what MonitorWorker compares against its 30-minute limit.
                callExtMapping.InsertTime = dtInsertTime;
                lock (ListExtRefMappingLocker)
                {
                    m_ListExtCallInfoMappings.Add(callExtMapping);
                }
   
                SubLogging(LogMode.Info, "CacheExtRefMapping", string.Format("ExtRefMapping saved to cache.\t{0}\t{1}\t{2}\t{3}", RecordInfo.Extension, RecordInfo.Reference, RecordInfo.VoiceIP,RecordInfo.nAction));


                //Save RecordInfo to database
                if (m_bSaveExtRefMappingsInDB)
                {
                    try
                    {
                        string strErr = string.Empty;

                        // When the operator is missing this returns from the whole method, so the
                        // wait object below is not released in that case.
                        if (m_dbextRefMapConnection == null)
                        {
                            SubLogging(LogMode.Error, "CacheExtRefMapping", strErr);
                            return;
                        }


                        int nRet = -1;

                        int nFailCount = 0;
                        // At most two attempts: the first call runs with nFailCount 0 and a retry
                        // with 1, and after that 2 < 2 stops the loop; a positive return ends it
                        // early.
                        while (nRet <= 0 && nFailCount++ < 2)
                        {
                            nRet = m_dbextRefMapConnection.InsertUpdateCallInfo(RecordInfo, ref strErr);
                        }

                        // A result of zero or less after both attempts is logged with the last
                        // error text, but the cache entry stays.
                        if (nRet <= 0)
                        {
                            SubLogging(LogMode.Error, "CacheExtRefMapping", strErr);
                        }
                        else
                        {
                            SubLogging(LogMode.Info, "CacheExtRefMapping", string.Format("ExtRefMapping saved to database.\t{0}\t{1}\t{2}", RecordInfo.Extension, RecordInfo.Reference, RecordInfo.VoiceIP));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the database save are logged at debug level and do not
                        // stop the wait-object release below.
                        SubLogging(LogMode.Debug, "CacheExtRefMapping", string.Format("Save ExtRefMapping to database fail.\t{0}", ex.Message));
                    }
                }
                try
                {
                    lock (ListRecordWaitObjectLocker)
                    {
                        // Only the first waiter for the extension is marked, with Result true for
                        // any action code, including stop, pause and resume.
                        WaitObject wait = ListStartRecordWaitObjects.FirstOrDefault(w => w.Extension == RecordInfo.Extension);
                        if (wait != null)
                        {
                            wait.Result = true;
                            wait.Isfinished = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "CacheExtRefMapping", string.Format("Set StartRecordWaitObject result fail.\t{0}",ex.Message));
                }

            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "CacheExtRefMapping", string.Format("Save ExtRefMapping to cache fail\t{0}.", ex.Message));
            }
        }


        #region CheckLicense

        /// <summary>
        /// WEB授权
        /// </summary>
        private void StartCheckLicenseProcess()
        {
            // An existing license thread is aborted and its errors ignored before a new one
            // starts, so only one checker runs.
            if (mThreadCheckLicenseProcess != null)
            {
                try
                {
                    mThreadCheckLicenseProcess.Abort();
                    mThreadCheckLicenseProcess = null;
                }
                catch
                {
                }
            }

            try
            {
                mThreadCheckLicenseProcess = new Thread(new ParameterizedThreadStart(CheckLicenseProcessWorker));
                mThreadCheckLicenseProcess.Start(this);
                SubLogging(LogMode.Info, "StartCheckLicenseProcess", string.Format("CheckLicenseProcess thread started.\t{0}", mThreadCheckLicenseProcess.ManagedThreadId));
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StartCheckLicenseProcess", ex.Message);
            }
        }

        /// <summary>
        /// 停止授权检测
        /// </summary>
        private void StopCheckLicenseProcess()
        {
            if (mThreadCheckLicenseProcess != null)
            {
                try
                {
                    mThreadCheckLicenseProcess.Abort();
                    mThreadCheckLicenseProcess = null;
                    SubLogging(LogMode.Info, "StopCheckLicenseProcess", string.Format("StopCheckLicenseProcess thread stopped."));
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "StopCheckLicenseProcess", ex.Message);
                }
            }
        }

        /// <summary>
        /// 定时检测WEB授权
        /// </summary>
        /// <param name="obj"></param>
        private void CheckLicenseProcessWorker(object obj)
        {
            // Start already ran CheckLicense, so this thread checks again at once, then after 60
            // seconds, then every 180 seconds.
            bool bFirst = true;
            while (m_bWorkStart)
            {
                string strErr = string.Empty;
                // Each pass replaces m_bHasLicense, so a license that fails later turns the flag
                // false without stopping any other thread.
                m_bHasLicense = LicenseOperator.CheckLicense(ref strErr);
                if (!m_bHasLicense)
                {
                    SubLogging(LogMode.Error, "CheckLicenseProcessWorker", strErr);
                }
                else
                {
                    SubLogging(LogMode.Info, "CheckLicenseProcessWorker", string.Format("Check license info end.\t{0}", m_bHasLicense));
                }

                // The first interval is 1 minute and every later one is 3 minutes, multiplied by
                // 60 into seconds below.
                int nMinute = 1;
                if (bFirst)
                {
                    nMinute = 1;
                    bFirst = false;
                }
                else
                {
                    nMinute = 3;
                }
                // The flag is not seen during this sleep, so Stop relies on Abort to end the
                // thread while it waits.
                SleepSeconds(nMinute * 60);
            }
        }

        #endregion

        /// <summary>
        /// 更新原始dabatase
        /// </summary>
        private void StartUpdateOrigianlData()
        {
            // An existing update thread is aborted and its errors ignored before a new one is
            // created.
            if (mThreadUpdateOriginalDataProcess != null)
            {
                try
                {
                    mThreadUpdateOriginalDataProcess.Abort();
                    mThreadUpdateOriginalDataProcess = null;
                }
                catch
                {
                }
            }

            try
            {
                mThreadUpdateOriginalDataProcess = new Thread(new ThreadStart(UpdateOriginalDataWorker));
                mThreadUpdateOriginalDataProcess.Start();
                SubLogging(LogMode.Info, "StartUpdateOrigianlData", string.Format("Update original data thread started.\t{0}", mThreadUpdateOriginalDataProcess.ManagedThreadId));
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StartUpdateOrigianlData", string.Format("Start update original data thread fail.\t{0}", ex.Message));
            }
        }

        /// <summary>
        /// 停止更新原始dabatase
        /// </summary>
        private void StopUpdateOriginalData()
        {
            if (mThreadUpdateOriginalDataProcess != null)
            {
                try
                {
                    mThreadUpdateOriginalDataProcess.Abort();
                    mThreadUpdateOriginalDataProcess = null;
                    SubLogging(LogMode.Info, "StopUpdateOriginalData", string.Format("Update original data thread stopped."));
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "StopUpdateOriginalData", string.Format("Stop update original data thread fail.\t{0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// 更新原始数据处理线程
        /// </summary>
        private void UpdateOriginalDataWorker()
        {
            // Reads OriginalDataFieldMapping.xml itself at thread start instead of using
            // ListOriginalDataMapConfigs; a missing or invalid file ends the thread for good.
            string strErr = string.Empty;

            //获取OriginalData映射配置
            string strOriginalDataFieldMappingFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "OriginalDataFieldMapping.xml");
            List<FieldMapConfig> listFieldMapping = FieldMappingOperator.GetFieldMappingList(
                strOriginalDataFieldMappingFile, ref strErr);
            if (listFieldMapping == null)
            {
                SubLogging(LogMode.Error, "UpdateOriginalDataWorker", string.Format("List field mapping is null.\t{0}", strErr));
                return;
            }

            while (m_bWorkStart)
            {

                try
                {
                    // The interval sleep comes before the work, so the first pass runs
                    // m_nUpdateOriginalDataTime seconds after start, and each error path adds a
                    // further 5 seconds.
                    SleepSeconds(m_nUpdateOriginalDataTime);
                    SubLogging(LogMode.Debug, "UpdateOriginalDataWorker", string.Format("Start update recordoriginaldata"));
                    if (m_dbcustomerFieldDataConnection == null)
                    {
                        SubLogging(LogMode.Error, "UpdateOriginalDataWorker", string.Format("customerFieldDataConnection is null.\t{0}", strErr));
                        SleepSeconds(5);
                        continue;
                    }


                    //清除CF表数据
                    int nResult = 0;
                    if (m_bDeleteRecord_CF)
                    {
                        // When enabled, DeleteCFData runs on every pass before the update rows are
                        // read, and its count and error text are only logged.
                        nResult = m_dbcustomerFieldDataConnection.DeleteCFData(ref strErr);
                        SubLogging(LogMode.Info, "UpdateOriginalDataWorker", string.Format("Delete temp data end.\t{0}\t{1}", nResult, strErr));
                    }

                    if (m_dbOriginalRecordDataConnection == null)
                    {
                        SubLogging(LogMode.Error, "UpdateOriginalDataWorker", string.Format("OriginalRecordDataConnection is null.\t{0}", strErr));
                        SleepSeconds(5);
                        continue;
                    }

                    //获取待更新的数据集
                    DataSet dsUpdate = m_dbcustomerFieldDataConnection.GetUpdateCFDataSet(ref strErr);
                    if (dsUpdate == null)
                    {
                        SubLogging(LogMode.Error, "UpdateOriginalDataWorker", string.Format("Get update dataset fail.\t{0}", strErr));
                        SleepSeconds(5);
                        continue;
                    }

                    nResult = dsUpdate.Tables[0].Rows.Count;
                    // With no rows the thread waits 5 more seconds on top of the next interval.
                    if (nResult <= 0)
                    {
                        SleepSeconds(5);
                        continue;
                    }


                    nResult = 0;
                    int nSuccessed = 0;
                    int nFailed = 0;
                    int nResultState=0;

                    string strRefID = string.Empty;
                    string strUpdateData = string.Empty;
                    int nState = 0;

                    // GetFieldListList turns the table into one field list per row; rows and field
                    // lists are paired by position through nResult below.
                    List<List<Field>> listFieldList = FieldOperator.GetFieldListList(dsUpdate.Tables[0], ref strErr);
                    foreach (DataRow dr in dsUpdate.Tables[0].Rows)
                    {
                        Thread.Sleep(10);
                        nResult = nResult + 1;
                        // The reference comes from the column named by CFRefName and the state
                        // must parse as an integer; either failing throws and ends the whole pass
                        // in the catch below.
                        strRefID = dr[m_strCFKeyRefName].ToString();
                        nState = int.Parse(dr["state"].ToString());
                      

                        List<Field> listField = listFieldList[nResult - 1];

                        // Field转换成list
                        List<Field> listFieldMapped = new List<Field>();
                        // For each mapping entry the customer field whose key equals CustomerName
                        // ignoring case is copied under FieldName; entries with no matching field
                        // are skipped.
                        foreach (FieldMapConfig fieldMapping in listFieldMapping)
                        {
                            Field customerFieldData = listField.FirstOrDefault(p =>
                                fieldMapping.CustomerName.ToLower() == p.Key.ToLower());
                            if (customerFieldData == null)
                            {
                                continue;
                            }

                            Field fieldData = new Field();
                            fieldData.Key = fieldMapping.FieldName;
                            // A field is numeric only when FieldType is "numeric" in any letter
                            // case; a missing FieldType makes it a string.
                            fieldData.Type = fieldMapping.FieldType != null && fieldMapping.FieldType.ToLower() == "numeric" ? FieldType.Numeric : FieldType.String;
                            fieldData.Value = customerFieldData.Value;
                            listFieldMapped.Add(fieldData);
                        }


                        strUpdateData = string.Empty;
                        // Builds a comma-separated assignment list. Empty values are skipped,
                        // numeric values that fail the invariant decimal parse with only a sign
                        // and a point allowed are skipped, and strings are quoted with single
                        // quotes doubled; for example "Amount=12.5,Name='O''Neil',".
                        foreach (Field fieldItem in listFieldMapped)
                        {
                            if (fieldItem.Value.ToString().Length <= 0)
                            {
                                continue;
                            }
                            if (fieldItem.Type == FieldType.Numeric)
                            {
                                decimal dValue;
                                // "-12.5" passes, while "1,000", "1e3" and values with spaces fail
                                // and are left out of the update.
                                if (!decimal.TryParse(fieldItem.Value.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dValue))
                                {
                                    continue;
                                }
                                strUpdateData += string.Format("{0}={1},", fieldItem.Key, fieldItem.Value);

                            }
                            else
                            {
                                strUpdateData += string.Format("{0}='{1}',", fieldItem.Key, fieldItem.Value.ToString().Replace("'", "''"));
                            }
                        }

                        if (strUpdateData.Length > 0)
                        {
                            // Drops the trailing comma; when every field was skipped the text
                            // stays empty and is still passed to UpdateRecordData.
                            strUpdateData = strUpdateData.Substring(0, strUpdateData.Length - 1);
                        }

                        SubLogging(LogMode.Debug, "UpdateOriginalDataWorker", string.Format("Start Update condition:{0}", strUpdateData));



                        DateTime dtUpStart = DateTime.Now;
                        // A positive result counts as success, zero is logged at debug level as no
                        // match, and a negative result is logged as an error with strErr.
                        nResultState = m_dbOriginalRecordDataConnection.UpdateRecordData(strRefID, strUpdateData, ref strErr);
                        DateTime dtUpEnd = DateTime.Now;
                        SubLogging(LogMode.Debug, "UpdateOriginalDataWorker", string.Format("End Update {0}", (dtUpEnd - dtUpStart).TotalMinutes));
                       
                        if (nResultState > 0)//成功
                        {
                            nSuccessed = nSuccessed + 1;
                        }
                        else//失败
                        {
                            if (nResultState == 0)
                            {
                                SubLogging(LogMode.Debug, "UpdateOriginalDataWorker", string.Format("Update record data fail.\t{0}\t{1}", nResultState, strRefID));
                            }
                            else
                            {
                                SubLogging(LogMode.Error, "UpdateOriginalDataWorker", string.Format("Update record data Error.\t{0}\t{1}", nResultState, strErr));
                            }

                            // On failure the row's state goes from 0 to 2, or otherwise up by one,
                            // so 2 becomes 3; a success writes 1 instead.
                            nState = nState == 0 ? 2 : nState + 1;
                            m_dbcustomerFieldDataConnection.UpdateCFData(strRefID, "", nState, ref strErr);

                            nFailed = nFailed + 1;                        
                            continue;
                        }


                        //只有关联上的才可以Update CF                        
                        SubLogging(LogMode.Info, "UpdateOriginalDataWorker", string.Format("Original data updated.\t{0}{1}", strRefID, nResultState));
                        // Only a successful record update marks the customer-field row with state
                        // 1; a negative result from that write is only logged.
                        int nRet = m_dbcustomerFieldDataConnection.UpdateCFData(strRefID, "", 1, ref strErr);
                        if (nRet < 0)
                        {
                            SubLogging(LogMode.Debug, "UpdateOriginalDataWorker", string.Format("customerFieldData.State(refID,msg); \t{0}", strErr));
                        }
                    }

                    // By this point nResult equals the number of rows handled, so Count is
                    // Successed plus Failed.
                    SubLogging(LogMode.Debug, "UpdateOriginalDataWorker", string.Format("Update recordoriginaldata end.\tCount:{0}\tSuccessed:{1}\tFailed:{2}", nResult, nSuccessed, nFailed));
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "UpdateOriginalDataWorker", string.Format("Update original data fail.\t{0}",  ex.Message));
                }
            }

        }


        /// <summary>
        /// 启动清理线程
        /// </summary>
        private void StartMonitorThread()
        {
            // An existing monitor thread is aborted and its errors ignored before a new one
            // starts.
            if (mThreadMonitor != null)
            {
                try
                {
                    mThreadMonitor.Abort();
                    mThreadMonitor = null;
                }
                catch
                {
                }
            }

            try
            {
                mThreadMonitor = new Thread(new ThreadStart(MonitorWorker));
                mThreadMonitor.Start();
                SubLogging(LogMode.Info, "StartMonitorThread", string.Format("Monitor thread started.\t{0}", mThreadMonitor.ManagedThreadId));
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StartMonitorThread", ex.Message);
            }
        }

        /// <summary>
        /// 停止监控线程
        /// </summary>
        private void StopMonitorThread()
        {
            if (mThreadMonitor != null)
            {
                try
                {
                    mThreadMonitor.Abort();
                    mThreadMonitor = null;
                    SubLogging(LogMode.Info, "StopMonitorThread", string.Format("Monitor thread stopped."));
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "StopMonitorThread", ex.Message);
                }
            }
        }

        /// <summary>
        /// 监控线程
        /// </summary>
        private void MonitorWorker()
        {
            while (m_bWorkStart)
            {
                DateTime dtNow = DateTime.Now;

                // Only entries whose last action was stop and that are older than 30 minutes are
                // removed; entries for extensions still recording or paused stay cached. Example:
                // a stop cached at 10:00 goes in the first pass after 10:30, and passes run every
                // 300 seconds.
                lock (ListExtRefMappingLocker)
                {
                    // Runs backwards so removing an entry does not shift the indices still to be
                    // checked.
                    for (int i = m_ListExtCallInfoMappings.Count - 1; i >= 0; i--)
                    {
                        CacheObject extMapping = m_ListExtCallInfoMappings[i];
                        // CacheExtRefMapping stores a CallInfo in Obj, which is what makes this
                        // cast hold for entries it added.
                        if (((CallInfo)(extMapping.Obj)).nAction == 0 && extMapping.InsertTime.AddMinutes(30) < dtNow)
                        {
                            SubLogging(LogMode.Info, "MonitorWorker", string.Format("Remove ExtMappings\t{0}", ((CallInfo)(extMapping.Obj)).Extension));
                            m_ListExtCallInfoMappings.Remove(extMapping);
                        }
                    }
                }

                // The counts below are read without their locks and serve only as a rough snapshot
                // in the log.
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("VCLog6Connector\t{0}", ListVCLog6Connector.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("ReceiveInfo\t{0}", QueueReceiveInfo.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("StartRecordInfo\t{0}", QueueRecordInfo.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("VoiceParam\t{0}", m_ListVoiceParams.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("ChannelParam\t{0}", m_ListChannelParams.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("CallInfoMapConfig\t{0}", ListCallInfoMapConfigs.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("CustomFieldMapConfig\t{0}", ListCustomFieldMapConfigs.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("OriginalDataMapConfig\t{0}", ListOriginalDataMapConfigs.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("SelectConditionMapConfig\t{0}", ListSelectConditionMapConfigs.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("ResevedFileMapConfig\t{0}", ListReservedFieldMapConfigs.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("StartRecordWaitObject\t{0}", ListStartRecordWaitObjects.Count));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("ExtRefMappings\t{0}", m_ListExtCallInfoMappings.Count));  
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("VoiceVersion\t{0}", m_nVoiceVersion));
                SubLogging(LogMode.Info, "MonitorWorker", string.Format("TryUpdateRecordTimes\t{0}", m_nTryUpdateRecordTimes));
                // Sleeps five minutes between passes; the flag is not checked during the sleep, so
                // Stop relies on Abort here too.
                SleepSeconds(300);
            }
        }

        /// <summary>
        /// 检查授权
        /// </summary>
        private bool CheckLicense()
        {
            // Refreshes m_bHasLicense once at start; the background checker repeats this later.
            string strErr = string.Empty;
            m_bHasLicense = LicenseOperator.CheckLicense(ref strErr);
            if (!m_bHasLicense)
            {
                SubLogging(LogMode.Error, "ServiceStart", string.Format("No valid license.\t{0}", strErr));
                return false;
            }
            SubLogging(LogMode.Info, "ServiceStart", string.Format("License getted.\t{0}", strErr));
            return true;
        }

        /// <summary>
        /// 推送日志
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="category"></param>
        /// <param name="msg"></param>
        private void SubLogging(LogMode mode, string category, string msg)
        {
            // Does nothing when nobody subscribed to Logging; otherwise the message reaches
            // subscribers as category, tab, message.
            if (Logging != null)
            {
                Logging(mode, string.Format("{0}\t{1}", category, msg));
            }
        }

        /// <summary>
        /// 推送录音状态变更事件
        /// </summary>
        /// <param name="code"></param>
        /// <param name="recordInfo"></param>
        private void SubRecordEvent(int code, CallInfo recordInfo)
        {
            // The call information is serialised to a string by WebSDK.GetStringCallInfo; a null
            // CallInfo gives an empty string.
            string strCallInfo = string.Empty;

            if (recordInfo != null)
            {
                strCallInfo = WebSDK.GetStringCallInfo(recordInfo);            
            }

            WebSDKEventArgs e = new WebSDKEventArgs();
            e.Code = code;
            // Codes 0, 1, 3 and 4 get a description; any other code leaves Description unset but
            // still raises the event.
            switch (code)
            {
                case 0:
                    e.Description = "Record stop";
                    break;
                case 1:
                    e.Description = "Record start";
                    break;
                case 3:
                    e.Description = "Record Pause";
                    break;
                case 4:
                    e.Description = "Record Continue";
                    break;
                default:
                    break;
            }
            e.StringValue = strCallInfo;

           
            // Raised only when there are subscribers; handlers run on the calling worker thread,
            // so a slow handler delays the next queued item.
            if (SDKEvent != null)
            {
                SDKEvent(e);
            }
        }


        /// <summary>
        /// 启动XML文件检查线程
        /// </summary>
        private void StartCheckXMLFileThread()
        {
            // The whole import thread is gated by SaveUpdateDatainXMLFile, which InitConfig
            // already tied to a non-empty folder path.
            if (!m_bSaveUpdateDatainXMLFile)
            {
                return;
            }

            if (mThreadCheckXMLFileProcess != null)
            {
                try
                {
                    mThreadCheckXMLFileProcess.Abort();
                    mThreadCheckXMLFileProcess = null;
                }
                catch
                {
                }
            }

            try
            {
                mThreadCheckXMLFileProcess = new Thread(new ThreadStart(CheckXMLFileWorker));
                mThreadCheckXMLFileProcess.Start();
                SubLogging(LogMode.Info, "StartCheckXMLFileThread", string.Format("CheckXMLFileThread Started.\t{0}", mThreadCheckXMLFileProcess.ManagedThreadId));
            }
            catch (Exception ex)
            {
                SubLogging(LogMode.Error, "StartCheckXMLFileThread", ex.Message);
            }
        }

        /// <summary>
        /// 停止xml文件检查线程
        /// </summary>
        private void StopCheckXMLFileThread()
        {
            // Mirrors the start check, so when the feature is off there is never a thread to stop.
            if (!m_bSaveUpdateDatainXMLFile)
            {
                return;
            }

            if (mThreadCheckXMLFileProcess != null)
            {
                try
                {
                    mThreadCheckXMLFileProcess.Abort();
                    mThreadCheckXMLFileProcess = null;
                    SubLogging(LogMode.Info, "StopCheckXMLFileThread", string.Format("CheckXMLFileThread stopped."));
                }
                catch (Exception ex)
                {
                    SubLogging(LogMode.Error, "StopCheckXMLFileThread", ex.Message);
                }
            }
        }

        /// <summary>
        /// Every 5 seconds imports each XML file in the configured folder, oldest first, into the
        /// customer-field table and deletes a file only when the insert reports success; failed
        /// files stay and are retried on later passes.
        /// </summary>
        private void CheckXMLFileWorker()
        {
            while (m_bWorkStart)
            {
                try
                {
                    try
                    {
                        //Create directory
                        if (!Directory.Exists(m_strXMLFilePath))
                        {
                            Directory.CreateDirectory(m_strXMLFilePath);
                        }


                        SubLogging(LogMode.Debug, "CheckXMLFileWorker", "Start CheckXMLFileWorker");
                        //List file from xmlpath to items
                        DirectoryInfo dir = new DirectoryInfo(m_strXMLFilePath);
                        // Files are ordered by last write time so older files are imported first.
                        List<FileInfo> items = dir.GetFiles("*.xml").OrderBy(f => f.LastWriteTime).ToList();

                        for (int i = 0; i < items.Count; i++)
                        {
                            string strMsg = string.Empty;

                            string strPath = Path.Combine(m_strXMLFilePath, items[i].Name);

                            string strInsertCFData = string.Empty;
                            string strRecordReference = string.Empty;
                            string strUpdateCFData = string.Empty;
                            // GetXMLFile fills the insert data, the update data and the record
                            // reference from the file, or returns false with the reason in strMsg.
                            if (WebSDK.GetXMLFile(strPath,
                                    ref strInsertCFData, ref strUpdateCFData, ref strRecordReference, ref strMsg))
                            {

                                DateTime dtfirstTime = System.DateTime.Now;
                                SubLogging(LogMode.Debug, "CheckXMLFileWorker", "Start InsertCFData");
                                // If the customer-field operator is null this call throws, and the
                                // inner catch logs it and ends the current pass.
                                int nRet = m_dbcustomerFieldDataConnection.InsertUpdateCFData(
                                    strInsertCFData, strUpdateCFData,strRecordReference, ref strMsg);
                                DateTime dtEndTime = System.DateTime.Now;
                                SubLogging(LogMode.Debug, "CheckXMLFileWorker", string.Format("End InsertCFData {0}-[{1}]", (dtEndTime - dtfirstTime).TotalMinutes, nRet));

                                // A positive result deletes the file; a negative one is logged and
                                // the file stays for a later pass; zero leaves the file without
                                // any log entry.
                                if (nRet > 0)
                                {
                                    File.Delete(strPath);
                                    SubLogging(LogMode.Info, "CheckXMLFileWorker", string.Format("Delete XML File {0}", items[i].Name));
                                }
                                else if (nRet < 0)
                                {
                                    SubLogging(LogMode.Error, "CheckXMLFileWorker", string.Format("InsertCFData {0}|{1} Error", items[i].Name, strMsg));
                                }
                            }
                            else
                            {
                                // A file that cannot be read is logged and left in the folder, so
                                // it is tried again on every pass.
                                SubLogging(LogMode.Error, "CheckXMLFileWorker", string.Format("Get XML File Error{0}", strMsg));
                            }
                            // A short pause between files spreads the database load across the
                            // pass.
                            Thread.Sleep(5);
                        }
                    }
                    catch (Exception objEx)
                    {
                        SubLogging(LogMode.Error, "CheckXMLFileWorker", "CheckXMLFileWorker Failure.\t" + objEx.Message);
                    }
                }
                finally
                {
                    // The finally block makes every pass, including one that threw, wait 5 seconds
                    // before the next scan, so repeated errors do not spin the loop.
                    SleepSeconds(5);
                }
            }


        }

        
    }
}
