/*
 * Keeps one TLS connection to a license server and exchanges JSON messages over it, each preceded
 * by a fixed header whose State bit 0x04 marks an encrypted body. Connect opens the socket,
 * authenticates TLS and starts a background receive thread. That thread alternates between reading
 * a 16-byte header and reading the body it announces, then decodes the body, acts on a few
 * header/opcode pairs and raises MessageReceived. A header 3 / opcode 3 message starts a second
 * thread that sends a JSON packet through SendPacket every 30 seconds until the connection flag
 * drops. Both threads share the socket, the stream, mbConnect and the receive buffer, and
 * Disconnect stops them before closing the socket.
 */
using System;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using System.Runtime.Remoting.Messaging;
using StringLookup;
using VCLogWebSDK;
using VeldaTro.License.SDK;


namespace Connection
{
    class SecureLicenseClient
    {
        /// <summary>
        /// Raised with the sender id and a formatted status line; handlers run on whichever thread
        /// reports, including the receive and heartbeat threads.
        /// </summary>
        public event Action<string, string> StatusReported;
        /// <summary>
        /// Raised from the receive thread with the sender id and the decoded JSON body, after
        /// HandlePacket has acted on it.
        /// </summary>
        public event Action<string, string> MessageReceived;
        /// <summary>
        /// Raised from the receive thread each time a read or decode fails; the receive loop keeps
        /// running afterwards.
        /// </summary>
        public event Action ConnectionLost;

        private string mszUUID;
        private TcpClient mTCPClient = null;
        private SslStream mSSLStream = null;
        private string mszHostName;
        private int miPort;
        /// <summary>
        /// Shared scratch buffer for both header and body reads; its 1024000-byte length is also
        /// the largest body size the receive loop accepts.
        /// </summary>
        private byte[] mbBuffer = null;
        private Thread mthRecvDataCheckHeader = null;
        private Thread mthRebootClient = null;
        private int miCheckBodySize = 0;
        /// <summary>
        /// True means the next read is a 16-byte header; false means miCheckBodySize bytes of body
        /// are expected, with mbChenckBodyEncrpty telling whether to decrypt them.
        /// </summary>
        private bool mbCheckHeader = true;
        private bool mbChenckBodyEncrpty = false;
        /// <summary>
        /// Set by Connect and cleared on any connect, send or receive failure; the heartbeat loop
        /// exits when it is false.
        /// </summary>
        private bool mbConnect = false;
        private bool mbEncryptEnabled = true;


        public SecureLicenseClient()
        {
            mszUUID = Strings.Get(598);
            mszHostName = Strings.Get(626);
            miPort = 3070;
            miCheckBodySize = 0;
            mbEncryptEnabled = true;

            mbBuffer = new byte[1024000];
            mbCheckHeader = true;
            mbChenckBodyEncrpty = false;
            mbConnect = false;
        }

        public string GetSenderId() { return mszUUID; }
        public void SetSenderId(string p_val) { mszUUID = p_val; }
        public void SetServerHost(string p_val) { mszHostName = p_val; }
        public void SetServerPort(int p_val) { miPort = p_val; }
        public bool GetConnected() { return mbConnect; }
        public void SetEncryptionEnabled(bool p_val) { mbEncryptEnabled = p_val; }

        /// <summary>
        /// Replaces any existing socket, connects, authenticates TLS against mszHostName and starts
        /// the receive thread; returns false, with a status report, if any step throws.
        /// </summary>
        public bool Connect()
        {
            if (mTCPClient != null)
            {
                try
                {
                    mTCPClient.Close();
                    mTCPClient = null;
                }
                catch { }
            }

            try
            {
                mTCPClient = new TcpClient();
                mTCPClient.Connect(mszHostName, miPort);

                if (mTCPClient.Connected)
                {
                    ReportStatus(Strings.Get(648), string.Format(Strings.Get(666), mTCPClient.Client.LocalEndPoint, mTCPClient.Client.RemoteEndPoint));
                    // The flag is raised before TLS authentication, so a failed handshake reaches
                    // the catch below and is cleared again there.
                    mbConnect = true;

                    mSSLStream = new SslStream(mTCPClient.GetStream(), false, ValidateServerCertificate, null);
                    mSSLStream.AuthenticateAsClient(mszHostName);

                    // Forces the new receive thread to begin by reading a header, even if a
                    // previous connection dropped mid-body.
                    mbCheckHeader = true;

                    // StartReceiveThread aborts any receive thread left from an earlier connection
                    // before starting a new one.
                    StartReceiveThread();

                    return true;
                }
                else
                {
                    mbConnect = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(Strings.Get(746), string.Format(Strings.Get(764), ex.Message));

                mbConnect = false;
                return false;
            }
        }

        /// <summary>
        /// Stops the heartbeat and receive threads first so neither keeps using the socket that is
        /// closed next.
        /// </summary>
        public void Disconnect()
        {
            StopRebootClient();
            StopReceiveThread();

            if (mTCPClient != null)
            {
                try
                {
                    mTCPClient.Close();
                    mTCPClient = null;
                }
                catch { }
            }

            mbConnect = false;
            ReportStatus(Strings.Get(822), string.Format(Strings.Get(834)));
        }

        /// <summary>
        /// Writes one message as a header followed by its body on the TLS stream. Example: with
        /// encryption off, a 100-character JSON string gives State 0 and Size 100, then the 100
        /// ASCII bytes; with it on, State is 0x04 and Size is the length of the encrypted bytes,
        /// not of the text.
        /// </summary>
        public void SendPacket(string p_json)
        {
            try
            {
                NetPacketHeader loginHeader = new NetPacketHeader();
                loginHeader.Flag = Encoding.ASCII.GetBytes(Strings.Get(874));
                loginHeader.Format = 0x01;                                           //JSON

                byte[] sendBuf;
                if (mbEncryptEnabled)
                {
                    loginHeader.State = (0x01 << 2);
                    sendBuf = CryptoHelper.EncryptNN256(p_json);
                }
                else
                {
                    loginHeader.State = 0;
                    sendBuf = Encoding.ASCII.GetBytes(p_json);
                }

                loginHeader.Size = (uint)sendBuf.Length;

                // Header and body are written separately and flushed together; the receiver parses
                // the header first to learn how many body bytes follow.
                byte[] buf = Utils.StructToBytes(loginHeader);
                mSSLStream.Write(buf);
                mSSLStream.Write(sendBuf);
                mSSLStream.Flush();
            }
            catch (Exception e)
            {
                ReportStatus(Strings.Get(882), string.Format(Strings.Get(908), e.Message));

                // Clearing the flag makes the heartbeat loop stop at its next pass; it does not
                // close the socket.
                mbConnect = false;
            }
        }

        /// <summary>
        /// Starts or restarts the heartbeat thread. It is called from HandlePacket on the receive
        /// thread when a header 3 / opcode 3 message arrives, so a repeated message replaces the
        /// running heartbeat rather than adding another.
        /// </summary>
        private void rebootClient()
        {
            if (mthRebootClient != null)
            {
                try
                {
                    // .NET Thread Stop
                    mthRebootClient.Abort();
                    mthRebootClient = null;
                }
                catch { }
            }

            try
            {
                // .NET Thread Create
                mthRebootClient = new Thread(new ThreadStart(SendHeartbeatLoop));
                mthRebootClient.Start();
                ReportStatus(Strings.Get(1664), string.Format(Strings.Get(1708), mthRebootClient.ManagedThreadId));
            }
            catch (Exception ex)
            {
                ReportStatus(Strings.Get(1768), string.Format(Strings.Get(1812), ex.Message));
            }
        }

        private void StopRebootClient()
        {
            if (mthRebootClient != null)
            {
                try
                {
                    // .NET Thread Stop
                    mthRebootClient.Abort();
                    mthRebootClient = null;
                    ReportStatus(Strings.Get(1880), string.Format(Strings.Get(1920)));
                }
                catch (Exception ex)
                {
                    ReportStatus(Strings.Get(1974), string.Format(Strings.Get(2014), ex.Message));
                }
            }
        }

        // SSL : 서버 인증서를 확인하는 함수
        private bool ValidateServerCertificate(object _sender, X509Certificate _certificate, X509Chain _chain, SslPolicyErrors _sslPolicyErrors)
        {

            // The handshake succeeds only when the platform reports no certificate policy errors;
            // the certificate hash is reported either way.
            if (_certificate != null)
            {
                ReportStatus(Strings.Get(2398), string.Format(Strings.Get(2434), _certificate.GetCertHashString()));
            }
            return _sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Status lines are tagged with the current sender id, so changing it with SetSenderId
        /// affects later reports.
        /// </summary>
        private void ReportStatus(string p_szHeader, string p_szDesc)
        {
            if (StatusReported != null)
            {
                StatusReported(mszUUID, string.Format(Strings.Get(2444), p_szHeader, p_szDesc));
            }
        }

        private void RaiseMessageReceived(string p_szJson)
        {
            if (MessageReceived != null)
            {
                MessageReceived(mszUUID, p_szJson);
            }
        }

        private void RaiseConnectionLost()
        {
            if (ConnectionLost != null)
            {
                ConnectionLost();
            }
        }


        //////////////////////////////////
        //////////////////////////////////
        ////////////// Thread ////////////
        private void StartReceiveThread()
        {
            // Any earlier receive thread is aborted first so only one thread reads the stream at a
            // time.
            if (mthRecvDataCheckHeader != null)
            {
                try
                {
                    // .NET Thread Stop
                    mthRecvDataCheckHeader.Abort();
                    mthRecvDataCheckHeader = null;
                }
                catch { }
            }

            try
            {
                // .NET Thread Create
                mthRecvDataCheckHeader = new Thread(new ThreadStart(ReceiveLoop));
                mthRecvDataCheckHeader.Start();
                ReportStatus(Strings.Get(956), string.Format(Strings.Get(996), mthRecvDataCheckHeader.ManagedThreadId));
            }
            catch (Exception ex)
            {
                ReportStatus(Strings.Get(1054), string.Format(Strings.Get(1094), ex.Message));
            }
        }

        private void StopReceiveThread()
        {
            if (mthRecvDataCheckHeader != null)
            {
                try
                {
                    // .NET Thread Stop
                    mthRecvDataCheckHeader.Abort();
                    mthRecvDataCheckHeader = null;
                    ReportStatus(Strings.Get(1158), string.Format(Strings.Get(1196)));
                }
                catch (Exception ex)
                {
                    ReportStatus(Strings.Get(1246), string.Format(Strings.Get(1284), ex.Message));
                }
            }
        }

        /// <summary>
        /// Runs forever as a two-state reader driven by mbCheckHeader. In header state it reads
        /// exactly 16 bytes and records the body size and encryption bit; in body state it reads
        /// that many bytes, decodes and dispatches them, then switches back.
        /// </summary>
        private void ReceiveLoop()
        {
            int read;
            int _offset;
            int _size;

            byte[] header = new byte[16];

            while (true)
            {
                try
                {
                    if ((mSSLStream.CanRead) && (mTCPClient.Connected))
                    {
                        if (mbCheckHeader)
                        {
                            _size = 16;
                            _offset = 0;
                            read = mSSLStream.Read(mbBuffer, _offset, _size);
                            if (read == 0)
                                continue;
                            // Read may return fewer bytes than asked, so this keeps reading into
                            // the rest of the header. Example: a first read of 10 bytes sets
                            // offset 10 and asks for 6 more; once 6 arrive, 10 + 6 reaches 16 and
                            // the loop ends.
                            while (read + _offset < 16)
                            {
                                _offset += read;
                                _size = 16 - _offset;
                                read = mSSLStream.Read(mbBuffer, _offset, _size);
                            }

                            Array.Copy(mbBuffer, 0, header, 0, 16);
                            NetPacketHeader recvHeader = (NetPacketHeader)Utils.BytesToStruct(header, typeof(NetPacketHeader));

                            // A body larger than the 1024000-byte buffer would overrun it, so the
                            // socket is closed and the exception sends control to the catch, which
                            // reports the failure and raises ConnectionLost.
                            if (recvHeader.Size > (uint)mbBuffer.Length)
                            {
                                mTCPClient.Close();
                                throw new FormatException(string.Format("Packet body size {0} exceeds receive buffer size {1}.", recvHeader.Size, mbBuffer.Length));
                            }

                            miCheckBodySize = (int)recvHeader.Size;

                            // Bit 0x04 of State is the same flag SendPacket sets for encrypted
                            // bodies.
                            mbChenckBodyEncrpty = ((recvHeader.State & (0x01 << 2)) == 0) ? false : true;

                            mbCheckHeader = false;
                        }
                        else
                        {
                            _size = miCheckBodySize;
                            _offset = 0;
                            read = mSSLStream.Read(mbBuffer, _offset, _size);
                            if (read == 0)
                                continue;
                            // Same partial-read accumulation as for the header, bounded by the
                            // size taken from the header.
                            while (read + _offset < miCheckBodySize)
                            {
                                _offset += read;
                                _size = miCheckBodySize - _offset;
                                read = mSSLStream.Read(mbBuffer, _offset, _size);
                            }

                            // Copies the body out of the shared buffer so decoding sees exactly
                            // miCheckBodySize bytes, not leftovers from earlier, longer messages.
                            byte[] msg = new byte[miCheckBodySize];
                            Array.Copy(mbBuffer, 0, msg, 0, miCheckBodySize);

                            string json;
                            if (mbChenckBodyEncrpty)
                            {
                                json = CryptoHelper.DecryptNN256(msg);
                            }
                            else
                            {
                                json = Encoding.ASCII.GetString(msg);
                            }

                            // HandlePacket runs before subscribers see the message, so a heartbeat
                            // start or status report happens first.
                            HandlePacket(json);
                            RaiseMessageReceived(json);

                            // Returns to header state only after a complete body has been handled.
                            mbCheckHeader = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in either state, including a closed socket or a failed decrypt,
                    // lands here; the loop then sleeps 10 ms and continues.
                    ReportStatus(Strings.Get(1346), string.Format(Strings.Get(1388), ex.Message));

                    mbConnect = false;
                    RaiseConnectionLost();
                }

                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Parses the body as JSON and reads two integer fields. Only header 2 / opcode 1, which
        /// reports a field's value, and header 3 / opcode 3, which starts the heartbeat, are acted
        /// on; other pairs are ignored. Parse or conversion errors are reported and not rethrown,
        /// so the receive loop still raises MessageReceived.
        /// </summary>
        private void HandlePacket(string p_json)
        {
            try
            {
                JsonObject recvPacket = new JsonObject(p_json);

                int header = System.Convert.ToInt32(recvPacket[Strings.Get(1436)].GetValue());
                int opcode = System.Convert.ToInt32(recvPacket[Strings.Get(1454)].GetValue());
                switch (header)
                {
                    case 2:
                        if (opcode == 1)
                        {
                            ReportStatus(Strings.Get(1476),
                                string.Format(Strings.Get(1508), recvPacket[Strings.Get(1552)].GetValue()));
                        }
                        break;
                    case 3:
                        if (opcode == 3)
                        {
                            rebootClient();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(Strings.Get(1578), string.Format(Strings.Get(1610), ex.Message));
            }
        }


        //////////////////////////////////
        //////////////////////////////////
        ////////////// Thread ////////////
        private void SendHeartbeatLoop()
        {
            // Sends a fixed JSON packet with two integer and two string fields plus a timestamp
            // every 30000 ms (30 seconds), leaving the loop once mbConnect is false. Because the
            // flag is checked before sending, a failed send ends the loop one interval later.
            while (true)
            {
                try
                {
                    if (mbConnect == false)
                        break;

                    JsonObject packet = new JsonObject();
                    packet[Strings.Get(2080)] = new JsonProperty(2);
                    packet[Strings.Get(2098)] = new JsonProperty(Strings.Get(2120));
                    packet[Strings.Get(2148)] = new JsonProperty(1);
                    packet[Strings.Get(2170)] = new JsonProperty(Strings.Get(2196));
                    // The timestamp format is built by joining three lookup strings, the middle
                    // one filled with the current time, and the result is then used as the format
                    // for DateTime.Now.
                    packet[Strings.Get(2222)] = new JsonProperty(DateTime.Now.ToString(Strings.Get(2248) + DateTime.Now.ToString(Strings.Get(2254)) + Strings.Get(2296)));
                    string szSendJsonPacket = packet.ToString();
                    SendPacket(szSendJsonPacket);
                }
                catch (Exception ex)
                {
                    ReportStatus(Strings.Get(2302), string.Format(Strings.Get(2346), ex.Message));
                }

                Thread.Sleep(30000);
            }
        }
    }
}
