/*
 * Drives the fixture's IWebSDK client and SDKServer's static state: recorder-driven call status,
 * the extension cache, the customer-field table, record lists, parameter codes and the licence
 * gate. Some tests bypass the recorder by pushing raw text into SDKServer's receive queue or by
 * reading its cache list, each time under the lock the server uses for it. Results come back as
 * objects with Result, Code, Message, StringValue and IntValue, and the tests compare codes only
 * as numbers. ClientContractTests checks that two other client interface types reach the same
 * endpoint.
 */
using System.Collections.Generic;
using System.Linq;
using VCLogWebSDK;
using Xunit;

[Collection("service")]
public class WebSDKTests
{
    private readonly ServiceFixture mFixture;
    public WebSDKTests(ServiceFixture fixture) { mFixture = fixture; }

    private static string RefOf(IWebSDK sdk, string ext) => sdk.GetRefID(ext).StringValue;

    [Fact]
    public void HostAnswersVoiceIPAndChannels()
    {
        var sdk = mFixture.Licensed();
        Assert.Equal("127.0.0.1", sdk.GetVoiceIPByVoiceID(1).StringValue);
        // An unknown voice ID comes back with code -110 instead of an address.
        Assert.Equal(-110, sdk.GetVoiceIPByVoiceID(99).Code);
        Assert.Equal("[{\"VoiceID\":1,\"ChannelID\":2}]", sdk.GetChannelByExt("8002").StringValue);
    }

    [Fact]
    public void RecorderEventsUpdateCacheDatabaseAndRaiseEvents()
    {
        var sdk = mFixture.Licensed();
        var events = new List<WebSDKEventArgs>();
        System.Action<WebSDKEventArgs> handler = e => { lock (events) events.Add(e); };
        // SDKEvent is static, so the handler is removed in finally; if it stayed attached, it
        // would keep collecting events in later tests.
        SDKServer.SDKEvent += handler;
        try
        {
            Assert.True(sdk.StartRecord("8001", "").Result);
            // The recorder answers asynchronously, so each state change is polled for rather than
            // read right after the call.
            ServiceFixture.Until(() => sdk.GetExtensionStatus("8001").StringValue == "Recording");
            string refId = RefOf(sdk, "8001");
            Assert.StartsWith("V01001", refId);
            Assert.Contains("\"Extension\":\"8001\"", sdk.GetCallInfoByRefID(refId).StringValue);
            // The mapping reaches the database later than the cache, so this polls the VCLOGSDK
            // table until a row for 8001 carries the same reference.
            ServiceFixture.Until(() => ServiceFixture.Query("select RecordReferences from VCLOGSDK.ExtRefIDMapping where extention='8001'").Rows.Cast<System.Data.DataRow>().Any(r => (string)r[0] == refId));

            sdk.PauseRecord("8001", "");
            ServiceFixture.Until(() => sdk.GetExtensionStatus("8001").IntValue == 3);
            sdk.ResumeRecordF("8001", "");
            ServiceFixture.Until(() => sdk.GetExtensionStatus("8001").StringValue == "Recording");
            sdk.StopRecordF("8001", "");
            ServiceFixture.Until(() => sdk.GetExtensionStatus("8001").StringValue == "Idle");
            // Matching "StopRecordTime":"2 only checks that a stop time beginning with a year
            // digit was filled in.
            Assert.Contains("\"StopRecordTime\":\"2", sdk.GetCallInfoByExt("8001").StringValue);
            // Events are filtered by this call's reference, so events that workers or other calls
            // raise in the meantime do not count.
            ServiceFixture.Until(() => { lock (events) return events.Count(e => e.StringValue.Contains(refId)) == 4; });
            lock (events) Assert.Equal(new[] { 1, 3, 4, 0 }, events.Where(e => e.StringValue.Contains(refId)).Select(e => e.Code));
        }
        finally
        {
            SDKServer.SDKEvent -= handler;
        }
    }

    /// <summary>
    /// Puts a buffer into the server's receive queue as if the recorder at voiceIP had sent it,
    /// taking QueueReceiveInfoLocker as the server does.
    /// </summary>
    private static void Receive(string voiceIP, string text)
    {
        byte[] bytes = System.Text.Encoding.Default.GetBytes(text);
        lock (SDKServer.QueueReceiveInfoLocker)
            SDKServer.QueueReceiveInfo.Enqueue(new VCLogWebSDK.Model.ReceiveInfo { VoiceIP = voiceIP, Buffer = bytes, Size = bytes.Length });
    }

    /// <summary>
    /// Cache keys are "SI_" plus the extension; the method returns null when no entry exists or
    /// when its object is not a CallInfo.
    /// </summary>
    private static VCLogWebSDK.Model.CallInfo Cached(string ext)
    {
        lock (SDKServer.ListExtRefMappingLocker)
            return SDKServer.m_ListExtCallInfoMappings.FirstOrDefault(c => c.Key == "SI_" + ext)?.Obj as VCLogWebSDK.Model.CallInfo;
    }

    [Fact]
    public void PartLinesStayWithTheirRecorder()
    {
        Receive("127.0.0.1", "record=1;refno=V0100120261218000000301;exten");
        Receive("127.0.0.9", "record=1;refno=V0900120261218000000302;extension=9102;\r\n");
        Receive("127.0.0.1", "sion=9101;\r\n");
        ServiceFixture.Until(() => Cached("9101") != null && Cached("9102") != null);
        Assert.Equal("V0100120261218000000301", Cached("9101").Reference);
        Assert.Equal("127.0.0.1", Cached("9101").VoiceIP);
        Assert.Equal("V0900120261218000000302", Cached("9102").Reference);
        Assert.Equal("127.0.0.9", Cached("9102").VoiceIP);
    }

    [Fact]
    public void StoppedConnectorIsDisconnected()
    {
        var connector = new VCLog6Connector();
        // Port 3020 is where the fixture started the recorder.
        Assert.True(connector.Connect("127.0.0.1", 3020));
        connector.Stop();
        Assert.False(connector.IsConnected);
    }

    [Fact]
    public void RefIDFromDatabaseAndFileHttpPath()
    {
        var sdk = mFixture.Licensed();
        // Extension 7001 has no cached call, so its reference can only come from this mapping row.
        ServiceFixture.Query("replace into VCLOGSDK.ExtRefIDMapping values ('7001','V0200220261201101010001','127.0.0.2')");
        Assert.Equal("V0200220261201101010001", RefOf(sdk, "7001"));
        Assert.Equal(-140, sdk.GetRefID("7999").Code);
        string url = sdk.GetFileHttpPath("V0200220261201101010001").StringValue;
        string path = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(url.Substring(22, url.Length - 26)));
        Assert.StartsWith("http://127.0.0.1:8080/", url);
        Assert.Equal("20261201/02/002/V0200220261201101010001", path);
    }

    [Fact]
    public void StartRecordWithDataStoresItAndUpdatesSendCallInfo()
    {
        var sdk = mFixture.Licensed();
        var ret = sdk.StartRecord("8002", "{\"CustomerID\":5,\"CustomerName\":\"Ann\"}");
        Assert.True(ret.Result, ret.Message);
        string refId = RefOf(sdk, "8002");
        var row = ServiceFixture.Query($"select CustomerID, CustomerName, State from VCLOGSDK.CustomerField where RecordReference='{refId}'").Rows[0];
        Assert.Equal(5, row[0]);
        Assert.Equal("Ann", row[1]);

        Assert.True(sdk.UpdateRecordDataByID(refId, "{\"CustomerName\":\"Bob\",\"CallerNo\":\"5550001\",\"Unmapped\":1}").Result);
        row = ServiceFixture.Query($"select CustomerID, CustomerName, CallerNo from VCLOGSDK.CustomerField where RecordReference='{refId}'").Rows[0];
        Assert.Equal("Bob", row[1]);
        Assert.Equal("5550001", row[2]);
        // The extension's current reference selects the same row, so only CustomerID changes.
        Assert.True(sdk.UpdateRecordDataByExt("8002", "{\"CustomerID\":6}").Result);
        Assert.Equal(6, ServiceFixture.Query($"select CustomerID from VCLOGSDK.CustomerField where RecordReference='{refId}'").Rows[0][0]);

        Assert.True(sdk.AgentLogin("8002", "A42").Result);
        sdk.StopRecord("8002", "");
        ServiceFixture.Until(() => sdk.GetExtensionStatus("8002").StringValue == "Idle");
        string info = sdk.GetCallInfoByExt("8002").StringValue;
        Assert.Contains("\"CallerID\":\"5550001\"", info);
        Assert.Contains("\"AgentID\":\"A42\"", info);
        Assert.True(sdk.Agentlogout("8002").Result);
    }

    [Fact]
    public void RecordListAndReservedFields()
    {
        var sdk = mFixture.Licensed();
        // replace into keeps reruns from adding rows; ReservedOne is read back as CustomerName and
        // CustomerID is carried as a number.
        ServiceFixture.Query("replace into VCLog.RECORDORIGINALDATA (recordreference, startrecordtime, extension, ReservedOne, CustomerID) values ('V0100320200101080000001','2020-01-01 08:00:00','8003','Carol',11), ('V0100320200101090000002','2020-01-01 09:00:00','8003','Dan',12)");
        var all = sdk.GetRecordListByStartRecordTime("2020-01-01 00:00:00", "2020-01-02 00:00:00");
        Assert.Equal(2, all.IntValue);
        Assert.Contains("{\"RefID\":\"V0100320200101090000002\",\"StartTime\":\"", all.StringValue);
        Assert.Contains("\"CustomerID\":12,\"CustomerName\":\"Dan\"}", all.StringValue);
        // The filter key Nobody matches no column and does not narrow the result, so only the
        // CustomerName filter takes effect and leaves Carol alone.
        var some = sdk.GetRecordList("2020-01-01 00:00:00", "2020-01-02 00:00:00", "{\"CustomerName\":\"Carol\",\"Nobody\":1}");
        Assert.Equal(1, some.IntValue);
        Assert.Equal(-400, sdk.GetRecordList("yesterday", "2020-01-02", "").Code);
        // The C# literal sends 'Say "hi" \\o/' to the database, which stores Say "hi" \o/; the
        // list must return it JSON-escaped as Say \"hi\" \\o/.
        ServiceFixture.Query("replace into VCLog.RECORDORIGINALDATA (recordreference, startrecordtime, extension, ReservedOne) values ('V0100320200201080000001','2020-02-01 08:00:00','8003','Say \"hi\" \\\\o/')");
        Assert.Contains("\"CustomerName\":\"Say \\\"hi\\\" \\\\o/\"", sdk.GetRecordListByStartRecordTime("2020-02-01 00:00:00", "2020-02-02 00:00:00").StringValue);

        // A plain value is matched against the reserved field, and a JSON value against its named
        // column, here CustomerID 11.
        Assert.Equal("V0100320200101090000002", sdk.GetRefIDByReservedField("Dan").StringValue);
        Assert.Equal("V0100320200101080000001", sdk.GetRefIDByReservedField("{\"CustomerID\":11}").StringValue);
        Assert.Equal(-100, sdk.GetRefIDByReservedField("Nobody").Code);
        Assert.StartsWith("20200101/01/003/", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(sdk.GetFilePathbyReservedFields("Carol").StringValue.Split('/')[3].Replace(".wav", ""))));
    }

    [Fact]
    public void ParameterRules()
    {
        var sdk = mFixture.Licensed();
        Assert.Equal(-400, sdk.GetRefID("").Code);
        Assert.Equal(-400, sdk.UpdateRecordDataByID("V01", "{bad").Code);
        Assert.Equal(-400, sdk.UpdateRecordDataByID("V01", "{\"Unmapped\":1}").Code);
        Assert.Equal(-130, sdk.StartRecord("1234", "").Code);
        Assert.Equal(-130, sdk.GetChannelByExt("1234").Code);
        Assert.Equal(-900, sdk.SaveRecordFile("V01").Code);
    }

    [Fact]
    public void LicenceRefusedAnswersNoLicense()
    {
        string msg = string.Empty;
        // m_nVoiceVersion is static, so it is saved here and put back in finally even when the
        // assertion fails.
        int version = SDKServer.m_nVoiceVersion;
        Assert.False(LicenseOperator.CheckLicense(ref msg));
        Assert.StartsWith("No valid license.", msg);
        // With version 7 the check fails at an earlier step, and msg starts with "Logon fail."
        // instead.
        SDKServer.m_nVoiceVersion = 7;
        try { Assert.False(LicenseOperator.CheckLicense(ref msg)); }
        finally { SDKServer.m_nVoiceVersion = version; }
        Assert.StartsWith("Logon fail.", msg);

        // This turns the licence off for the shared fixture; the next test that calls Licensed
        // turns it on again.
        SDKServer.m_bHasLicense = false;
        var sdk = mFixture.Client;
        foreach (var ret in new[] { sdk.GetRefID("8001"), sdk.StartRecord("8001", ""), sdk.GetChannelByExt("8001"), sdk.GetRecordList("2020-01-01", "2020-01-02", "") })
        {
            Assert.Equal(-2, ret.Code);
            Assert.Equal("NO LICENSE", ret.Message);
        }
        // GetVoiceIPByVoiceID still answers without a licence, so it sits outside the licence
        // check.
        Assert.Equal("127.0.0.1", sdk.GetVoiceIPByVoiceID(1).StringValue);
    }
}

[Collection("service")]
public class ClientContractTests
{
    public ClientContractTests(ServiceFixture fixture) { fixture.Licensed(); }

    [Fact]
    public void CallerReachesTheHostThroughTheClientContracts()
    {
        var address = new System.ServiceModel.EndpointAddress("http://127.0.0.1:8733/WebSDK");
        var binding = new System.ServiceModel.BasicHttpBinding();
        // A client interface from another assembly is bound to the same address and binding, and
        // its calls work only while its contract matches the service's on the wire.
        var client = new System.ServiceModel.ChannelFactory<DranoRen.WebSDK.IWebSDK>(binding, address).CreateChannel();
        Assert.Equal("127.0.0.1", client.GetVoiceIPByVoiceID(1).StringValue);
        Assert.Equal(-110, client.GetVoiceIPByVoiceID(42).Code);
        Assert.Equal("[{\"VoiceID\":1,\"ChannelID\":3}]", client.GetChannelByExt("8003").StringValue);
        // A second client interface type is checked the same way against the same endpoint.
        var older = new System.ServiceModel.ChannelFactory<VelriMex.JalvaVoWebSDK.IWebSDK>(binding, address).CreateChannel();
        Assert.Equal("127.0.0.1", older.GetVoiceIPByVoiceID(1).StringValue);
    }
}
