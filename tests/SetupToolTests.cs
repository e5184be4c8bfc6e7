/*
 * Calls the setup tool's MySQL and SQL Server helpers directly, outside the shared service
 * fixture, and checks their effects on the local database through ServiceFixture.Query. Each
 * database the tests create is dropped before and after, so a rerun starts from nothing.
 */
using System;
using System.IO;
using System.Linq;
using VelriMex;
using Xunit;

public class SetupToolTests
{
    private static DatabaseParam Param(string password, string dbName) => new DatabaseParam
    {
        Type = DatabaseType.MySql, Server = "127.0.0.1", Port = 3306, DBName = dbName, LoginUser = "sdk", LoginPassword = password
    };

    [Fact]
    public void MySqlTestConnection()
    {
        string msg = string.Empty;
        Assert.True(MySqlOperation.TestConnection(Param("sdkpass", "VCLog"), ref msg));
        Assert.False(MySqlOperation.TestConnection(Param("wrong", "VCLog"), ref msg));
        // The failed login leaves the server's own error text in msg.
        Assert.Contains("Access denied", msg);
    }

    [Fact]
    public void MySqlCreateDatabaseFromScripts()
    {
        string msg = string.Empty;
        string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "mysql");
        ServiceFixture.Query("drop database if exists VCLOGSDK_SETUP");
        Assert.True(MySqlOperation.CreateDatabase(Param("sdkpass", "VCLOGSDK_SETUP"), dir, ref msg), msg);
        // The scripts copied to Database/mysql in the output folder must give two tables, with
        // seven columns in CustomerField.
        Assert.Equal(2, ServiceFixture.Query("show tables from VCLOGSDK_SETUP").Rows.Count);
        Assert.Equal(7, ServiceFixture.Query("show columns from VCLOGSDK_SETUP.CustomerField").Rows.Count);

        Assert.False(MySqlOperation.CreateDatabase(Param("sdkpass", "VCLOGSDK_SETUP"), Path.Combine(dir, "missing"), ref msg));
        Assert.Equal("Script directory not exist.", msg);
        ServiceFixture.Query("drop database VCLOGSDK_SETUP");

        // the lines after the last GO are the last batch
        string last = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LastBatch")).FullName;
        // The script names VCLOGSDK in brackets and ends without a trailing GO. The test expects
        // exactly one table in VCLOGSDK_LAST, so the create statement after the last GO must run
        // and the database name from the parameters must be the one used.
        File.WriteAllText(Path.Combine(last, "last.sql"), "CREATE DATABASE IF NOT EXISTS [VCLOGSDK]\nGO\nUSE [VCLOGSDK]\nGO\nCREATE TABLE LastBatch (id INT)\n");
        ServiceFixture.Query("drop database if exists VCLOGSDK_LAST");
        Assert.True(MySqlOperation.CreateDatabase(Param("sdkpass", "VCLOGSDK_LAST"), last, ref msg), msg);
        Assert.Single(ServiceFixture.Query("show tables from VCLOGSDK_LAST").Rows.Cast<System.Data.DataRow>());
        ServiceFixture.Query("drop database VCLOGSDK_LAST");
    }

    [Fact]
    public void SqlServerConnectsToTheGivenPort()
    {
        var param = new DatabaseParam { Type = DatabaseType.SqlServer, Server = "srv01", Port = 1533, DBName = "CallLog", LoginUser = "sa", LoginPassword = "pw" };
        // SqlConnectionStringBuilder parses the built string back; "srv01,1533" is SQL Server's
        // host-comma-port form, so the port must reach the data source.
        Assert.Equal("srv01,1533", new System.Data.SqlClient.SqlConnectionStringBuilder(SqlServerOperation.GetDBConnectionString(param)).DataSource);
    }
}
