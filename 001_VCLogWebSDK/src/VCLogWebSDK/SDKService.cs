/*
 * Runs as a Windows service that hosts the web SDK over WCF. OnStart starts the main logger,
 * creates a separate operation logger, and applies log settings from appSettings. It then starts
 * an SDKServer and opens one ServiceHost, chosen by the ServiceVersion setting. It also routes the
 * static Logging events of the service classes into this service's log. OnStop undoes this in
 * reverse: it unhooks the events and closes the hosts, stops the SDKServer, and then stops both
 * loggers. CreateOperationLogger must run before GetLogConfig, because GetLogConfig sets
 * properties on mOperationLogger.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceProcess;
namespace VCLogWebSDK
{
    /// <summary>
    /// Create a sdkservice component using "InstallUtil" or "sc"
    /// </summary>
    class SDKService : ServiceBase
    {       
        /// <summary>
        /// Main logger for diagnostic messages; every component's output reaches it through
        /// WriteOperationLog.
        /// </summary>
        private LogOperator mLogOperator;
        /// <summary>
        /// Replaced on each StartSDKServer call; OnStop stops whichever instance is current.
        /// </summary>
        private SDKServer mSDKServer;
        /// <summary>
        /// One of these three hosts is opened per start, picked by ServiceVersion; the other two
        /// stay null, which CloseWebSDKService checks before closing each one.
        /// </summary>
        private ServiceHost mWebSDKHost;
        private ServiceHost mVCLogServiceHost;
        private ServiceHost mWebSDK3Host;

        /// <summary>
        /// Save the operation log
        /// </summary>
        private LogOperator mOperationLogger;
        public SDKService()
        {
            InitializeComponent();

            // Built here rather than in OnStart so WriteOperationLog already has a target when
            // OnStart begins; it is only started in OnStart.
            mLogOperator = new LogOperator();            
        }

        #region Impliment of ServiceBase

        /// <summary>
        /// When implemented in a derived class, executes when a Start 
        /// command is sent to the service by the Service Control 
        /// Manager (SCM) or when the operating system starts 
        /// (for a service that starts automatically).
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // The main logger has to be running before the first WriteOperationLog call below.
            mLogOperator.Start();
            WriteOperationLog(LogMode.Info, "OnStart", string.Format("Server starting..."));

            // Must come before GetLogConfig, which sets LogMode and the file limits on
            // mOperationLogger.
            CreateOperationLogger();

            //Get log configuration
            GetLogConfig();

            

            //Start the SDK Server
            if (!StartSDKServer()) return;

            //Create host for web service
            if (!CreateWebSDKService()) return;



            // Reached only when both the SDK server and the web host came up; either failure
            // returns earlier, after its own error has been logged.
            WriteOperationLog(LogMode.Info, "OnStart", string.Format("SDKServer started."));
        }


        /// <summary>
        /// When implemented in a derived class, 
        /// executes when the Service Control Manager (SCM) 
        /// sends a Stop command to the service.
        /// </summary>
        protected override void OnStop()
        {
            // Closing the hosts and unhooking the static events first means no web call or SDK
            // event is routed through this service while the SDK server stops.
            CloseWebSDKService();

            StopSDKServer();

            //Stop log socket service
            if (mLogOperator != null)
            {
                // Both loggers are stopped last so the stop steps above can still write their
                // messages.
                mLogOperator.Stop();
            }
            //Stop create log file
            if (mOperationLogger != null)
            {
                mOperationLogger.Stop();
            }
        }

        

        #endregion

        #region Work thread
        /// <summary>
        /// Stops any earlier server before replacing it. The new server's Logging event goes to
        /// WriteOperationLog under the category "SDKServer". The result is the success flag
        /// returned by SDKServer.Start.
        /// </summary>
        private bool StartSDKServer()
        {
            if(mSDKServer!=null)
            {
                mSDKServer.Stop();
            }
            

            mSDKServer = new SDKServer();
            mSDKServer.Logging += new Action<LogMode, string>(mSDKServer_Logging);

            //Connect to voice logger server
            return mSDKServer.Start();
        }

        /// <summary>
        /// Does nothing when no server has been created yet.
        /// </summary>
        private void StopSDKServer()
        {
            if (mSDKServer != null)
            {
                mSDKServer.Stop();
            }
        }

        /// <summary>
        /// Tags every SDKServer message with the category "SDKServer" and keeps its level.
        /// </summary>
        void mSDKServer_Logging(LogMode mode, string msg)
        {
            WriteOperationLog(mode, "SDKServer", msg);
        }


        #endregion

        #region Impliment of WebSDK
        /// <summary>
        /// ServiceVersion "1.0" hosts VCLogService and "3.0" hosts WebSDK3. Any other value,
        /// including a missing key, hosts WebSDK. An existing host of the chosen kind is closed
        /// first, and close errors are ignored. Any exception, for example from Open, is logged and
        /// makes the method return false before the events are hooked.
        /// </summary>
        private bool CreateWebSDKService()
        {
            try
            {
                string version = ConfigurationManager.AppSettings["ServiceVersion"];
                WriteOperationLog(LogMode.Info, "CreateWebSDKService", string.Format("WebSDK service version\t{0}", version));
                if (version == "1.0")
                {
                    if (mVCLogServiceHost != null)
                    {
                        try
                        {
                            mVCLogServiceHost.Close();
                        }
                        catch
                        {

                        }
                        mVCLogServiceHost = null;
                    }
                    //Create WebSDK
                    mVCLogServiceHost = new ServiceHost(typeof(VCLogService));
                    mVCLogServiceHost.Open();
                    
                }
                else if (version == "3.0")
                {
                    if (mWebSDK3Host != null)
                    {
                        try
                        {
                            mWebSDK3Host.Close();
                        }
                        catch
                        {
                        }

                        mWebSDK3Host = null;
                    }
                    mWebSDK3Host = new ServiceHost(typeof(WebSDK3));
                    mWebSDK3Host.Open();
                }
                else
                {
                    if (mWebSDKHost != null)
                    {
                        try
                        {
                            mWebSDKHost.Close();
                            mWebSDKHost = null;
                        }
                        catch { }
                    }
                    //Create WebSDK
                    mWebSDKHost = new ServiceHost(typeof(WebSDK));
                    mWebSDKHost.Open();
                }

                // These events are static, so the handlers attach to the classes rather than to
                // the host; they are hooked whichever version was opened. CloseWebSDKService
                // removes the same handlers.
                WebSDK.Logging +=new Action<LogMode,string>(WebSDK_Logging);
                WebSDK.OpertionLogging += new Action<string, string>(WebSDK_OpertionLogging);

                VCLogService.Logging +=new Action<LogMode,string>(VCLogService_Logging);
                WebSDK3.Logging += WebSDK3_Logging;
                // SDK events are forwarded to WebSDK3's static handler whichever host was opened.
                SDKServer.SDKEvent += WebSDK3.SDKServer_SDKEvent;

               
                WriteOperationLog(LogMode.Info, "CreateWebSDKService", string.Format("WebSDK service created."));
                return true;
            }
            catch (System.Exception ex)
            {
                WriteOperationLog(LogMode.Error, "CreateWebSDKService", ex.Message);
                return false;
            }
        }

        void WebSDK3_Logging(LogMode mode, string msg)
        {
            WriteOperationLog(mode, "WebSDK3", msg);
        }

        void WebSDK_OpertionLogging(string client, string msg)
        {
            if (mOperationLogger != null)
            {
                mOperationLogger.WriteOperationLog(LogMode.Info, string.Format("Client:{0}", client), msg);
            }
        }

        void WebSDK_Logging(LogMode mode, string msg)
        {
            WriteOperationLog(mode, "WebSDK", msg);
        }

        void VCLogService_Logging(LogMode mode, string msg)
        {
            WriteOperationLog(mode, "VCLogService", msg);
        }

                     
        
        /// <summary>
        /// Unhooks the handlers first, then closes and nulls each non-null host in turn. If any
        /// Close throws, the remaining non-null hosts are aborted instead, and all three fields are
        /// cleared so the next start begins from null.
        /// </summary>
        private void CloseWebSDKService()
        {
            WebSDK.Logging -= WebSDK_Logging;
            WebSDK.OpertionLogging -= WebSDK_OpertionLogging;
            VCLogService.Logging -= VCLogService_Logging;
            WebSDK3.Logging -= WebSDK3_Logging;
            SDKServer.SDKEvent -= WebSDK3.SDKServer_SDKEvent;
            try
            {
                if (mWebSDKHost != null)
                {
                    mWebSDKHost.Close();
                    mWebSDKHost = null;
                    WriteOperationLog(LogMode.Info, "CloseWebSDKService", string.Format("WebSDK service closed."));
                }
                if (mVCLogServiceHost != null)
                {
                    mVCLogServiceHost.Close();
                    mVCLogServiceHost = null;
                    WriteOperationLog(LogMode.Info, "CloseWebSDKService", string.Format("WebSDK service closed."));
                }
                if (mWebSDK3Host != null)
                {
                    mWebSDK3Host.Close();
                    mWebSDK3Host = null;
                    WriteOperationLog(LogMode.Info, "CloseWebSDKService", string.Format("WebSDK service closed."));
                }
            }
            catch (System.Exception ex)
            {
                WriteOperationLog(LogMode.Error, "CloseWebSDKService", ex.Message);
                foreach (ServiceHost host in new ServiceHost[] { mWebSDKHost, mVCLogServiceHost, mWebSDK3Host })
                {
                    if (host != null) host.Abort();
                }
                mWebSDKHost = mVCLogServiceHost = mWebSDK3Host = null;
            }
        }

        #endregion      

        #region Loging config
        /// <summary>
        /// Reads LogMode, LogSavedDay and LogFileSize in that order and stops at the first invalid
        /// one, so later settings keep their defaults. A LogMode of "7" is accepted and cast to the
        /// enum for the main logger, while the operation logger is always set to LogMode.All.
        /// </summary>
        private void GetLogConfig()
        {
            try
            {
                string LogMode_c = ConfigurationManager.AppSettings["LogMode"];
                // A missing LogMode key returns silently, so the other two settings are not read
                // either.
                if (LogMode_c == null) return;

                int logMode = 0;
                // Non-numbers, negatives and any value of 32 or more are rejected, and the method
                // returns.
                if ((!int.TryParse(LogMode_c, out logMode)) || logMode < 0 || logMode >= 32)
                {
                    WriteOperationLog(LogMode.Error, "GetLogConfig", string.Format("LogMode config invalid.\t{0}", LogMode_c));
                    return;
                }
                //Set the log mode of network log and log file
                mLogOperator.LogMode = (LogMode)logMode;
                //Set operation logger must be LogMode.ALL
                mOperationLogger.LogMode = LogMode.All;
                WriteOperationLog(LogMode.Info, "GetLogConfig", string.Format("LogMode:{0}", (LogMode)logMode));

                string logSaveDay_c = ConfigurationManager.AppSettings["LogSavedDay"];
                int logSaveDay = 0;
                // int.TryParse fails on a missing key, so an absent LogSavedDay ends the method
                // before LogFileSize is read.
                if (!int.TryParse(logSaveDay_c, out logSaveDay))
                {
                    WriteOperationLog(LogMode.Error, "GetLogConfig", string.Format("LogSavedDay config invalid.\t{0}",logSaveDay_c));
                    return;
                }
                // Both loggers get the same retention and file size limits.
                mLogOperator.mLogSaveDays = logSaveDay;
                mOperationLogger.mLogSaveDays = logSaveDay;
                WriteOperationLog(LogMode.Info, "GetLogConfig", string.Format("LogSavedDay:{0}", logSaveDay));

                string LogFileSize_c = ConfigurationManager.AppSettings["LogFileSize"];
                int logFileSize = 0;
                if (!int.TryParse(LogFileSize_c, out logFileSize))
                {
                    WriteOperationLog(LogMode.Error, "GetLogConfig", string.Format("LogFileSize config invalid.\t{0}",LogFileSize_c));
                    return;
                }
                mLogOperator.LogFileMaxSize = logFileSize;
                mOperationLogger.LogFileMaxSize = logFileSize;
                WriteOperationLog(LogMode.Info, "GetLogConfig", string.Format("LogFileSize:{0}", logFileSize));
            }
            catch (Exception ex)
            {
                WriteOperationLog(LogMode.Info, "GetLogConfig", ex.Message);
            }
        }

        

        /// <summary>
        /// Creates a second LogOperator named "WebSDK" that writes under the "OperationLog" path.
        /// It receives client operation records from WebSDK, plus fallback messages when the main
        /// logger fails.
        /// </summary>
        private void CreateOperationLogger()
        {
            mOperationLogger = new LogOperator("WebSDK");
            mOperationLogger.LogPath = "OperationLog";
            mOperationLogger.Start();
        }

        /// <summary>
        /// Writes through the main logger. If that write reports failure, the text is written to
        /// the operation logger as Error under the category "Test", and the original mode and
        /// category are dropped. Nothing is written while mLogOperator is null.
        /// </summary>
        private void WriteOperationLog(LogMode mode, string category, string msg)
        {
            if (mLogOperator != null)
            {
                bool bSuccess = mLogOperator.WriteOperationLog(mode, category, msg);
                if (!bSuccess && mOperationLogger != null)
                {
                    mOperationLogger.WriteOperationLog(LogMode.Error,"Test",msg);
                }
            }
        }


        #endregion

        #region Designer Auto Built
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "SDKService";
        }

        #endregion
        #endregion
    }
}
