/*
 * Opens extra WCF hosts for VCLogService and WebSDK3, one in each test, and drives them against
 * the fixture's recorder. VCLogService answers with plain ints (1 or -1) and with strings that
 * start with "ERROR" and a tab-separated code. WebSDK3 returns result objects and pushes recorder
 * events to duplex subscribers. Each host is closed in finally so that the next test can open the
 * same address again.
 */
using System.Collections.Generic;
using System.ServiceModel;
using VCLogWebSDK;
using Xunit;

[Collection("service")]
public class VersionTests
{
    private readonly ServiceFixture mFixture;
    public VersionTests(ServiceFixture fixture) { mFixture = fixture; }

    [Fact]
    public void VCLogServiceAnswersStringAndIntForms()
    {
        // ServiceHost gets only the type, so its endpoints come from the application
        // configuration; the client addresses below must match them.
        var host = new ServiceHost(typeof(VCLogService));
        host.Open();
        try
        {
            var svc = new ChannelFactory<IVCLogService>(new BasicHttpBinding(), "http://127.0.0.1:8733/VCLogService").CreateChannel();
            mFixture.Licensed();
            Assert.Equal(1, svc.StartRecord("8003", ""));
            // The reference appears only after the recorder answers, so the test polls until it
            // carries the V01003 prefix expected for extension 8003.
            ServiceFixture.Until(() => svc.GetRefID("8003").StartsWith("V01003"));
            string refId = svc.GetRefID("8003");
            Assert.Equal(1, svc.PauseRecord("8003", ""));
            Assert.Equal(1, svc.ResumeRecord("8003", ""));
            Assert.Equal(1, svc.AgentLogin("8003", "B7"));
            Assert.Equal(1, svc.UpdateRecordDataByID(refId, "{\"CustomerID\":31}"));
            Assert.Equal(1, svc.UpdateRecordDataExt("8003", "{\"CustomerID\":32}"));
            Assert.Equal(1, svc.StopRecord("8003", ""));
            Assert.Equal(1, svc.Agentlogout("8003"));
            Assert.StartsWith("http://127.0.0.1:8080/", svc.GetFileHttpPath(refId));
            Assert.Equal("[{\"VoiceID\":1,\"ChannelID\":3}]", svc.GetChannelByExt("8003"));
            Assert.Equal(-1, svc.StartRecord("1234", ""));
            // The string-returning calls report errors as text, with the code after a tab.
            Assert.StartsWith("ERROR\t-130", svc.GetChannelByExt("1234"));
            Assert.Equal(-1, svc.UpdateRecordDataByID(refId, "{bad"));

            ServiceFixture.Query("replace into VCLog.RECORDORIGINALDATA (recordreference, startrecordtime, ReservedOne) values ('V0100320190101080000001','2019-01-01 08:00:00','Fay')");
            Assert.Contains("\"RefID\":\"V0100320190101080000001\"", svc.GetRecordListByStartRecordTime("2019-01-01", "2019-01-02"));
            Assert.StartsWith("ERROR\t-400", svc.GetRecordListByStartRecordTime("yesterday", "2019-01-02"));
            Assert.Contains("\"CustomerName\":\"Fay\"", svc.GetRecordList("2019-01-01", "2019-01-02", "{\"CustomerName\":\"Fay\"}"));
            Assert.Contains("/", svc.GetFilePathbyReservedFields("Fay"));
        }
        finally
        {
            host.Close();
        }
    }

    /// <summary>
    /// Collects duplex callbacks, which arrive on WCF threads, so both the list and Count go
    /// through the same lock.
    /// </summary>
    private class Callback : IWebSDKCallback
    {
        public readonly List<WebSDKEventArgs> Events = new List<WebSDKEventArgs>();
        public void WebSDKEvent(WebSDKEventArgs e) { lock (Events) Events.Add(e); }
        public int Count { get { lock (Events) return Events.Count; } }
    }

    [Fact]
    public void WebSDK3SendsRecorderEventsToSubscribers()
    {
        var host = new ServiceHost(typeof(WebSDK3));
        host.Open();
        try
        {
            // a subscriber that goes away without unsubscribing is dropped and the others still get their events
            var gone = new DuplexChannelFactory<IWebSDK3>(new InstanceContext(new Callback()), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:8734/WebSDK3").CreateChannel();
            Assert.True(gone.SubscribeEvent().Result);
            ((ICommunicationObject)gone).Abort();
            var callback = new Callback();
            var factory = new DuplexChannelFactory<IWebSDK3>(new InstanceContext(callback), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:8734/WebSDK3");
            var sdk = factory.CreateChannel();
            mFixture.Licensed();
            Assert.Equal("127.0.0.1", sdk.GetVoiceIPByVoiceID(1).StringValue);
            Assert.True(sdk.SubscribeEvent().Result);
            Assert.True(sdk.StartRecord("8001", "").Result);
            Assert.True(sdk.PauseRecordF("8001", "").Result);
            Assert.True(sdk.ResumeRecord("8001", "").Result);
            Assert.True(sdk.StopRecord("8001", "").Result);
            ServiceFixture.Until(() => callback.Count == 4);
            lock (callback.Events)
            {
                Assert.Equal(new[] { 1, 3, 4, 0 }, callback.Events.ConvertAll(e => e.Code));
                Assert.Contains("\"Extension\":\"8001\"", callback.Events[0].StringValue);
            }
            Assert.Equal("Idle", sdk.GetExtensionStatus("8001").StringValue);
            // WebSDKEvent is a static delegate, so its invocation list counts the handlers
            // attached in the whole process at this point.
            Assert.Equal(2, WebSDK3.WebSDKEvent.GetInvocationList().Length);

            // After unsubscribing, a full start and stop is followed through the status only, and
            // the callback count must stay at four.
            Assert.True(sdk.UnsubscribeEvent().Result);
            Assert.True(sdk.StartRecord("8001", "").Result);
            ServiceFixture.Until(() => sdk.GetExtensionStatus("8001").StringValue == "Recording");
            sdk.StopRecord("8001", "");
            ServiceFixture.Until(() => sdk.GetExtensionStatus("8001").StringValue == "Idle");
            Assert.Equal(4, callback.Count);
            ((ICommunicationObject)sdk).Abort();
        }
        finally
        {
            host.Close();
        }
    }
}
