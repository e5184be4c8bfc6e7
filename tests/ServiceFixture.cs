/*
 * Starts the recorder process and the service once for all test classes in the "service"
 * collection. It gives them a WCF client to the service, the running server object, a database
 * query helper and a polling helper. The constructor launches the recorder first, starts the
 * service through its non-public OnStart, then builds the client. Dispose stops the service before
 * it kills the recorder. The flags it sets on SDKServer are static, so they hold for every test
 * sharing this fixture.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using VCLogWebSDK;
using Xunit;

// Starts the recorder stand-in and the service in-process through SDKService's own start.
public class ServiceFixture : IDisposable
{
    public const string Odbc = "Driver={MariaDB Unicode};Server=127.0.0.1;Port=3306;Uid=sdk;Pwd=sdkpass;";
    private readonly Process mRecorder;
    private readonly ServiceBase mService;
    public IWebSDK Client { get; }

    public ServiceFixture()
    {
        string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Recorder/bin/Debug/net48/RecorderStandIn.exe"));
        // Runs the recorder under mono on port 3020, the port the connector test dials; stdout is
        // redirected and drained at once so the child never blocks on a full pipe.
        mRecorder = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 3020") { UseShellExecute = false, RedirectStandardOutput = true });
        mRecorder.BeginOutputReadLine();
        Thread.Sleep(1500);
        // SDKService is looked up by name in SDKServer's assembly, and the true argument lets
        // Activator use its non-public constructor.
        mService = (ServiceBase)Activator.CreateInstance(typeof(SDKServer).Assembly.GetType("VCLogWebSDK.SDKService"), true);
        Invoke("OnStart", new object[] { new string[0] });
        Thread.Sleep(1500);
        // The XML backup worker runs (SaveUpdateDatainXMLFile=1); the other tests write to the database.
        SDKServer.m_bSaveUpdateDatainXMLFile = false;
        Client = new ChannelFactory<IWebSDK>(new BasicHttpBinding(), "http://127.0.0.1:8733/WebSDK").CreateChannel();
    }

    public SDKServer Server => (SDKServer)mService.GetType().GetField("mSDKServer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mService);

    // Tests begin behind the licence check, after the licence worker's first check.
    public IWebSDK Licensed()
    {
        // Only sets the static flag, so it licenses every caller, including clients that other
        // tests open.
        SDKServer.m_bHasLicense = true;
        return Client;
    }

    public static DataTable Query(string sql)
    {
        using (var conn = new OdbcConnection(Odbc))
        using (var adapter = new OdbcDataAdapter(sql, conn))
        {
            var table = new DataTable();
            adapter.Fill(table);
            return table;
        }
    }

    /// <summary>
    /// Polls up to 300 times at 20 ms, about six seconds, then checks the condition once more so
    /// that a timeout fails the test.
    /// </summary>
    public static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 300 && !condition(); i++)
            Thread.Sleep(20);
        Assert.True(condition());
    }

    private void Invoke(string method, object[] args)
    {
        typeof(SDKServer).Assembly.GetType("VCLogWebSDK.SDKService")
            .GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mService, args);
    }

    public void Dispose()
    {
        Invoke("OnStop", new object[0]);
        if (!mRecorder.HasExited) mRecorder.Kill();
    }
}

/// <summary>
/// Every class marked [Collection("service")] shares the one ServiceFixture instance, and xUnit
/// runs those classes one after another.
/// </summary>
[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
