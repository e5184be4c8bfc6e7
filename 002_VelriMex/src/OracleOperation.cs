/*
 * Checks Oracle connectivity and builds the service tables from a folder of .sql scripts, through
 * System.Data.OracleClient as the service's OracleDAL connects; DBName is the service name. The
 * test and the script run are MySqlOperation's, over an Oracle connection.
 */
using System.Data.OracleClient;

namespace VelriMex
{
    /// <summary>
    /// Oracle数据操作类
    /// </summary>
#pragma warning disable 618
    public class OracleOperation
    {
        /// <summary>
        /// 测试Oracle数据库连接
        /// </summary>
        public static bool TestConnection(DatabaseParam dbParam, ref string msg)
        {
            return MySqlOperation.TestConnection(new OracleConnection(GetDBConnectionString(dbParam)), ref msg);
        }

        /// <summary>
        /// 通过数据库脚本创建表
        /// </summary>
        public static bool CreateDatabase(DatabaseParam dbParam, string dirScript, ref string msg)
        {
            return MySqlOperation.CreateDatabase(new OracleConnection(GetDBConnectionString(dbParam)), dbParam, dirScript, ref msg);
        }

        /// <summary>
        /// 获取数据库访问连接字符串
        /// </summary>
        public static string GetDBConnectionString(DatabaseParam dbParam)
        {
            return string.Format("Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1}))(CONNECT_DATA=(SERVICE_NAME={2})));User Id={3};Password={4};",
                dbParam.Server, dbParam.Port, dbParam.DBName, dbParam.LoginUser, dbParam.LoginPassword);
        }
    }
#pragma warning restore 618
}
