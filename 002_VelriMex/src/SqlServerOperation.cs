/*
 * Checks SQL Server connectivity, loads the voiceparam table into a DataSet and builds the service
 * database from a folder of .sql scripts. Each public method builds its own connection from a
 * DatabaseParam, returns false or null on failure and puts the exception text in the ref msg
 * argument. CreateDatabase sends every script through GetCommandList, which splits the script into
 * GO-separated batches and swaps the name placeholder for the configured database name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
#region 引用命名MS SQL SERVER 数据访问空间
using System.Data.SqlClient;
#endregion

namespace VelriMex
{
    /// <summary>
    /// SqlServer数据操作类
    /// </summary>
    public class SqlServerOperation
    {
        /// <summary>
        /// Placeholder token in the scripts, including its brackets, that GetCommandList replaces
        /// with DatabaseParam.DBName.
        /// </summary>
        private const string DATABASE_NAME = "[VCLOGSDK]";

        #region 测试MS SQL SERVER数据库连接
        /// <summary>
        /// 测试MS SQL SERVER数据库连接
        /// </summary>
        /// 新增时间：2012-6-12
        /// <returns>连接是否正常</returns>
        public static bool TestConnection(DatabaseParam dbParam, ref string msg)
        {
            try
            {
                bool isSucc = false;
                string dbConnStr = GetDBConnectionString(dbParam);
                SqlConnection conn = new SqlConnection(dbConnStr);
                try
                {
                    // Opening the connection is the whole test; no query is sent.
                    conn.Open();
                    isSucc = true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    isSucc = false;
                }
                finally
                {
                    // A failed Open leaves the connection closed, so Close runs only after a
                    // successful one.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }

                return isSucc;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }
        #endregion


        /// <summary>
        /// 获得语音数据集
        /// </summary>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public static DataSet GetVoiceDataSet(DatabaseParam dbParam, ref string msg)
        {
            try
            {
                string sqlSelect = string.Format("select * from voiceparam");
                string dbConnStr = GetDBConnectionString(dbParam);
                SqlConnection conn = new SqlConnection(dbConnStr);
                SqlDataAdapter da = new SqlDataAdapter(sqlSelect, conn);
                DataSet ds = new DataSet();
                try
                {
                    // Fill opens a closed connection itself and closes it again when done, so the
                    // finally block mostly finds it already closed.
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    // On failure the caller gets null rather than an empty DataSet, and msg holds
                    // the reason.
                    ds = null;
                }
                finally
                {
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
                return ds;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// 通过数据库脚本创建数据库
        /// </summary>
        /// <param name="dbParam">数据库访问参数</param>
        /// <param name="dirScript">数据库脚本目录</param>
        /// <param name="msg">返回执行信息</param>
        /// <returns></returns>
        public static bool CreateDatabase(DatabaseParam dbParam, string dirScript, ref string msg)
        {
            // The folder is checked before any connection is made, so a wrong path never reaches
            // the server.
            if (!Directory.Exists(dirScript))
            {
                msg = string.Format("Script directory not exist.");
                return false;
            }
            try
            {
                bool isSucc = false;
                DirectoryInfo dir = new DirectoryInfo(dirScript);
                // No database key is given, so the session starts in the login's default database;
                // the scripts themselves must create or switch to the target.
                SqlConnection conn = new SqlConnection(
                    string.Format("server={0},{1};uid={2};pwd={3};", dbParam.Server, dbParam.Port, dbParam.LoginUser, dbParam.LoginPassword));
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                try
                {
                    conn.Open();
                    // No sorting is applied, so the scripts run in the order GetFiles returns
                    // them.
                    foreach (FileInfo file in dir.GetFiles())
                    {
                        // The extension is lower-cased first, so "Init.SQL" is also run.
                        if (file.Extension.ToLower() != ".sql") continue;
                        List<string> commandList = GetCommandList(dbParam, file.FullName);
                        foreach (string commandStr in commandList)
                        {
                            cmd.CommandText = commandStr;
                            // The first failing batch ends the whole run; batches already executed
                            // stay applied and msg carries the error.
                            cmd.ExecuteNonQuery();
                        }
                    }
                    isSucc = true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    isSucc = false;
                }
                finally
                {
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
                return isSucc;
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
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public static string GetDBConnectionString(DatabaseParam dbParam)
        {
            // For example, Server "srv01", Port 1433 and DBName "CallLog" give
            // "server=srv01,1433;database=CallLog;uid=...;pwd=...;".
            return string.Format("server={0},{1};database={2};uid={3};pwd={4};",
                    dbParam.Server, dbParam.Port, dbParam.DBName, dbParam.LoginUser, dbParam.LoginPassword);
        }

        /// <summary>
        /// 获取命令输入
        /// </summary>
        /// <param name="dbParam"></param>
        /// <param name="scriptFile"></param>
        /// <returns></returns>
        internal static List<string> GetCommandList(DatabaseParam dbParam, string scriptFile)
        {
            List<string> commandList = new List<string>();
            string fileLineStr = string.Empty;
            string commandStr = string.Empty;
            // Script files are decoded as GB2312.
            using (StreamReader sr = new StreamReader(scriptFile, Encoding.GetEncoding("gb2312")))
            // Peek returns -1 only when no characters remain, so every line is read.
            while (sr.Peek() > -1)
            {
                fileLineStr = sr.ReadLine();
                // A line that is only GO, in any case and with any surrounding spaces, ends a
                // batch; "GO 2" does not and stays in the text.
                if (fileLineStr.ToUpper().Trim() != "GO")
                {
                    // Tabs become spaces, and each kept line gets a trailing space and CRLF, so
                    // the line breaks between lines stay in the batch.
                    fileLineStr = fileLineStr.Replace("\t", " ");
                    fileLineStr = fileLineStr.Replace("\n", " ");
                    commandStr = commandStr + fileLineStr + " ";
                    commandStr += "\r\n";
                }
                else
                {
                    // The bracketed token is replaced whole, so with DBName "CallLog" the line
                    // "USE [VCLOGSDK]" becomes "USE CallLog".
                    commandStr = commandStr.Replace(DATABASE_NAME, dbParam.DBName);
                    commandList.Add(commandStr);
                    commandStr = string.Empty;
                }
            }
            // Lines after the last GO are the last batch.
            if (commandStr.Trim().Length > 0)
            {
                commandList.Add(commandStr.Replace(DATABASE_NAME, dbParam.DBName));
            }
            return commandList;
        }
    }
}
