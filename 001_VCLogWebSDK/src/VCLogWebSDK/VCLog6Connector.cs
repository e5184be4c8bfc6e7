/*
 * Keeps a TCP connection to a voice logger server. On success, Connect swaps in a new socket and
 * starts two threads. A receive thread polls available bytes into SDKServer.QueueReceiveInfo, and
 * a heartbeat thread sends a timestamped line every 30 seconds. When the SendCallInfoToChannel
 * setting is "1", Connect also announces each channel in m_ListChannelParams. A reconnect thread,
 * started by StartReconnect, checks every 5 seconds and calls Connect again whenever the socket or
 * mIsConnected shows the link is down. Every thread is a background thread, replaced by aborting
 * the previous one; they share mSocket and mIsConnected without locks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VCLogWebSDK
{
    /// <summary>
    /// 连接VCLog6的登录客户端
    /// </summary>
    public class VCLog6Connector
    {
        #region Events

        /// <summary>
        /// Raised with the local endpoint (empty before the first connect), the level, and a
        /// tab-separated text whose first field names the method.
        /// </summary>
        public event Action<string, LogMode, string> Logging;
        #endregion

        #region Constants

        private Socket mSocket;
        /// <summary>
        /// 本地socket结点，格式为（IP：Port）
        /// </summary>
        private string mClient;
        /// <summary>
        /// Overwritten by every Connect(ip, port) call, so the reconnect thread retries the last
        /// address attempted, even one that failed.
        /// </summary>
        private string mHost;
        private int mVoiceID;
        private int mPort;
        /// <summary>
        /// Set true only after a successful connect; cleared by a failed Connect or by Stop. The
        /// workers check it together with mSocket.Connected.
        /// </summary>
        private bool mIsConnected;

        /// <summary>
        /// Each field holds the latest worker of its kind; starting a worker aborts the previous
        /// one first.
        /// </summary>
        private Thread mThreadReceive;
        private Thread mThreadHeartBeat;
        private Thread mThreadReconnect;
        #endregion

        #region Properties
        public bool IsConnected
        {
            get { return mIsConnected; }
        }
        public int VoiceID
        {
            get { return mVoiceID; }
            set { mVoiceID = value; }
        }
        public string VoiceIP
        {
            get { return mHost; }
            set { mHost = value; }
        }
        public int VoicePort
        {
            get { return mPort; }
            set { mPort = value; }
        }
        #endregion
        /// <summary>
        /// 频道列表
        /// </summary>
        public List<Model.ChannelParam> m_ListChannelParams=null ;
        #region Methods
        /// <summary>
        /// Constructor of Voice Client
        /// </summary>
        public VCLog6Connector()
        {
            mClient = string.Empty;
            mHost = string.Empty;
            // Port used by the parameterless Connect until VoicePort or Connect(ip, port) changes
            // it.
            mPort = 3020;
            mVoiceID = -1;
            mIsConnected = false;

            // Read by SendChannelToServer on each successful Connect, so entries added later are
            // sent only after the next reconnect.
            m_ListChannelParams = new List<Model.ChannelParam>();
        }
        /// <summary>
        /// 启动连接
        /// </summary>
        public void StartReconnect()
        {
            // Does not connect directly; because mSocket starts null, the reconnect worker makes
            // its first Connect attempt right away on its own thread.
            StartReconnectThread();
        }
        /// <summary>
        /// Connect to VCLog6
        /// </summary>
        public bool Connect()
        {
            // Uses the stored host and port, which are empty and 3020 until set.
            return Connect(mHost, mPort);
        }

        /// <summary>
        /// To connect to VCLog6
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool Connect(string ipAddress, int port)
        {
            // Records the target, then connects a new IPv4 TCP socket. Only after that succeeds is
            // the old socket closed and replaced, the local endpoint saved as mClient, and the
            // receive and heartbeat threads restarted. Channel announcements are sent last. On an
            // exception the new socket is closed, mIsConnected is cleared and false is returned; a
            // running reconnect thread tries again later.
            Socket client = null;
            try
            {
                mHost = ipAddress;
                mPort = port;

                client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                client.Connect(ipAddress, port);
                if (!client.Connected)
                {
                    mIsConnected = false;
                    SubLogging(LogMode.Error, string.Format("Connect\tConnect to VCLog6 fail.\t{0}:{1}", ipAddress, port));

                    //Keep connection
                    StartReconnectThread();

                    return false;
                }
                // The old socket is closed only once the new one is connected, so a failed attempt
                // leaves the previous socket in mSocket.
                if (mSocket != null) mSocket.Close();
                mSocket = client;
                mClient = mSocket.LocalEndPoint.ToString();

                mIsConnected = true;

                SubLogging(LogMode.Info, string.Format("Connect\tVCLog6 connected.\t{0}:{1}", ipAddress, port));

                //Start thread for receiving messages from VCLog6
                StartReceiveThread();

                //Start thread for sending heart beat to VCLog6
                StartHeartBeatThread();

                //Send channel nodes to voice logger server
                SendChannelToServer();
                return true;
            }
            catch (System.Exception ex)
            {
                mIsConnected = false;
                // Closes only the socket created by this call, never the current mSocket.
                if (client != null && client != mSocket) client.Close();
                SubLogging(LogMode.Error, string.Format("Connect\tConnect to VCLog6 fail.\t{0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Stops the reconnect thread first so it cannot reconnect after the socket is closed, then
        /// the heartbeat and receive threads, then the socket. mSocket still refers to the closed
        /// socket afterwards.
        /// </summary>
        public void Stop()
        {
            StopReconnectThread();
            StopHeartBeatThread();
            StopReceiveThread();
            mIsConnected = false;
            if (mSocket != null) mSocket.Close();

            SubLogging(LogMode.Info, string.Format("Stop\tVCLog6 stopped.\t{0}", mClient));
        }

        /// <summary>
        /// Aborting any earlier heartbeat thread first means each Connect leaves one heartbeat
        /// worker running.
        /// </summary>
        private void StartHeartBeatThread()
        {
            if (mThreadHeartBeat != null)
            {
                try
                {
                    mThreadHeartBeat.Abort();
                    mThreadHeartBeat = null;
                }
                catch { }
            }
            try
            {
                mThreadHeartBeat = new Thread(new ParameterizedThreadStart(HeartBeatWorker)) { IsBackground = true };
                mThreadHeartBeat.Start(this);

                SubLogging(LogMode.Info, string.Format("StartHeartBeatThread\tHeartBeat thread started.\t{0}",mThreadHeartBeat.ManagedThreadId));
            }
            catch (System.Exception ex)
            {
                SubLogging(LogMode.Error, string.Format("StartHeartBeatThread\t{0}", ex.Message));
            }
        }

        /// <summary>
        /// Loops until aborted. Every 30 seconds, while connected, it sends "HeartBeat:" with
        /// DateTime.Now formatted by the current culture, followed by CRLF. Errors are logged and
        /// the loop continues.
        /// </summary>
        private void HeartBeatWorker(object obj)
        {
            while (true)
            {
                try
                {
                    if (mSocket != null && mSocket.Connected&&mIsConnected)
                    {
                        //heartbeat:YYYY-mm-dd hh24:mi:ss\r\n
                        string message = string.Format("HeartBeat:{0}\r\n", DateTime.Now);
                        if (SendMessage(message))
                        {
                            SubLogging(LogMode.Info, string.Format("HeartBeatWorker\tHeartBeat sended to {0}", mHost));
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    SubLogging(LogMode.Error, string.Format("HeartBeatWorker\t{0}", ex.Message));
                }
                // The wait runs after errors as well, so a failing send is retried only every 30
                // seconds.
                SDKServer.SleepSeconds(30);
            }
        }

        private void StopHeartBeatThread()
        {
            if (mThreadHeartBeat != null)
            {
                try
                {
                    mThreadHeartBeat.Abort();
                    mThreadHeartBeat = null;
                    SubLogging(LogMode.Info, string.Format("StopHeartBeatThread\tHeartBeat thread stopped."));
                }
                catch (System.Exception ex)
                {
                    SubLogging(LogMode.Error, string.Format("StopHeartBeatThread\t{0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Same abort-then-restart pattern as the heartbeat thread.
        /// </summary>
        private void StartReconnectThread()
        {
            if (mThreadReconnect != null)
            {
                try
                {
                    mThreadReconnect.Abort();
                    mThreadReconnect = null;
                }
                catch { };
            }
            try
            {
                mThreadReconnect = new Thread(new ParameterizedThreadStart(ReconnectWorker)) { IsBackground = true };
                mThreadReconnect.Start(this);

                SubLogging(LogMode.Info, string.Format("StartReconnectThread\tReconnect thread started.\t{0}",mThreadReconnect.ManagedThreadId));
            }
            catch (System.Exception ex)
            {
                SubLogging(LogMode.Error, string.Format("StartReconnectThread\t{0}", ex.Message));
            }
        }

        private void StopReconnectThread()
        {
            if (mThreadReconnect != null)
            {
                try
                {
                    mThreadReconnect.Abort();
                    mThreadReconnect = null;
                    SubLogging(LogMode.Info, string.Format("StopReconnectThread\tReconnect thread stopped."));
                }
                catch (System.Exception ex)
                {
                    SubLogging(LogMode.Error, string.Format("StopReconnectThread\t{0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Loops until aborted. While connected it sleeps 5 seconds per check; the continue skips
        /// the trailing sleep. Otherwise it calls Connect with the last host and port and then
        /// waits 5 seconds. Each successful reconnect also restarts the receive and heartbeat
        /// threads.
        /// </summary>
        private void ReconnectWorker(object obj)
        {
            while (true)
            {
                try
                {
                    if (mSocket != null && mSocket.Connected && mIsConnected)
                    {
                        //Connected,sleep 5s
                        SDKServer.SleepSeconds(5);
                        continue;
                    }

                    Connect(mHost, mPort);
                }
                catch (System.Exception ex)
                {
                    SubLogging(LogMode.Error, string.Format("ReconnectWorker\t{0}",ex.Message));
                }
                SDKServer.SleepSeconds(5);
            }
        }

        /// <summary>
        /// Start receive thread
        /// </summary>
        private void StartReceiveThread()
        {
            // Aborts the receive thread of the previous connection so only one thread reads the
            // socket.
            if (mThreadReceive != null)
            {
                try
                {
                    mThreadReceive.Abort();
                    mThreadReceive = null;
                }
                catch { };
            }
            try
            {
                mThreadReceive = new Thread(new ParameterizedThreadStart(ReceiveThreadWorker)) { IsBackground = true };
                mThreadReceive.Start(this);

                SubLogging(LogMode.Info, string.Format("StartReceiveThread\tReceive thread started.\t{0}",mThreadReceive.ManagedThreadId));
            }
            catch (System.Exception ex)
            {
                SubLogging(LogMode.Error, string.Format("StartReceiveThread\t{0}", ex.Message));
            }
        }


        /// <summary>
        /// Stop receive thread
        /// </summary>
        private void StopReceiveThread()
        {
            if (mThreadReceive != null)
            {
                try
                {
                    mThreadReceive.Abort();
                    mThreadReceive = null;
                    SubLogging(LogMode.Info, string.Format("StopReceiveThread\tReceive thread stopped."));
                }
                catch (System.Exception ex)
                {
                    SubLogging(LogMode.Error, string.Format("StopReceiveThread\t{0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// The worker of receive 3020
        /// </summary>
        /// <param name="obj"></param>
        private void ReceiveThreadWorker(object obj)
        {
            // Polls every 10 ms instead of blocking, and reads exactly the bytes available at that
            // moment. Because TCP does not keep message boundaries, one queued item may hold part
            // of a message or several messages. Items are queued under the shared SDKServer lock,
            // tagged with the host they came from.
            while (true)
            {
                try
                {
                    int size = 0;
                    if (mSocket.Available > 0)
                    {
                        size = mSocket.Available;
                        byte[] bytes = new byte[size];
                        // Receive may return fewer bytes than requested, so Size, not
                        // Buffer.Length, gives the valid length of the queued buffer.
                        size = mSocket.Receive(bytes, size, SocketFlags.None);
                        string msg = Encoding.Default.GetString(bytes, 0, size);
                        // Only the logged copy has CRLF turned into tabs; the queued buffer keeps
                        // the raw bytes.
                        msg = msg.Replace("\r\n", "\t");
                        SubLogging(LogMode.Debug, string.Format("ReceiveThreadWorker\tReceive message [{0}] from {1}", msg, mHost));

                        //Saved into the queue with return message
                        Model.ReceiveInfo receiveInfo = new Model.ReceiveInfo();
                        receiveInfo.Size = size;
                        receiveInfo.Buffer = bytes;
                        receiveInfo.VoiceIP = mHost;
                        
                        lock (SDKServer.QueueReceiveInfoLocker)
                        {
                            SDKServer.QueueReceiveInfo.Enqueue(receiveInfo);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions, such as reading a closed socket, are logged at Debug level and
                    // polling continues.
                    SubLogging(LogMode.Debug, string.Format("ReceiveThreadWorker\t{0}",ex.Message));
                }
                
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Send  ECTL message to voice logger server
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool SendMessage(string msg)
        {
            // Encodes with Encoding.Default, the same encoding the receive worker decodes with.
            // Returns false without sending when the socket or mIsConnected shows no connection.
            try
            {
                if (mSocket != null && mSocket.Connected && mIsConnected)
                {
                    byte[] bytes = Encoding.Default.GetBytes(msg);
                    mSocket.Send(bytes);
                    return true;
                }
                else
                {
                    SubLogging(LogMode.Error, string.Format("SendMessage\tNot connected."));
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                SubLogging(LogMode.Error, string.Format("SendMessage\t{0}", ex.Message));
                return false;
            }
        }
        #endregion

        #region Local Service
        /// <summary>
        /// Send call info of all channel nodes to voice logger server
        /// </summary>
        private void SendChannelToServer()
        {
            try
            {
                // Sends only when the setting is exactly "1". Each channel becomes
                // "chan=<id>;\r\n"; for example, channel 12 sends "chan=12;\r\n". A failed send is
                // logged by SendMessage and does not stop the loop.
                if (ConfigurationManager.AppSettings["SendCallInfoToChannel"] == "1")
                {
                    foreach (Model.ChannelParam item in m_ListChannelParams)
                    {
                        string msg = string.Format("chan={0};\r\n", item.ChannelID);
                        SendMessage(msg);
                        SubLogging(LogMode.Debug, string.Format("SendChannelToServer\tSend channel {0} to {1}", item.ChannelID, mHost));
                    }
                }
            }
            catch (System.Exception ex)
            {
                SubLogging(LogMode.Error, string.Format("SendChannelToServer\t{0}", ex.Message));
            }
        }

        #endregion

        /// <summary>
        /// mClient stays empty until the first successful connect, so earlier messages carry an
        /// empty endpoint.
        /// </summary>
        private void SubLogging(LogMode mode, string msg)
        {
            if (Logging != null)
            {
                Logging(mClient, mode, msg);
            }
        }
    }
}
