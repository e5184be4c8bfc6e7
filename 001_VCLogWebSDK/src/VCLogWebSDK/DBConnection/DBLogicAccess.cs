/*
 * Holds one connection, one command and one data adapter for the provider named by a type string,
 * and runs raw SQL text through them. GetDataSet and ExecuteNonQuery both lock the shared objects
 * and reuse the single command. Each opens the connection only if it is not open yet, and each
 * reports errors through the ref msg instead of throwing. EscapeLiteral doubles single quotes so
 * callers can splice values into quoted SQL literals. CloseConnection takes the same lock to close
 * and dispose the connection.
 */
using System;
using System.Data;
using System.Web;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data.OracleClient;

namespace VCLogWebSDK.DBConnection
{
    internal class DBLogicAccess
    {
        private IDbConnection m_Connection;
        private IDbCommand m_Command;
        private IDbDataAdapter m_DataAdapter;    

        private object m_ConnectionLocker = null;

        /// <summary>
        /// Only the exact, case-sensitive strings "MySqlDAL", "SqlServerDAL" and "OracleDAL" are
        /// recognised. Any other string leaves the connection, command and adapter fields null.
        /// </summary>
        public DBLogicAccess(string ConnectionStringConfig, string strDBType)
        {
            m_ConnectionLocker = new object();
            if (strDBType.Equals("MySqlDAL"))
            {
                // The MySQL type goes through ODBC, so its connection string must be in ODBC form.
                this.m_Connection = new OdbcConnection(ConnectionStringConfig);
                this.m_Command = new OdbcCommand();
                this.m_DataAdapter = new OdbcDataAdapter();
            }
            else if (strDBType.Equals("SqlServerDAL"))
            {
                this.m_Connection = new SqlConnection(ConnectionStringConfig);
                this.m_Command = new SqlCommand();
                this.m_DataAdapter = new SqlDataAdapter();
            }
            else if (strDBType.Equals("OracleDAL"))
            {
                this.m_Connection = new OracleConnection(ConnectionStringConfig);
                this.m_Command = new OracleCommand();
                this.m_DataAdapter = new OracleDataAdapter();
            }
        }        

        /// <summary>
        /// Example: O'Brien becomes O''Brien. A null value stays null, which string.Format then
        /// writes as empty text.
        /// </summary>
        public static string EscapeLiteral(object value)
        {
            if (value == null)
                return null;
            return value.ToString().Replace("'", "''");
        }

        public IDbConnection GetConnection()
        {
            return this.m_Connection;
        }

        public void CloseConnection()
        {
            // Uses the same lock as the query methods, so a close cannot run in the middle of a
            // query.
            lock (m_ConnectionLocker)
            {
                if (this.m_Connection != null)
                {
                    if (this.m_Connection.State == ConnectionState.Open)
                    {
                        this.m_Connection.Close();
                    }
                    this.m_Connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns a filled DataSet. On failure it returns null and sets msg to the exception text.
        /// An empty msg means success, and the callers test for exactly that.
        /// </summary>
        public DataSet GetDataSet(string strSQL, ref string msg)
        {
            msg = string.Empty;
            DataSet dt = new DataSet();
            lock (m_ConnectionLocker)
            {
                // The adapter borrows the shared command, so the command text is overwritten on
                // every call. The lock keeps concurrent callers from mixing their text together.
                this.m_DataAdapter.SelectCommand = this.m_Command;
                this.m_DataAdapter.SelectCommand.Connection = this.m_Connection;
                this.m_DataAdapter.SelectCommand.CommandText = strSQL;
                try
                {
                    // The connection is opened only when needed and then left open for later
                    // calls. Only CloseConnection closes it.
                    if (this.m_Connection.State != ConnectionState.Open)
                    {
                        this.m_Connection.Open();
                    }
                    this.m_DataAdapter.Fill(dt);
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    dt = null;
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns the affected row count, or -1 on failure. Unlike GetDataSet, msg is set on
        /// success too: it holds the SQL text on success, and the exception message followed by the
        /// SQL on failure.
        /// </summary>
        public int ExecuteNonQuery(string strSql, ref string msg)
        {
            int rows = 0;
            lock (m_ConnectionLocker)
            {
                this.m_Command.Connection = this.m_Connection;

                this.m_Command.CommandText = strSql;
                try
                {
                    if (this.m_Connection.State != ConnectionState.Open)
                    {
                        this.m_Connection.Open();
                    }
                    rows = this.m_Command.ExecuteNonQuery();

                    msg = strSql;
                }
                catch (Exception ex)
                {
                    msg = ex.Message + strSql;
                    rows = -1;
                }
            }
            return rows;
        }

    }
}
