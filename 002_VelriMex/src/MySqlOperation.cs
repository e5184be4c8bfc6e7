/*
 * Checks MySQL connectivity and builds the service database from a folder of .sql scripts, through
 * ODBC as the service's MySqlDAL connects. The scripts are split into GO batches, with the name
 * placeholder swapped, by SqlServerOperation.GetCommandList.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;

namespace VelriMex
{
    /// <summary>
    /// MySql数据操作类
    /// </summary>
    public class MySqlOperation
    {
        /// <summary>
        /// ODBC驱动名
        /// </summary>
        private const string ODBC_DRIVER = "{MariaDB Unicode}";

        /// <summary>
        /// 测试MySql数据库连接
        /// </summary>
        public static bool TestConnection(DatabaseParam dbParam, ref string msg)
        {
            // This test includes Database= in the connection string, so it checks the named
            // database as well as the server and the login.
            return TestConnection(new OdbcConnection(GetDBConnectionString(dbParam, true)), ref msg);
        }

        /// <summary>
        /// 通过数据库脚本创建数据库(不指定数据库, 由脚本创建并切换到目标库)
        /// </summary>
        public static bool CreateDatabase(DatabaseParam dbParam, string dirScript, ref string msg)
        {
            // Connects without a database so the scripts can run before the database exists.
            return CreateDatabase(new OdbcConnection(GetDBConnectionString(dbParam, false)), dbParam, dirScript, ref msg);
        }

        /// <summary>
        /// 打开连接即为测试
        /// </summary>
        internal static bool TestConnection(IDbConnection conn, ref string msg)
        {
            try
            {
                // The passed connection is disposed whether Open succeeds or not; both public
                // wrappers pass a fresh one.
                using (conn)
                {
                    conn.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                // msg is set only on failure, so after a success it keeps whatever the caller
                // passed in.
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 按GO分批执行目录中的.sql脚本
        /// </summary>
        internal static bool CreateDatabase(IDbConnection conn, DatabaseParam dbParam, string dirScript, ref string msg)
        {
            // The connection is disposed on every path, including the missing-directory return
            // before it is opened.
            using (conn)
            {
                if (!Directory.Exists(dirScript))
                {
                    msg = string.Format("Script directory not exist.");
                    return false;
                }
                try
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // One connection and one command run every batch in turn, so a database
                        // switch made by one script carries over to later scripts.
                        conn.Open();
                        // No sort is applied, so files run in the order GetFiles returns them; the
                        // extension test ignores case, so .SQL files count too.
                        foreach (FileInfo file in new DirectoryInfo(dirScript).GetFiles().Where(f => f.Extension.ToLower() == ".sql"))
                        {
                            foreach (string commandStr in SqlServerOperation.GetCommandList(dbParam, file.FullName))
                            {
                                cmd.CommandText = commandStr;
                                // The first failing batch stops the run: the catch below puts its
                                // text in msg, and batches already run stay applied.
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取数据库访问连接字符串
        /// </summary>
        public static string GetDBConnectionString(DatabaseParam dbParam, bool withDatabase)
        {
            return string.Format("Driver={0};Server={1};Port={2};{3}Uid={4};Pwd={5};", ODBC_DRIVER,
                dbParam.Server, dbParam.Port, withDatabase ? "Database=" + dbParam.DBName + ";" : string.Empty, dbParam.LoginUser, dbParam.LoginPassword);
        }
    }
}
