/*
 * Client-side licensing SDK that talks to a license server through a SecureLicenseClient: it logs
 * on, requests, releases and queries licenses, and keeps a local list of the licenses it tracks.
 * Start builds the client and calls ConnectAndLogon; the request methods then need CheckState to
 * pass, which in turn needs the logon reply handled in OnMessageReceived. Every request follows
 * one pattern: CreateSession registers a pending entry keyed by a label and a sequence number, a
 * JSON message built by CreateMessage is sent, and GetSession polls that entry until
 * OnMessageReceived fills it from the server's reply or the timeout expires. Results come back as
 * LicSDKReturn values with numeric codes instead of exceptions, and changes to the local list are
 * reported through LicenseInfoChanged. An optional monitor thread reconnects after a drop and asks
 * again for the tracked licenses.
 */
using Connection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using License.Support;
using VC38iQjyKeTGoLFluR;
using VCLogWebSDK;

namespace VeldaTro.License.SDK;
/// <summary>
///     授权SDK
/// </summary>
public class LicSDK
{
    /// <summary>
    /// Used as the sender argument of every event raised here and as the module name in method
    /// logs; defaults to the SDK namespace text.
    /// </summary>
    private string _name;
    /// <summary>
    /// Connection used by every request; Start replaces it, and until Start runs it is null, which
    /// CheckState reports as code 300.
    /// </summary>
    private SecureLicenseClient _lsc;
    private string _serverHost;
    private int _serverPort;
    private string _clientName;
    /// <summary>
    /// Set to true only when OnMessageReceived handles the logon-success reply (msgid 3, subid 3);
    /// while it is false CheckState rejects requests with code 400.
    /// </summary>
    private bool _isLoggedOn;
    /// <summary>
    /// Pending request entries that GetSession polls and OnMessageReceived completes; additions,
    /// removals and entry updates are made under _syncSessionList.
    /// </summary>
    private List<LicenseSession> _sessionList;
    /// <summary>
    /// Lock for _sessionList; it is never nested with _syncLicenses here.
    /// </summary>
    private object _syncSessionList;
    /// <summary>
    /// Sequence number placed in each request's sn field; CreateSession advances it for every
    /// request except the logon, and OnMessageReceived matches replies to entries by it.
    /// </summary>
    private long _requestSeq;
    /// <summary>
    /// Licenses this instance tracks, merged from requests and server replies and guarded by
    /// _syncLicenses; handlers of LicenseInfoChanged receive this same list object.
    /// </summary>
    private List<License> _licenses;
    private object _syncLicenses;
    /// <summary>
    /// Reconnect loop thread, created only when IsReconnect is true at Start.
    /// </summary>
    private Thread _monitorThread;
    private bool _isLogJsonMessage;
    private bool _isEncrypt;
    private ClientType _clientType;
    /// <summary>
    /// Reply wait in seconds; GetSession turns it into polls of 10 ms each, so 5 allows 500 polls.
    /// </summary>
    private int _timeout;
    private bool _isReconnect;
    /// <summary>
    /// Seconds between reconnect checks as MonitorWorker reads it, sleeping this value times 1000
    /// ms.
    /// </summary>
    private int _reconnectInterval;

    /// <summary>
    ///     调试日志事件
    /// </summary>
    private event Action<string, string> _debug;

    /// <summary>
    ///     调试日志事件
    /// </summary>
    public event Action<string, string> Debug
    {
        // Handlers receive the instance name and a text that OnDebug has already formatted with
        // Lang.L0.
        add => _debug += value;
        remove => _debug -= value;
    }

    /// <summary>
    ///     授权信息变更事件
    /// </summary>
    private event Action<string, IEnumerable<License>> _licenseInfoChanged;

    /// <summary>
    ///     授权信息变更事件
    /// </summary>
    public event Action<string, IEnumerable<License>> LicenseInfoChanged
    {
        // Handlers receive the instance name and the tracked list itself rather than a copy.
        add => _licenseInfoChanged += value;
        remove => _licenseInfoChanged -= value;
    }

    /// <summary>
    ///     通知消息事件
    /// </summary>
    private event Action<string, int, string> _notified;

    /// <summary>
    ///     通知消息事件
    /// </summary>
    public event Action<string, int, string> Notified
    {
        // Handlers receive the instance name, the subid of a server notification (msgid 4) and its
        // subidstr text.
        add => _notified += value;
        remove => _notified -= value;
    }

    /// <summary>
    ///     服务器断开连接事件
    /// </summary>
    private event Action<string, string> _disconnected;

    /// <summary>
    ///     服务器断开连接事件
    /// </summary>
    public event Action<string, string> Disconnected
    {
        // Raised from OnConnectionLost after license values are reset, with a text built from
        // Lang.LNotify2 and the local time.
        add => _disconnected += value;
        remove => _disconnected -= value;
    }

    /// <summary>
    ///     名称
    /// </summary>
    public string Name
    {
        get => _name;
        set => _name = value;
    }

    /// <summary>
    ///     客户端名称
    /// </summary>
    public string ClientName
    {
        // Read each time DoAuthCode answers a logon challenge and sent as VC.LicSDK. followed by
        // this name, so a change applies from the next logon.
        set => _clientName = value;
    }

    /// <summary>
    ///     服务器IP地址
    /// </summary>
    public string ServerHost
    {
        set
        {
            _serverHost = value;
            // Forwarded to a live client so a change after Start reaches it; before Start, Start
            // applies the stored value.
            if (_lsc != null) _lsc.SetServerHost(value);
        }
    }

    /// <summary>
    ///     服务器端口
    /// </summary>
    public int ServerPort
    {
        set
        {
            _serverPort = value;
            // Same forwarding rule as ServerHost.
            if (_lsc != null) _lsc.SetServerPort(value);
        }
    }

    /// <summary>
    ///     被授权的License列表
    /// </summary>
    public List<License> Licenses => _licenses;

    /// <summary>
    ///     是否记录消息存根
    /// </summary>
    public bool IsLogJsonMessage
    {
        // When true, each outgoing request and each incoming package is written to the Debug
        // event.
        set => _isLogJsonMessage = value;
    }

    /// <summary>
    ///     是否加密
    /// </summary>
    public bool IsEncrypt
    {
        set
        {
            _isEncrypt = value;
            // Same forwarding rule as ServerHost; encryption is on by default.
            if (_lsc != null) _lsc.SetEncryptionEnabled(value);
        }
    }

    /// <summary>
    ///     客户端类型
    /// </summary>
    public ClientType ClientType
    {
        // Sent as an integer in the Type field of the logon answer.
        set => _clientType = value;
    }

    /// <summary>
    ///     请求超时时间
    /// </summary>
    public int Timeout
    {
        // Read by GetSession on every wait, so a change applies to the next request.
        set => _timeout = value;
    }

    /// <summary>
    ///     连接断开自动重连
    /// </summary>
    public bool IsReconnect
    {
        // Read only by Start, so it must be set before Start for the reconnect monitor to be
        // launched.
        set => _isReconnect = value;
    }

    /// <summary>
    ///     自动重连间隔
    /// </summary>
    public int ReconnectInterval
    {
        // The stored value is ten times the given one and MonitorWorker sleeps the stored value
        // times 1000 ms: setting 6 stores 60, a 60000 ms sleep, which equals the constructor
        // default.
        set => _reconnectInterval = value * 10;
    }

    /// <summary>
    ///     授权SDK构造
    /// </summary>
    public LicSDK()
    {
        // Defaults: local host on port 3070, encryption on, no automatic reconnect, a 5-second
        // reply timeout and 60 stored for the reconnect interval.
        _name = "VeldaTro.License.SDK";
        _clientName = "Default";
        _isLogJsonMessage = false;
        _serverHost = "127.0.0.1";
        _serverPort = 3070;
        _requestSeq = 0;
        _clientType = ClientType.Application;
        _isLoggedOn = false;
        _isEncrypt = true;
        _isReconnect = false;
        _reconnectInterval = 60;
        _timeout = 5;
        _sessionList = new List<LicenseSession>();
        _syncSessionList = new object();
        _licenses = new List<License>();
        _syncLicenses = new object();
    }

    /// <summary>
    ///     启动
    /// </summary>
    /// <returns></returns>
    public LicSDKReturn Start()
    {
        // Builds a new client, wires its status, message and connection-lost events to this
        // instance, and pushes the stored host, port and encryption setting, since the setters
        // only forward to a client that already exists.
        LogMethod("Start", string.Empty);
        // The previous connection is closed before the field is replaced, so a second Start does
        // not leave it open.
        if (_lsc != null) _lsc.Disconnect();
        _lsc = null;
        _lsc = new SecureLicenseClient();
        _lsc.StatusReported += OnStatusReported;
        _lsc.MessageReceived += OnMessageReceived;
        _lsc.ConnectionLost += OnConnectionLost;
        _lsc.SetServerHost(_serverHost);
        _lsc.SetServerPort(_serverPort);
        _lsc.SetEncryptionEnabled(_isEncrypt);
        // The monitor starts before the first connect, so a failed first connect is retried one
        // interval later.
        if (_isReconnect) StartMonitoring();
        // The outcome of the first connect and logon is what Start returns.
        return ConnectAndLogon();
    }

    /// <summary>
    ///     停止
    /// </summary>
    public void Stop()
    {
        // The monitor is stopped before disconnecting so it does not reconnect the client being
        // shut down; sessions, sequence and tracked licenses are then cleared without raising
        // LicenseInfoChanged.
        LogMethod("Stop", string.Empty);
        StopMonitoring();
        if (_lsc != null) _lsc.Disconnect();
        // The sequence restarts, so the next request after a restart carries sn 1.
        _requestSeq = 0;
        lock (_syncSessionList)
        {
            _sessionList.Clear();
        }

        lock (_syncLicenses)
        {
            _licenses.Clear();
        }
    }

    /// <summary>
    ///     连接并进行客户端身份验证, 这是一个可选的方法
    /// </summary>
    /// <returns></returns>
    public LicSDKReturn ConnectAndLogon()
    {
        // Logon is driven by the server: after Connect, OnMessageReceived answers the challenge
        // (msgid 3, subid 1) through DoAuthCode and records the outcome (subid 3 success; 0, 4 to
        // 7 and 9 failure) on the SendJsonMessage entry this method waits on.
        LogMethod("ConnectAndLogon", string.Empty);
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        // The entry is registered before Connect so a logon reply that arrives quickly still finds
        // it; it takes the current _requestSeq without advancing it.
        var session = CreateSession("SendJsonMessage");
        // A failed connect returns code 101 with host and port in the message, without waiting for
        // any reply.
        var flag = _lsc.Connect();
        if (!flag)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = 101;
            sdkReturn.Message = string.Format(Lang.L101, _serverHost, _serverPort);
            return sdkReturn;
        }

        // Waits up to Timeout seconds; if no reply comes, GetSession marks the entry with code
        // 500.
        session = GetSession(session.SiLqJgRwG(), session.y7JyKGTAn());
        var success = session.lorjaXTYY();
        if (!success)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = session.GPD3P9Jk4();
            // Code 401 is set by OnMessageReceived for a rejected logon, and the server's
            // ErrorCode and ErrorMessage fields then fill Lang.L401; any other code, such as 500,
            // uses the session text as it is.
            if (session.GPD3P9Jk4() == 401)
            {
                var jsonObject = new JsonObject(session.o());
                var text = jsonObject["ErrorCode"].GetValue().ToString();
                var text2 = jsonObject["ErrorMessage"].GetValue().ToString();
                sdkReturn.Message = string.Format(Lang.L401, text, text2);
            }
            else
            {
                sdkReturn.Message = session.o();
            }

            return sdkReturn;
        }

        return sdkReturn;
    }

    /// <summary>
    ///     添加许可注册列表
    /// </summary>
    /// <param name="lics"></param>
    /// <returns></returns>
    public LicSDKReturn AddLicenses(params License[] lics)
    {
        // Each given license replaces any tracked one of the same name, so adding A twice keeps
        // one entry holding the later object; a null array only raises the event.
        LogMethod("AddLicenses", (lics != null) ? lics.Length.ToString(CultureInfo.InvariantCulture) : string.Empty);
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        if (lics != null)
        {
            lock (_syncLicenses)
            {
                var array = lics;
                foreach (var license in array)
                {
                    // Removing before adding keeps names unique in the tracked list.
                    if (_licenses.Count((License x) => x.Name == license.Name) > 0)
                    {
                        _licenses.RemoveAll((License x) => x.Name == license.Name);
                    }

                    _licenses.Add(license);
                }
            }
        }

        // The event fires even when nothing changed; NumValue carries the tracked count
        // afterwards.
        OnLicenseInfoChanged();
        sdkReturn.NumValue = _licenses.Count;
        return sdkReturn;
    }

    /// <summary>
    ///     从许可注册列表中移除指定名称的许可
    /// </summary>
    /// <param name="lics"></param>
    /// <returns></returns>
    public LicSDKReturn RemoveLicenses(params string[] lics)
    {
        // A null array clears every tracked license, while an empty one removes nothing; removal
        // is by name and no server message is sent.
        LogMethod("RemoveLicenses", (lics != null) ? lics.Length.ToString(CultureInfo.InvariantCulture) : string.Empty);
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        lock (_syncLicenses)
        {
            if (lics == null)
            {
                _licenses.Clear();
            }
            else
            {
                var array = lics;
                foreach (var lic in array)
                {
                    _licenses.RemoveAll((License x) => x.Name == lic);
                }
            }
        }

        OnLicenseInfoChanged();
        sdkReturn.NumValue = _licenses.Count;
        return sdkReturn;
    }

    /// <summary>
    ///     从许可注册列表中移除指定许可
    /// </summary>
    /// <param name="lics"></param>
    /// <returns></returns>
    public LicSDKReturn RemoveLicenses(params License[] lics)
    {
        // Works like the name-based overload but matches on each given license's Name; the server
        // is not told.
        LogMethod("RemoveLicenses", (lics != null) ? lics.Length.ToString(CultureInfo.InvariantCulture) : string.Empty);
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        lock (_syncLicenses)
        {
            if (lics == null)
            {
                _licenses.Clear();
            }
            else
            {
                var array = lics;
                foreach (var license in array)
                {
                    _licenses.RemoveAll((License x) => x.Name == license.Name);
                }
            }
        }

        OnLicenseInfoChanged();
        sdkReturn.NumValue = _licenses.Count;
        return sdkReturn;
    }

    /// <summary>
    ///     获取。。
    /// </summary>
    /// <returns></returns>
    public LicSDKReturn GetLicense()
    {
        // Requests every tracked license again, as the monitor does after a reconnect.
        return GetLicense(_licenses);
    }

    /// <summary>
    ///     获取。。
    /// </summary>
    /// <param name="listLicenses"></param>
    /// <returns></returns>
    public LicSDKReturn GetLicense(IEnumerable<License> listLicenses)
    {
        // A non-array argument, including the tracked list itself, is copied once by ToArray, and
        // that snapshot is used both for the merge and for the request data.
        var array = listLicenses as License[] ?? listLicenses?.ToArray();
        LogMethod("GetLicense", string.Format(Lang.LOut2, (listLicenses != null) ? Enumerable.Count(array).ToString(CultureInfo.InvariantCulture) : string.Empty));
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        try
        {
            // A null or empty request fails with code 200 before anything is sent.
            if (listLicenses == null || !array.Any())
            {
                sdkReturn.Result = false;
                sdkReturn.Code = 200;
                sdkReturn.Message = string.Format(Lang.L200);
                return sdkReturn;
            }

            // The request is merged into the tracked list before the state check, so the names are
            // remembered even while offline and the monitor asks for them after reconnecting; an
            // existing entry of the same name takes the new Value and null entries are skipped.
            lock (_syncLicenses)
            {
                License[] array2 = array;
                foreach (var license in array2)
                {
                    if (license == null) continue;

                    var license2 = _licenses.FirstOrDefault((License x) => x.Name == license.Name);
                    if (license2 != null)
                    {
                        license2.Value = license.Value;
                    }
                    else
                    {
                        _licenses.Add(license);
                    }
                }
            }

            // Returns code 300 without a client or 400 before logon.
            sdkReturn = CheckState();
            if (!sdkReturn.Result)
            {
                return sdkReturn;
            }

            // A fresh GetSession entry with the next sequence number; that number goes into sn so
            // OnMessageReceived can route the reply back to it.
            var session = CreateSession("GetSession");
            // Sent as msgid 5, subid 6, with text labels taken from CreateMessage's tables.
            var jsonObject = CreateMessage(5, 6);
            jsonObject["sn"] = new JsonProperty(session.y7JyKGTAn());
            // Share licenses go under data and Monopolize ones under data_valic, each with its
            // RequestValue.
            sdkReturn = BuildLicenseData(array);
            if (!sdkReturn.Result)
            {
                return sdkReturn;
            }

            // The built text is parsed back into a JsonObject and nested under the message's data
            // field.
            jsonObject["data"] = new JsonProperty(new JsonObject(sdkReturn.StringValue));
            // With IsLogJsonMessage the full outgoing message is written to Debug before it is
            // sent.
            if (_isLogJsonMessage)
            {
                OnDebug($"SDK_{Name}_GetLicense", string.Format(Lang.Lout00, jsonObject));
            }

            _lsc.SendPacket(jsonObject.ToString());
            // Blocks this thread, polling every 10 ms; a server errcode other than 0 yields code
            // 600, and no reply within the timeout yields 500.
            session = GetSession(session.SiLqJgRwG(), session.y7JyKGTAn());
            if (!session.lorjaXTYY())
            {
                sdkReturn.Result = false;
                sdkReturn.Code = session.GPD3P9Jk4();
                sdkReturn.Message = session.o();
                return sdkReturn;
            }

            jsonObject = new JsonObject(session.o());
            // A reply without errcode or without retcode.result is treated as malformed and
            // returns code 700.
            if (jsonObject["errcode"] == null || jsonObject["errcode"].GetValue() == null || jsonObject["retcode"]["result"] == null || jsonObject["retcode"]["result"].GetValue() == null)
            {
                sdkReturn.Result = false;
                sdkReturn.Code = 700;
                sdkReturn.Message = string.Format(Lang.L700);
                return sdkReturn;
            }

            // The granted licenses are the text of retcode.result, which ParseLicenses splits into
            // its data and data_valic entries.
            jsonObject = new JsonObject(jsonObject["retcode"]["result"].GetValue().ToString());
            sdkReturn = ParseLicenses(jsonObject);
            if (!sdkReturn.Result)
            {
                return sdkReturn;
            }

            // Granted values overwrite tracked ones by name and unknown names are added, so if the
            // reply gives A as 2 the tracked A then holds 2.
            lock (_syncLicenses)
            {
                foreach (var item2 in sdkReturn.ListValue)
                {
                    if (item2 is not License item) continue;

                    var license3 = _licenses.FirstOrDefault(x => x.Name == item.Name);
                    if (license3 != null)
                    {
                        license3.Value = item.Value;
                    }
                    else
                    {
                        _licenses.Add(item);
                    }
                }
            }

            OnLicenseInfoChanged();
            return sdkReturn;
        }
        catch (Exception ex)
        {
            // Any exception becomes code 1 carrying its message, so callers receive a result
            // rather than a thrown error.
            sdkReturn.Result = false;
            sdkReturn.Code = 1;
            sdkReturn.Message = string.Format(Lang.L1, ex.Message);
            return sdkReturn;
        }
    }

    /// <summary>
    ///     释放。。
    /// </summary>
    /// <returns></returns>
    public LicSDKReturn ReleaseLicense()
    {
        // Passes the tracked list, which is never null, so this sends subid 8 naming each license
        // rather than the release-all subid 10.
        return ReleaseLicense(_licenses);
    }

    /// <summary>
    ///     释放。。
    /// </summary>
    /// <param name="listLicenses"></param>
    /// <returns></returns>
    public LicSDKReturn ReleaseLicense(IEnumerable<License> listLicenses)
    {
        // Same snapshot rule as in GetLicense.
        var array = listLicenses as License[] ?? listLicenses?.ToArray();
        LogMethod("ReleaseLicense", string.Format(Lang.LOut3, (listLicenses != null) ? Enumerable.Count(array).ToString(CultureInfo.InvariantCulture) : string.Empty));
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        try
        {
            // Nothing is sent without a client and a completed logon.
            sdkReturn = CheckState();
            if (!sdkReturn.Result)
            {
                return sdkReturn;
            }

            var session = CreateSession("GetSession");
            JsonObject jsonObject;
            // A null list sends subid 10 with no data; any non-null list, even an empty one, sends
            // subid 8, and data is attached only when the list has entries.
            if (listLicenses == null)
            {
                jsonObject = CreateMessage(5, 10);
            }
            else
            {
                jsonObject = CreateMessage(5, 8);
            }

            jsonObject["sn"] = new JsonProperty(session.y7JyKGTAn());
            if (listLicenses != null && Enumerable.Any(array))
            {
                sdkReturn = BuildLicenseData(array);
                if (!sdkReturn.Result)
                {
                    return sdkReturn;
                }

                jsonObject["data"] = new JsonProperty(new JsonObject(sdkReturn.StringValue));
            }

            if (_isLogJsonMessage)
            {
                OnDebug($"SDK_{Name}_ReleaseLicense", string.Format(Lang.Lout00, jsonObject));
            }

            _lsc.SendPacket(jsonObject.ToString());
            session = GetSession(session.SiLqJgRwG(), session.y7JyKGTAn());
            if (!session.lorjaXTYY())
            {
                sdkReturn.Result = false;
                sdkReturn.Code = session.GPD3P9Jk4();
                sdkReturn.Message = session.o();
                return sdkReturn;
            }

            jsonObject = new JsonObject(session.o());
            if (jsonObject["errcode"] == null || jsonObject["errcode"].GetValue() == null || jsonObject["retcode"]["result"] == null || jsonObject["retcode"]["result"].GetValue() == null)
            {
                sdkReturn.Result = false;
                sdkReturn.Code = 700;
                sdkReturn.Message = string.Format(Lang.L700);
                return sdkReturn;
            }

            jsonObject = new JsonObject(jsonObject["retcode"]["result"].GetValue().ToString());
            sdkReturn = ParseLicenses(jsonObject);
            // Local values are adjusted only when specific licenses were named; after a
            // release-all or an empty list the parsed reply is returned and no event fires.
            if (!sdkReturn.Result || listLicenses == null || !Enumerable.Any(array))
            {
                return sdkReturn;
            }

            // Numeric licenses drop by the released amount, text licenses are emptied, and names
            // not tracked are ignored: a tracked A of 5 with a reply giving A as 2 becomes 3.
            lock (_syncLicenses)
            {
                foreach (var item2 in sdkReturn.ListValue)
                {
                    if (item2 is not License item) continue;

                    var license2 = _licenses.FirstOrDefault(x => x.Name == item.Name);
                    if (license2 == null) continue;

                    if (item.DataType == LicDataType.Numeric)
                    {
                        // Both values are cast to int, so a value of another type throws here and
                        // the call returns code 1.
                        license2.Value = (int)license2.Value - (int)item.Value;
                    }
                    else
                    {
                        license2.Value = string.Empty;
                    }
                }
            }

            OnLicenseInfoChanged();
            return sdkReturn;
        }
        catch (Exception ex)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = 1;
            sdkReturn.Message = string.Format(Lang.L1, ex.Message);
            return sdkReturn;
        }
    }

    /// <summary>
    ///     查询全部。。
    /// </summary>
    /// <returns></returns>
    public LicSDKReturn QueryAllLicense()
    {
        // Asks the server for all licenses and returns the parsed list without touching the
        // tracked list or raising an event.
        LogMethod("QueryAllLicense", string.Empty);
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        try
        {
            sdkReturn = CheckState();
            if (!sdkReturn.Result)
            {
                return sdkReturn;
            }

            var session = CreateSession("GetSession");
            // Sent as msgid 5, subid 2, carrying only sn and no data.
            var jsonObject = CreateMessage(5, 2);
            jsonObject["sn"] = new JsonProperty(session.y7JyKGTAn());
            if (_isLogJsonMessage)
            {
                OnDebug($"SDK_{Name}_QueryAllLicense", string.Format(Lang.Lout00, jsonObject));
            }

            _lsc.SendPacket(jsonObject.ToString());
            session = GetSession(session.SiLqJgRwG(), session.y7JyKGTAn());
            if (!session.lorjaXTYY())
            {
                sdkReturn.Result = false;
                sdkReturn.Code = session.GPD3P9Jk4();
                sdkReturn.Message = session.o();
                return sdkReturn;
            }

            jsonObject = new JsonObject(session.o());
            // Here the licenses are read from retcode itself rather than from retcode.result.
            if (jsonObject["retcode"] == null || jsonObject["retcode"].GetValue() == null)
            {
                sdkReturn.Result = false;
                sdkReturn.Code = 700;
                sdkReturn.Message = string.Format(Lang.L700);
                return sdkReturn;
            }

            jsonObject = new JsonObject(jsonObject["retcode"].GetValue().ToString());
            return ParseLicenses(jsonObject);
        }
        catch (Exception ex)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = 1;
            sdkReturn.Message = string.Format(Lang.L1, ex.Message);
            return sdkReturn;
        }
    }

    /// <summary>
    ///     查询空闲。
    /// </summary>
    /// <returns></returns>
    public LicSDKReturn QueryFreeLicense()
    {
        // Same flow as QueryAllLicense but with subid 4; the tracked list is likewise left alone.
        LogMethod("QueryFreeLicense", string.Empty);
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        try
        {
            sdkReturn = CheckState();
            if (!sdkReturn.Result)
            {
                return sdkReturn;
            }

            var session = CreateSession("GetSession");
            var jsonObject = CreateMessage(5, 4);
            jsonObject["sn"] = new JsonProperty(session.y7JyKGTAn());
            if (_isLogJsonMessage)
            {
                OnDebug($"SDK_{Name}_QueryFreeLicense", string.Format(Lang.Lout00, jsonObject));
            }

            _lsc.SendPacket(jsonObject.ToString());
            session = GetSession(session.SiLqJgRwG(), session.y7JyKGTAn());
            if (!session.lorjaXTYY())
            {
                sdkReturn.Result = false;
                sdkReturn.Code = session.GPD3P9Jk4();
                sdkReturn.Message = session.o();
                return sdkReturn;
            }

            jsonObject = new JsonObject(session.o());
            if (jsonObject["retcode"] == null || jsonObject["retcode"].GetValue() == null)
            {
                sdkReturn.Result = false;
                sdkReturn.Code = 700;
                sdkReturn.Message = string.Format(Lang.L700);
                return sdkReturn;
            }

            jsonObject = new JsonObject(jsonObject["retcode"].GetValue().ToString());
            return ParseLicenses(jsonObject);
        }
        catch (Exception ex)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = 1;
            sdkReturn.Message = string.Format(Lang.L1, ex.Message);
            return sdkReturn;
        }
    }

    /// <summary>
    ///     查询自己持有的。。
    /// </summary>
    /// <returns></returns>
    public LicSDKReturn QuerySelfLicense()
    {
        // Queries with subid 12; unlike the other two queries, the reply's entries are merged into
        // the tracked list and LicenseInfoChanged fires.
        LogMethod("QuerySelfLicense", string.Empty);
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        try
        {
            sdkReturn = CheckState();
            if (!sdkReturn.Result)
            {
                return sdkReturn;
            }

            var session = CreateSession("GetSession");
            var jsonObject = CreateMessage(5, 12);
            jsonObject["sn"] = new JsonProperty(session.y7JyKGTAn());
            if (_isLogJsonMessage)
            {
                OnDebug($"SDK_{Name}_QuerySelfLicense", string.Format(Lang.Lout00, jsonObject));
            }

            _lsc.SendPacket(jsonObject.ToString());
            session = GetSession(session.SiLqJgRwG(), session.y7JyKGTAn());
            if (!session.lorjaXTYY())
            {
                sdkReturn.Result = false;
                sdkReturn.Code = session.GPD3P9Jk4();
                sdkReturn.Message = session.o();
                return sdkReturn;
            }

            jsonObject = new JsonObject(session.o());
            // Requires errcode and retcode.result as GetLicense does, then parses retcode.result.
            if (jsonObject["errcode"] == null || jsonObject["errcode"].GetValue() == null || jsonObject["retcode"]["result"] == null || jsonObject["retcode"]["result"].GetValue() == null)
            {
                sdkReturn.Result = false;
                sdkReturn.Code = 700;
                sdkReturn.Message = string.Format(Lang.L700);
                return sdkReturn;
            }

            jsonObject = new JsonObject(jsonObject["retcode"]["result"].GetValue().ToString());
            sdkReturn = ParseLicenses(jsonObject);
            if (!sdkReturn.Result)
            {
                return sdkReturn;
            }

            lock (_syncLicenses)
            {
                foreach (var item2 in sdkReturn.ListValue)
                {
                    if (item2 is not License item) continue;

                    var license = _licenses.FirstOrDefault(x => x.Name == item.Name);
                    if (license != null)
                    {
                        license.Value = item.Value;
                    }
                    else
                    {
                        _licenses.Add(item);
                    }
                }
            }

            OnLicenseInfoChanged();
            return sdkReturn;
        }
        catch (Exception ex)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = 1;
            sdkReturn.Message = string.Format(Lang.L1, ex.Message);
            return sdkReturn;
        }
    }

    /// <summary>
    ///     启动重连监控线程
    /// </summary>
    private void StartMonitoring()
    {
        // An earlier monitor is aborted and dropped before a new one starts; errors from the abort
        // are ignored.
        if (_monitorThread != null)
        {
            try
            {
                _monitorThread.Abort();
                _monitorThread = null;
            }
            catch
            {
            }
        }

        try
        {
            // The thread runs MonitorWorker until it is aborted; its managed id is logged through
            // Lang.L50.
            _monitorThread = new Thread(MonitorWorker);
            _monitorThread.Start();
            OnDebug("StartMonitoring", string.Format(Lang.L50, _monitorThread.ManagedThreadId));
        }
        catch (Exception ex)
        {
            OnDebug("StartMonitoring", string.Format(Lang.L1, ex.Message));
        }
    }

    /// <summary>
    ///     停止重连监控线程
    /// </summary>
    private void StopMonitoring()
    {
        // Aborting ends the endless loop in MonitorWorker, and clearing the field lets a later
        // StartMonitoring create a fresh thread.
        if (_monitorThread != null)
        {
            try
            {
                _monitorThread.Abort();
                _monitorThread = null;
                OnDebug("StopMonitoring", string.Format(Lang.L51));
            }
            catch (Exception ex)
            {
                OnDebug("StopMonitoring", string.Format(Lang.L1, ex.Message));
            }
        }
    }

    /// <summary>
    ///     断线后定时重连并重新获取许可
    /// </summary>
    private void MonitorWorker()
    {
        // Sleeps first, so the first check comes one interval after start, and it acts only when a
        // client exists and reports itself disconnected.
        while (true)
        {
            Thread.Sleep(_reconnectInterval * 1000);
            try
            {
                if (_lsc != null && !_lsc.GetConnected())
                {
                    // After a successful logon the tracked licenses are requested again, restoring
                    // values that OnConnectionLost reset to zero or empty.
                    var sdkReturn = ConnectAndLogon();
                    if (!sdkReturn.Result)
                    {
                        OnDebug("MonitorWorker", string.Format(Lang.L2, sdkReturn.Code, sdkReturn.Message));
                    }
                    else
                    {
                        sdkReturn = GetLicense(_licenses);
                        if (!sdkReturn.Result)
                        {
                            OnDebug("MonitorWorker", string.Format(Lang.L3, sdkReturn.Code, sdkReturn.Message));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the loop continues, so one failed attempt does not end
                // reconnecting.
                OnDebug("MonitorWorker", string.Format(Lang.L1, ex.Message));
            }
        }
    }

    /// <summary>
    ///     记录方法调用日志
    /// </summary>
    /// <param name="module"></param>
    /// <param name="message"></param>
    private void LogMethod(string module, string message)
    {
        // Formats the method name and argument with Lang.L0 and passes the result to OnDebug under
        // the instance name, which applies Lang.L0 a second time.
        OnDebug(_name, string.Format(Lang.L0, module, message));
    }

    /// <summary>
    ///     触发调试日志事件
    /// </summary>
    /// <param name="module"></param>
    /// <param name="message"></param>
    private void OnDebug(string module, string message)
    {
        // The final formatting happens only when a handler is attached.
        if (_debug != null)
        {
            _debug(_name, string.Format(Lang.L0, module, message));
        }
    }

    /// <summary>
    ///     触发授权信息变更事件
    /// </summary>
    private void OnLicenseInfoChanged()
    {
        if (_licenseInfoChanged != null)
        {
            // Handlers receive the tracked list itself, not a copy.
            _licenseInfoChanged(_name, _licenses);
        }
    }

    /// <summary>
    ///     触发服务器断开连接事件
    /// </summary>
    /// <param name="message"></param>
    private void OnDisconnected(string message)
    {
        if (_disconnected != null)
        {
            _disconnected(_name, message);
        }
    }

    /// <summary>
    ///     触发通知消息事件
    /// </summary>
    /// <param name="code"></param>
    /// <param name="message"></param>
    private void OnNotified(int code, string message)
    {
        if (_notified != null)
        {
            _notified(_name, code, message);
        }
    }

    /// <summary>
    ///     创建消息
    /// </summary>
    /// <param name="v"></param>
    /// <param name="v2"></param>
    /// <returns></returns>
    private JsonObject CreateMessage(int v, int v2)
    {
        // Every message carries msgid and subid, default labels made of MsgCode_ and MsgSubCode_
        // followed by the numbers, and a createtime built from local time as
        // /Date(year,month,day,hour,minute,second,millisecond)/.
        var jsonObject = new JsonObject();
        jsonObject["msgid"] = new JsonProperty(v);
        jsonObject["msgidstr"] = new JsonProperty($"MsgCode_{v}");
        jsonObject["subid"] = new JsonProperty(v2);
        jsonObject["subidstr"] = new JsonProperty($"MsgSubCode_{v2}");
        jsonObject["createtime"] = new JsonProperty("/Date(" + DateTime.Now.ToString("yyyy,M,d,H,m,s,fff") + ")/");
        // Known pairs replace the default labels and unknown ones keep them, so (5, 12) becomes
        // GENERAL_RESULT with RELEASE_LICENSE_RESULT while (5, 1) keeps MsgSubCode_1.
        switch (v)
        {
            case 1:
                jsonObject["msgidstr"].SetValue("AUTH_REQUEST");
                switch (v2)
                {
                    case 0:
                        jsonObject["subidstr"].SetValue("AUTH_CODE_REQUEST");
                        break;
                    case 1:
                        jsonObject["subidstr"].SetValue("AUTH_CHALLENGE_REQUEST");
                        break;
                }

                break;
            case 2:
                jsonObject["msgidstr"].SetValue("GENERAL_TASK");
                switch (v2)
                {
                    case 0:
                        jsonObject["subidstr"].SetValue("VALIDATION_REQUEST");
                        break;
                    case 1:
                        jsonObject["subidstr"].SetValue("DOWNLOAD_REQUEST");
                        break;
                    case 2:
                        jsonObject["subidstr"].SetValue("HEARTBEAT_REQUEST");
                        break;
                    case 3:
                        jsonObject["subidstr"].SetValue("FLOATING_PSEUDO_MAP_REQUEST");
                        break;
                    case 4:
                        jsonObject["subidstr"].SetValue("PSEUDO_NODE_VERIFY_REQUEST");
                        break;
                    case 5:
                        jsonObject["subidstr"].SetValue("LICENSE_REQUEST");
                        break;
                    case 6:
                        jsonObject["subidstr"].SetValue("LICENSE_PANJUN_REQUEST");
                        break;
                    case 7:
                        jsonObject["subidstr"].SetValue("NODE_EXCEPTION_REPORT");
                        break;
                    case 8:
                        jsonObject["subidstr"].SetValue("EVENT_LOG_REQUEST");
                        break;
                }

                break;
            case 3:
                jsonObject["msgidstr"].SetValue("LICENSE_TASK");
                switch (v2)
                {
                    case 0:
                        jsonObject["subidstr"].SetValue("QUERY_LICENSE_REQUEST");
                        break;
                    case 1:
                        jsonObject["subidstr"].SetValue("GET_LICENSE_REQUEST");
                        break;
                    case 2:
                        jsonObject["subidstr"].SetValue("RELEASE_LICENSE_REQUEST");
                        break;
                    case 3:
                        jsonObject["subidstr"].SetValue("QUERY_ALL_LICENSE_REQUEST");
                        break;
                    case 4:
                        jsonObject["subidstr"].SetValue("QUERY_FREE_LICENSE_REQUEST");
                        break;
                    case 5:
                        jsonObject["subidstr"].SetValue("GET_LICENSE_PUBLIC_EX_REQUEST");
                        break;
                    case 6:
                        jsonObject["subidstr"].SetValue("RELEASE_LICENSE_PUBLIC_EX_REQUEST");
                        break;
                    case 7:
                        jsonObject["subidstr"].SetValue("CAN_GET_LICESNE_REQUEST");
                        break;
                    case 8:
                        jsonObject["subidstr"].SetValue("QUERY_ALL_PUBLIC_LICENSE_REQUEST");
                        break;
                    case 9:
                        jsonObject["subidstr"].SetValue("IGNORE_NET_LICENSE_REQUEST");
                        break;
                }

                break;
            case 4:
                jsonObject["msgidstr"].SetValue("SERVER_NOTIFY");
                switch (v2)
                {
                    case 0:
                        jsonObject["subidstr"].SetValue("SERVER_STATUS_NOTIFY");
                        break;
                    case 1:
                        jsonObject["subidstr"].SetValue("LICENSE_STATUS_NOTIFY");
                        break;
                    case 2:
                        jsonObject["subidstr"].SetValue("REBOOT_FOR_RESTORE_NOTIFY");
                        break;
                    case 3:
                        jsonObject["subidstr"].SetValue("DISCONNECT_NOTIFY");
                        break;
                    case 4:
                        jsonObject["subidstr"].SetValue("LICENSE_PANJUN_NOTIFY");
                        break;
                    case 5:
                        jsonObject["subidstr"].SetValue("LICENSE_PANJUN_LOGOUT_NOTIFY");
                        break;
                    case 6:
                        jsonObject["subidstr"].SetValue("PUBLIC_LICENSE_PANJUN_NOTIFY");
                        break;
                    case 7:
                        jsonObject["subidstr"].SetValue("PUBLIC_LICENSE_PANJUN_LOGOUT_NOTIFY");
                        break;
                    case 8:
                        jsonObject["subidstr"].SetValue("STOP_SERVER_NOTIFY");
                        break;
                    case 9:
                        jsonObject["subidstr"].SetValue("GENERAL_TASK_NOTIFY");
                        break;
                    case 10:
                        jsonObject["subidstr"].SetValue("UNKNOWN_NOTIFY");
                        break;
                }

                break;
            case 5:
                jsonObject["msgidstr"].SetValue("GENERAL_RESULT");
                switch (v2)
                {
                    case 0:
                        jsonObject["subidstr"].SetValue("FAILED_RESULT");
                        break;
                    case 2:
                        jsonObject["subidstr"].SetValue("VALIDATION_RESULT");
                        break;
                    case 3:
                        jsonObject["subidstr"].SetValue("DOWNLOAD_RESULT");
                        break;
                    case 4:
                        jsonObject["subidstr"].SetValue("HEARTBEAT_RESULT");
                        break;
                    case 5:
                        jsonObject["subidstr"].SetValue("FLOATING_PSEUDO_MAP_RESULT");
                        break;
                    case 6:
                        jsonObject["subidstr"].SetValue("PSEUDO_NODE_VERIFY_RESULT");
                        break;
                    case 7:
                        jsonObject["subidstr"].SetValue("LICENSE_RESULT");
                        break;
                    case 8:
                        jsonObject["subidstr"].SetValue("EVENT_LOG_RESULT");
                        break;
                    case 9:
                        jsonObject["subidstr"].SetValue("NODE_EXCEPTION_REPORT_RESULT");
                        break;
                    case 10:
                        jsonObject["subidstr"].SetValue("QUERY_LICENSE_RESULT");
                        break;
                    case 11:
                        jsonObject["subidstr"].SetValue("GET_LICENSE_RESULT");
                        break;
                    case 12:
                        jsonObject["subidstr"].SetValue("RELEASE_LICENSE_RESULT");
                        break;
                    case 13:
                        jsonObject["subidstr"].SetValue("QUERY_ALL_LICENSE_RESULT");
                        break;
                    case 14:
                        jsonObject["subidstr"].SetValue("QUERY_FREE_LICENSE_RESULT");
                        break;
                    case 15:
                        jsonObject["subidstr"].SetValue("GET_LICENSE_PUBLIC_EX_RESULT");
                        break;
                    case 16:
                        jsonObject["subidstr"].SetValue("RELEASE_LICENSE_PUBLIC_EX_RESULT");
                        break;
                    case 17:
                        jsonObject["subidstr"].SetValue("CAN_GET_LICENSE_RESULT");
                        break;
                    case 18:
                        jsonObject["subidstr"].SetValue("QUERY_ALL_PUBLIC_LICENSE_RESULT");
                        break;
                    case 19:
                        jsonObject["subidstr"].SetValue("IGNORE_NET_LICENSE_RESULT");
                        break;
                    case 20:
                        jsonObject["subidstr"].SetValue("QUERY_SELF_LICENSE_RESULT");
                        break;
                    case 21:
                        jsonObject["subidstr"].SetValue("QUERY_APP_STATUS_RESULT");
                        break;
                    case 22:
                        jsonObject["subidstr"].SetValue("QUERY_PUBLIC_APP_STATUS_RESULT");
                        break;
                    case 23:
                        jsonObject["subidstr"].SetValue("UNKNOWN_RESULT");
                        break;
                }

                break;
            // Code 0 is labelled UNKNOWN in both fields whatever the subid.
            case 0:
                jsonObject["msgidstr"].SetValue("UNKNOWN");
                jsonObject["subidstr"].SetValue("UNKNOWN");
                break;
        }

        return jsonObject;
    }

    /// <summary>
    ///     应答服务器的身份验证挑战
    /// </summary>
    /// <param name="v"></param>
    private void DoAuthCode(string v)
    {
        // Answers the server's logon challenge with msgid 3, subid 2, returning the received code
        // together with the value Utils.GetValidication derives from it; the server's verdict is
        // then handled in OnMessageReceived.
        var text = v;
        var validication = Utils.GetValidication(text);
        var jsonObject = CreateMessage(3, 2);
        jsonObject["data"] = new JsonProperty(new JsonObject());
        // With the default client name this sends VC.LicSDK.Default.
        jsonObject["data"]["Name"] = new JsonProperty("VC.LicSDK." + _clientName);
        jsonObject["data"]["Type"] = new JsonProperty((int)_clientType);
        // LongKeepTime and the coding text are sent as fixed values on every logon.
        jsonObject["data"]["LongKeepTime"] = new JsonProperty(30);
        jsonObject["data"]["coding"] = new JsonProperty("UTF - 8");
        jsonObject["data"]["license_code"] = new JsonProperty(v);
        jsonObject["data"]["license_validation"] = new JsonProperty(validication);
        if (_isLogJsonMessage)
        {
            OnDebug($"SDK_{Name}_DoAuthCode", string.Format(Lang.Lout00, jsonObject));
        }

        _lsc.SendPacket(jsonObject.ToString());
    }

    /// <summary>
    ///     等待会话应答
    /// </summary>
    /// <param name="sendResp"></param>
    /// <param name="requestSeq"></param>
    /// <returns></returns>
    private LicenseSession GetSession(string sendResp, long requestSeq)
    {
        // Finds the pending entry by label and sequence number; when none matches it returns null
        // at once without waiting.
        var session = _sessionList.FirstOrDefault(v => v.SiLqJgRwG() == sendResp && v.y7JyKGTAn() == requestSeq);
        if (session is not null)
        {
            int num;
            // Polls every 10 ms, up to Timeout times 100 polls, until oigt5hpc0 returns true; with
            // Timeout 5 that is at most 500 polls, about 5 seconds.
            for (num = 0; !session.oigt5hpc0() && num < _timeout * 100; num++)
            {
                Thread.Sleep(10);
            }

            // When the limit is reached the entry is marked through the same setters
            // OnMessageReceived uses for a failure, with code 500 and a Lang.L500 text naming the
            // label.
            if (num >= _timeout * 100)
            {
                lock (_syncSessionList)
                {
                    session.ReBoSDus0(false);
                    session.NTTWkHsML(true);
                    session.lslMZL4jB(500);
                    session.tZ7NYqeXs(string.Format(Lang.L500, session.SiLqJgRwG()));
                }
            }
        }

        return session;
    }

    /// <summary>
    ///     创建会话
    /// </summary>
    /// <param name="sendResp"></param>
    /// <returns></returns>
    private LicenseSession CreateSession(string sendResp)
    {
        // The logon label SendJsonMessage is unique by label and keeps the current sequence
        // number; any other label first advances _requestSeq, so successive requests get 1, 2, 3
        // and so on.
        LicenseSession session = null;
        if (sendResp == "SendJsonMessage")
        {
            session = _sessionList.FirstOrDefault(v => v.SiLqJgRwG() == sendResp);
        }
        else
        {
            _requestSeq++;
            session = _sessionList.FirstOrDefault(v => v.SiLqJgRwG() == sendResp && v.y7JyKGTAn() == _requestSeq);
        }

        // An older entry with the same key is removed so later lookups by label and number find
        // only the new one.
        if (session is not null)
        {
            lock (_syncSessionList)
            {
                _sessionList.Remove(session);
            }
        }

        // A new entry starts with ReBoSDus0 and NTTWkHsML both false; replies and timeouts later
        // set them through the same setters.
        session = new LicenseSession();
        session.u0M5B8UMB(sendResp);
        session.ReBoSDus0(false);
        session.NTTWkHsML(false);
        session.DOZwpO7Lp(_requestSeq);
        lock (_syncSessionList)
        {
            _sessionList.Add(session);
        }

        return session;
    }

    /// <summary>
    ///     检查连接与登录状态
    /// </summary>
    /// <returns></returns>
    private LicSDKReturn CheckState()
    {
        // Code 300 means Start has not created a client; code 400 means no logon success has been
        // received.
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        if (_lsc is null)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = 300;
            sdkReturn.Message = string.Format(Lang.L300);
            return sdkReturn;
        }

        if (!_isLoggedOn)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = 400;
            sdkReturn.Message = string.Format(Lang.L400);
            return sdkReturn;
        }

        return sdkReturn;
    }

    /// <summary>
    ///     解析许可列表
    /// </summary>
    /// <param name="jsonData"></param>
    /// <returns></returns>
    private LicSDKReturn ParseLicenses(JsonObject jsonData)
    {
        // Reads the server's data and data_valic texts as flat key:value lists; entries from data
        // become Share licenses and those from data_valic Monopolize licenses.
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        var list = new List<License>();
        try
        {
            if (jsonData["data"] is not null && jsonData["data"].GetValue() is not null)
            {
                var text = jsonData["data"].GetValue().ToString();
                // Braces are trimmed and the text is split on commas, then each part on colons, so
                // {"A":3,"B":"x"} gives A as Numeric 3 and B as Text x; a part that does not split
                // into exactly two pieces is skipped.
                text = text.Trim('{');
                text = text.Trim('}');
                var array = text.Split(new[]
                {
                    ','
                }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var text2 in array)
                {
                    var array2 = text2.Split(new[]
                    {
                        ':'
                    }, StringSplitOptions.RemoveEmptyEntries);
                    if (array2.Length != 2) continue;

                    var text3 = array2[0];
                    var text4 = array2[1];
                    var license = new License
                    {
                        Type = LicType.Share,
                        Name = text3.Trim('"').Trim('\'')
                    };
                    // A value wrapped in double or single quotes is Text with the quotes removed;
                    // anything else is Numeric.
                    if ((text4.StartsWith("\"") && text4.EndsWith("\"")) || (text4.StartsWith("'") && text4.EndsWith("'")))
                    {
                        license.DataType = LicDataType.Text;
                        license.Value = text4.Trim('"').Trim('\'');
                    }
                    else
                    {
                        license.DataType = LicDataType.Numeric;
                        // The text false maps to 0; any other non-integer text makes int.Parse
                        // throw, which fails the whole parse with code 700 and discards every
                        // entry read so far.
                        if (text4.ToLower() == "false")
                        {
                            license.Value = 0;
                        }
                        else
                        {
                            license.Value = int.Parse(text4);
                        }
                    }

                    list.Add(license);
                }
            }

            // Same rules as for data, but the entries are marked Monopolize.
            if (jsonData["data_valic"] is not null && jsonData["data_valic"].GetValue() is not null)
            {
                var text = jsonData["data_valic"].GetValue().ToString();
                text = text.Trim('{');
                text = text.Trim('}');
                var array = text.Split(new[]
                {
                    ','
                }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var text2 in array)
                {
                    var array2 = text2.Split(new[]
                    {
                        ':'
                    }, StringSplitOptions.RemoveEmptyEntries);
                    if (array2.Length != 2) continue;

                    var text3 = array2[0];
                    var text4 = array2[1];
                    var license = new License
                    {
                        Type = LicType.Monopolize,
                        Name = text3.Trim('"').Trim('\'')
                    };
                    if ((text4.StartsWith("\"") && text4.EndsWith("\"")) || (text4.StartsWith("'") && text4.EndsWith("'")))
                    {
                        license.DataType = LicDataType.Text;
                        license.Value = text4.Trim('"').Trim('\'');
                    }
                    else
                    {
                        license.DataType = LicDataType.Numeric;
                        if (text4.ToLower() == "false")
                        {
                            license.Value = 0;
                        }
                        else
                        {
                            license.Value = int.Parse(text4);
                        }
                    }

                    list.Add(license);
                }
            }
        }
        catch (Exception ex)
        {
            sdkReturn.Result = false;
            sdkReturn.Code = 700;
            sdkReturn.Message = string.Format(Lang.L1, ex.Message);
            return sdkReturn;
        }

        // Entries from both sections are returned together in ListValue, data entries first.
        sdkReturn.ListValue = list.ToArray();
        return sdkReturn;
    }

    /// <summary>
    ///     生成许可请求数据
    /// </summary>
    /// <param name="listLicenses"></param>
    /// <returns></returns>
    private LicSDKReturn BuildLicenseData(IEnumerable<License> listLicenses)
    {
        // Builds the request body with Share licenses under data and Monopolize ones under
        // data_valic, each keyed by name with its RequestValue; licenses of any other type are
        // left out.
        var sdkReturn = new LicSDKReturn
        {
            Result = true
        };
        try
        {
            var jsonObject = new JsonObject();
            foreach (var item in listLicenses)
            {
                if (item.Type == LicType.Share)
                {
                    if (jsonObject["data"] == null)
                    {
                        jsonObject["data"] = new JsonProperty(new JsonObject());
                    }

                    if (item.DataType == LicDataType.Numeric)
                    {
                        jsonObject["data"][item.Name] = new JsonProperty(item.RequestValue);
                    }
                    else
                    {
                        // Text values are sent wrapped in double quotes, matching the way
                        // ParseLicenses tells text from numbers in replies.
                        jsonObject["data"][item.Name] = new JsonProperty("\"" + item.RequestValue + "\"");
                    }
                }

                if (item.Type == LicType.Monopolize)
                {
                    if (jsonObject["data_valic"] == null)
                    {
                        jsonObject["data_valic"] = new JsonProperty(new JsonObject());
                    }

                    if (item.DataType == LicDataType.Numeric)
                    {
                        jsonObject["data_valic"][item.Name] = new JsonProperty(item.RequestValue);
                    }
                    else
                    {
                        jsonObject["data_valic"][item.Name] = new JsonProperty("\"" + item.RequestValue + "\"");
                    }
                }
            }

            // The body is returned as text, and the caller wraps it in a new JsonObject under the
            // message's data field.
            sdkReturn.StringValue = jsonObject.ToString();
            return sdkReturn;
        }
        catch (Exception ex)
        {
            // A failure, such as a null entry in the list, returns code 200.
            sdkReturn.Result = false;
            sdkReturn.Code = 200;
            sdkReturn.Message = string.Format(Lang.L1, ex.Message);
            return sdkReturn;
        }
    }

    /// <summary>
    ///     处理服务器消息
    /// </summary>
    /// <param name="sCommand"></param>
    /// <param name="jsPackage"></param>
    private void OnMessageReceived(string sCommand, string jsPackage)
    {
        // Routes each package from the client by msgid and subid; every error is logged rather
        // than thrown back into the connection.
        var module = $"OnMessageReceived.{sCommand}";
        try
        {
            var jsonPackage = new JsonObject(jsPackage);
            var num = Convert.ToInt32(jsonPackage["msgid"].GetValue());
            var num2 = Convert.ToInt32(jsonPackage["subid"].GetValue());
            if (_isLogJsonMessage)
            {
                OnDebug(module, string.Format(Lang.LOut1, num, num2, jsPackage));
            }

            switch (num)
            {
                case 3:
                    switch (num2)
                    {
                        // The logon challenge: the server's license_code is answered at once.
                        case 1:
                            DoAuthCode(jsonPackage["data"]["license_code"].GetValue().ToString());
                            break;
                        // Logon success completes the SendJsonMessage entry with code 0 and the
                        // reply's createtime, and sets _isLoggedOn so CheckState passes.
                        case 3:
                            {
                                var createTime = jsonPackage["createtime"].GetValue().ToString();
                                var session = _sessionList.FirstOrDefault(v => v.SiLqJgRwG() == "SendJsonMessage");

                                if (session is not null)
                                {
                                    lock (_syncSessionList)
                                    {
                                        session.ReBoSDus0(true);
                                        session.lslMZL4jB(0);
                                        session.tZ7NYqeXs(createTime);
                                        session.NTTWkHsML(true);
                                    }
                                }

                                _isLoggedOn = true;
                                OnDebug(module, string.Format(Lang.L2000));
                                break;
                            }
                        // Logon failures complete the same entry with code 401 and the whole
                        // package, from which ConnectAndLogon reads ErrorCode and ErrorMessage.
                        case 0:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 9:
                            {
                                var session = _sessionList.FirstOrDefault(v => v.SiLqJgRwG() == "SendJsonMessage");

                                if (session is not null)
                                {
                                    lock (_syncSessionList)
                                    {
                                        session.ReBoSDus0(false);
                                        session.lslMZL4jB(401);
                                        session.tZ7NYqeXs(jsPackage);
                                        session.NTTWkHsML(true);
                                    }
                                }

                                OnDebug(module, string.Format(Lang.L2002, num2));
                                break;
                            }
                    }

                    break;
                // Server notifications are passed to Notified with their subid and subidstr.
                case 4:
                    {
                        var subIdText = jsonPackage["subidstr"].GetValue().ToString();
                        OnNotified(num2, subIdText);
                        break;
                    }
                case 5:
                    switch (num2)
                    {
                        // Request replies are matched to their GetSession entry by sn: errcode 0
                        // completes it with code 0 and anything else with code 600, and the whole
                        // package is stored in either case for the waiting method to parse; other
                        // subids of msgid 5 and replies with no matching entry are ignored.
                        case 3:
                        case 5:
                        case 7:
                        case 9:
                        case 11:
                        case 13:
                            {
                                var sessionId = Convert.ToInt32(jsonPackage["sn"].GetValue());
                                var errorCode = Convert.ToInt32(jsonPackage["errcode"].GetValue());
                                var session = _sessionList.FirstOrDefault(v => v.SiLqJgRwG() == "GetSession" && v.y7JyKGTAn() == sessionId);

                                if (session is not null)
                                {
                                    lock (_syncSessionList)
                                    {
                                        if (errorCode != 0)
                                        {
                                            session.ReBoSDus0(false);
                                            session.lslMZL4jB(600);
                                        }
                                        else
                                        {
                                            session.ReBoSDus0(true);
                                            session.lslMZL4jB(0);
                                        }

                                        session.tZ7NYqeXs(jsPackage);
                                        session.NTTWkHsML(true);
                                    }
                                }

                                break;
                            }
                    }

                    break;
            }
        }
        catch (Exception ex)
        {
            OnDebug(module, string.Format(Lang.L1, ex.Message));
        }
    }

    /// <summary>
    ///     处理连接状态信息
    /// </summary>
    /// <param name="sCommand"></param>
    /// <param name="jsPackage"></param>
    private void OnStatusReported(string sCommand, string jsPackage)
    {
        // Status reports from the client are only forwarded to Debug, under a module name built
        // from the command.
        OnDebug("OnStatusReported_" + sCommand, jsPackage);
    }

    /// <summary>
    ///     连接断开时清空许可值
    /// </summary>
    private void OnConnectionLost()
    {
        // On a lost connection every tracked value is reset, numeric to 0 and text to empty, while
        // the names are kept so the monitor can request them again.
        foreach (var license in _licenses)
        {
            if (license.DataType == LicDataType.Numeric)
            {
                license.Value = 0;
            }
            else
            {
                license.Value = string.Empty;
            }
        }

        OnLicenseInfoChanged();
        // The disconnect text carries the local time formatted through Lang.LNotify2.
        OnDisconnected(string.Format(Lang.LNotify2, DateTime.Now));
    }
}
