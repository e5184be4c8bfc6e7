/*
 * Checks the service's background workers and the customer-field data layer against the database,
 * and the log writer against the file system. Tests change static SDKServer settings (the delete
 * flag, reserved days, table and key names, the XML switch) and put them back in finally, because
 * every test in the collection shares them. Worker results are awaited with ServiceFixture.Until
 * because the workers run on their own schedule. LogTests stand alone, build their own LogOperator
 * and remove leftover folders first so that reruns start empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using VCLogWebSDK;
using VCLogWebSDK.Model;
using Xunit;

[Collection("service")]
public class WorkerTests
{
    private readonly ServiceFixture mFixture;
    public WorkerTests(ServiceFixture fixture) { mFixture = fixture; }

    /// <summary>
    /// Returns the boxed State of the row, or null when no row exists; a null result is how the
    /// tests detect a deleted row.
    /// </summary>
    private static object State(string refId) =>
        ServiceFixture.Query($"select State from VCLOGSDK.CustomerField where RecordReference='{refId}'").Rows.Cast<System.Data.DataRow>().Select(r => r[0]).FirstOrDefault();

    [Fact]
    public void UpdateOriginalDataCopiesCustomerFieldsAndGivesUpOnMissingRecords()
    {
        // Only the first reference gets a recording row; the second has nothing its fields could
        // be copied into.
        ServiceFixture.Query("replace into VCLog.RECORDORIGINALDATA (recordreference, startrecordtime, extension) values ('V0100120210101080000001','2021-01-01 08:00:00','8001')");
        // Deleting first makes the insert repeatable and starts both rows at State 0.
        ServiceFixture.Query("delete from VCLOGSDK.CustomerField where RecordReference in ('V0100120210101080000001','V0100120210101080000099')");
        ServiceFixture.Query("insert into VCLOGSDK.CustomerField (RecordReference, State, CustomerID, CustomerName, CallerNo) values ('V0100120210101080000001', 0, 21, 'Eve', '5550002'), ('V0100120210101080000099', 0, 22, 'Nobody', NULL)");

        // Equals compares the boxed value; == on the object would compare references and never
        // match 1.
        ServiceFixture.Until(() => Equals(State("V0100120210101080000001"), 1));
        // The worker must copy CustomerID as it is, CustomerName into ReservedOne and CallerNo
        // into ReservedTwo.
        var row = ServiceFixture.Query("select CustomerID, ReservedOne, ReservedTwo from VCLog.RECORDORIGINALDATA where recordreference='V0100120210101080000001'").Rows[0];
        Assert.Equal(21, row[0]);
        Assert.Equal("Eve", row[1]);
        Assert.Equal("5550002", row[2]);
        // TryUpdateRecordTimes=3: a row that finds no recording goes 0, 2, 3 and is not tried again
        ServiceFixture.Until(() => Equals(State("V0100120210101080000099"), 3));
        // After two and a half more seconds the row must still be at 3, which shows that the
        // worker stopped trying it.
        Thread.Sleep(2500);
        Assert.Equal(3, State("V0100120210101080000099"));

        // With m_bDeleteRecord_CF on, the finished row at State 1 must be removed, while the row
        // that gave up at 3 stays.
        SDKServer.m_bDeleteRecord_CF = true;
        try { ServiceFixture.Until(() => State("V0100120210101080000001") == null); }
        finally { SDKServer.m_bDeleteRecord_CF = false; }
        Assert.Equal(3, State("V0100120210101080000099"));
    }

    [Fact]
    public void DoneRowsGoOnlyAfterTheReservedDays()
    {
        ServiceFixture.Query("delete from VCLOGSDK.CustomerField where RecordReference in ('V0100120210101080000201','V0100120210101080000202')");
        // With m_nReserveddays at 2, the row updated 3 days ago is past the limit and goes, while
        // the row updated now stays; both are at State 1.
        ServiceFixture.Query("insert into VCLOGSDK.CustomerField (RecordReference, State, UpdateTime) values ('V0100120210101080000201', 1, now() - interval 3 day), ('V0100120210101080000202', 1, now())");
        string msg = string.Empty;
        SDKServer.m_nReserveddays = 2;
        // DeleteCFData is called directly rather than waiting for a worker to call it.
        try { SDKServer.m_dbcustomerFieldDataConnection.DeleteCFData(ref msg); }
        finally { SDKServer.m_nReserveddays = 0; }
        Assert.Null(State("V0100120210101080000201"));
        Assert.Equal(1, State("V0100120210101080000202"));
    }

    [Fact]
    public void UpdateFindsTheRowByTheConfiguredKeyColumn()
    {
        // The table has no RecordReference column, so the update can find its row only through
        // m_strCFKeyRefName.
        ServiceFixture.Query("create table if not exists VCLOGSDK.CFByCallRef (CallRef VARCHAR(50) PRIMARY KEY, State INT NOT NULL DEFAULT 0, UpdateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, CustomerName VARCHAR(100))");
        ServiceFixture.Query("delete from VCLOGSDK.CFByCallRef");
        string table = SDKServer.m_strCFTableName, key = SDKServer.m_strCFKeyRefName, msg = string.Empty;
        SDKServer.m_strCFTableName = "CFByCallRef";
        SDKServer.m_strCFKeyRefName = "CallRef";
        try
        {
            var data = new VCLogWebSDK.DataAccess.CustomerFieldData("MySqlDAL");
            Assert.Equal(1, data.InsertUpdateCFData("(CallRef,CustomerName,state) values ('R1','Ann',0)", "CustomerName = 'Ann'", "R1", ref msg));
            // Both calls use the key R1: the first inserts the row and the second must update it,
            // so the table ends with one row reading Bob.
            Assert.Equal(1, data.InsertUpdateCFData("(CallRef,CustomerName,state) values ('R1','Bob',0)", "CustomerName = 'Bob'", "R1", ref msg));
        }
        finally
        {
            SDKServer.m_strCFTableName = table;
            SDKServer.m_strCFKeyRefName = key;
        }
        Assert.Equal("Bob", ServiceFixture.Query("select CustomerName from VCLOGSDK.CFByCallRef where CallRef='R1'").Rows[0][0]);
    }

    [Fact]
    public void XmlBackupFileIsMovedIntoTheCustomerFieldTable()
    {
        var sdk = mFixture.Licensed();
        // The fixture turns this flag off at start. It is on here so that the update goes to an
        // XML file first, and it is reset in finally.
        SDKServer.m_bSaveUpdateDatainXMLFile = true;
        try
        {
            Assert.True(sdk.UpdateRecordDataByID("V0100220210101080000007", "{\"CustomerName\":\"Xml\"}").Result);
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomerField");
            // The file name ends with the reference, so the pattern finds exactly this update's
            // file.
            Assert.Single(Directory.GetFiles(folder, "*V0100220210101080000007.xml"));
            // An empty JSON body is refused with -400 in XML mode too.
            Assert.Equal(-400, sdk.UpdateRecordDataByID("V0100220210101080000007", "{}").Code);
            // Waits until the worker has emptied the folder and the row exists in the table.
            ServiceFixture.Until(() => Directory.GetFiles(folder, "*.xml").Length == 0 && State("V0100220210101080000007") != null);
            Assert.Equal("Xml", ServiceFixture.Query("select CustomerName from VCLOGSDK.CustomerField where RecordReference='V0100220210101080000007'").Rows[0][0]);
        }
        finally
        {
            SDKServer.m_bSaveUpdateDatainXMLFile = false;
        }
    }

    [Fact]
    public void MonitorRemovesStoppedCallsAfterThirtyMinutes()
    {
        // Entries are added under the lock the monitor uses. 6001 is stopped (nAction 0) and 31
        // minutes old, 6002 is just as old but has nAction 1, and 6003 is stopped but new.
        lock (SDKServer.ListExtRefMappingLocker)
        {
            SDKServer.m_ListExtCallInfoMappings.Add(new CacheObject { Key = "SI_6001", InsertTime = DateTime.Now.AddMinutes(-31), Obj = new CallInfo { Extension = "6001", nAction = 0 } });
            SDKServer.m_ListExtCallInfoMappings.Add(new CacheObject { Key = "SI_6002", InsertTime = DateTime.Now.AddMinutes(-31), Obj = new CallInfo { Extension = "6002", nAction = 1 } });
            SDKServer.m_ListExtCallInfoMappings.Add(new CacheObject { Key = "SI_6003", InsertTime = DateTime.Now, Obj = new CallInfo { Extension = "6003", nAction = 0 } });
        }
        var server = mFixture.Server;
        var monitor = typeof(SDKServer).GetMethod("MonitorWorker", BindingFlags.Instance | BindingFlags.NonPublic);
        // MonitorWorker is private, so it is invoked through reflection; its thread is a
        // background thread so that it cannot keep the test process alive.
        new Thread(() => monitor.Invoke(server, null)) { IsBackground = true }.Start();
        // Only 6001 is both stopped and older than thirty minutes, so it alone must go while the
        // other two stay.
        ServiceFixture.Until(() => { lock (SDKServer.ListExtRefMappingLocker) return !SDKServer.m_ListExtCallInfoMappings.Any(c => c.Key == "SI_6001"); });
        lock (SDKServer.ListExtRefMappingLocker)
        {
            Assert.Contains(SDKServer.m_ListExtCallInfoMappings, c => c.Key == "SI_6002");
            Assert.Contains(SDKServer.m_ListExtCallInfoMappings, c => c.Key == "SI_6003");
        }
    }
}

public class LogTests
{
    [Fact]
    public void RootedAndChangedLogPathsWriteUnderTheirDayFolder()
    {
        string today = DateTime.Now.ToString("yyyyMMdd");
        string rooted = Path.Combine(Path.GetTempPath(), "SdkRootedLog"), moved = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestLogMoved");
        foreach (string dir in new[] { rooted, moved })
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        var logger = new LogOperator("T") { LogPath = rooted, LogMode = LogMode.All };
        logger.Start();
        try
        {
            Assert.True(logger.WriteOperationLog(LogMode.Info, "Test", "rooted"));
            Assert.Single(Directory.GetFiles(Path.Combine(rooted, today), "log*.txt"));
            logger.LogPath = "TestLogMoved";
            Assert.True(logger.WriteOperationLog(LogMode.Info, "Test", "moved"));
            Assert.Single(Directory.GetFiles(Path.Combine(moved, today), "log*.txt"));
        }
        finally
        {
            logger.Stop();
        }
    }

    [Fact]
    public void RolloverThatCannotRenameReportsFailure()
    {
        string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestLogLocked"), today = Path.Combine(root, DateTime.Now.ToString("yyyyMMdd"));
        // A day folder left immutable by an interrupted run could not be deleted, so its flag is
        // cleared first.
        if (Directory.Exists(today)) System.Diagnostics.Process.Start("chattr", "-i " + today).WaitForExit();
        if (Directory.Exists(root)) Directory.Delete(root, true);
        var logger = new LogOperator("T") { LogPath = "TestLogLocked", LogMode = LogMode.All, LogFileMaxSize = 1 };
        logger.Start();
        Assert.True(logger.WriteOperationLog(LogMode.Info, "Test", "first"));
        // the day folder refuses the rename to the backup name
        System.Diagnostics.Process.Start("chattr", "+i " + today).WaitForExit();
        try
        {
            // With LogFileMaxSize 1, a 1100-character message sends the writer into its rollover.
            // The locked folder refuses the rename, so the write must return false and the day
            // folder still holds one log file.
            Assert.False(logger.WriteOperationLog(LogMode.Info, "Test", new string('x', 1100)));
            Assert.Single(Directory.GetFiles(today, "log*.txt"));
        }
        finally
        {
            // The flag is cleared in finally so that the folder can be deleted on the next run.
            System.Diagnostics.Process.Start("chattr", "-i " + today).WaitForExit();
            logger.Stop();
        }
    }

    [Fact]
    public void ServiceLogFailureBeforeTheOperationLoggerIsKept()
    {
        // A plain file named BlockedLog takes the place where the log folder would go.
        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BlockedLog"), "");
        var type = typeof(SDKServer).Assembly.GetType("VCLogWebSDK.SDKService");
        var service = Activator.CreateInstance(type, true);
        var flags = BindingFlags.Instance | BindingFlags.NonPublic;
        ((LogOperator)type.GetField("mLogOperator", flags).GetValue(service)).LogPath = "BlockedLog";
        // The test passes only if this call returns; an exception from the method would come back
        // wrapped by Invoke and fail the test.
        type.GetMethod("WriteOperationLog", flags).Invoke(service, new object[] { LogMode.Info, "OnStart", "Server starting..." });
    }

    [Fact]
    public void LogRollsOverAndOldDayFoldersGo()
    {
        string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestLog");
        if (Directory.Exists(root)) Directory.Delete(root, true);
        var old = Directory.CreateDirectory(Path.Combine(root, "20200101"));
        // The old folder is dated three days back, past the mLogSaveDays of 2, so the writer's
        // cleanup must remove it.
        Directory.SetLastWriteTime(old.FullName, DateTime.Now.AddDays(-3));
        var logger = new LogOperator("T") { LogPath = "TestLog", LogMode = LogMode.All, LogFileMaxSize = 1, mLogSaveDays = 2 };
        logger.Start();
        try
        {
            // Forty 50-character messages, 2000 characters in all, with LogFileMaxSize 1 must roll
            // the file over at least once and leave two or more files.
            for (int i = 0; i < 40; i++)
                logger.WriteOperationLog(LogMode.Info, "Test", new string('x', 50));
            string today = Path.Combine(root, DateTime.Now.ToString("yyyyMMdd"));
            Assert.True(Directory.GetFiles(today, "log*.txt").Length >= 2);
            ServiceFixture.Until(() => !Directory.Exists(old.FullName));
            Assert.True(Directory.Exists(today));
        }
        finally
        {
            logger.Stop();
        }
    }
}
