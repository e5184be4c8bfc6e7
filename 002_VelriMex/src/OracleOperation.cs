/*
 * Checks Oracle connectivity and builds the service tables from a folder of .sql scripts, through
 * System.Data.OracleClient as the service's OracleDAL connects; DBName is the service name. The
 * scripts are split into GO batches, with the name placeholder swapped, by
 * SqlServerOperation.GetCommandList.
 */
using System;
using System.Data.OracleClient;
using System.IO;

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
            try
            {
                using (OracleConnection conn = new OracleConnection(GetDBConnectionString(dbParam)))
                {
                    conn.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 通过数据库脚本创建表
        /// </summary>
        public static bool CreateDatabase(DatabaseParam dbParam, string dirScript, ref string msg)
        {
            if (!Directory.Exists(dirScript))
            {
                msg = string.Format("Script directory not exist.");
                return false;
            }
            try
            {
                using (OracleConnection conn = new OracleConnection(GetDBConnectionString(dbParam)))
                using (OracleCommand cmd = conn.CreateCommand())
                {
                    conn.Open();
                    MySqlOperation.ExecuteScripts(cmd, dbParam, dirScript);
                }
                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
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
