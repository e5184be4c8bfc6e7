/*
 * Maintains rows of a configurable customer-field table, keyed by a record reference. The table
 * name, key column, retention days and retry limit all come from static SDKServer fields.
 * InsertUpdateCFData checks whether the key exists. If it does, the row is updated through
 * UpdateCFData; if not, a caller-built values clause is inserted. GetUpdateCFDataSet fetches up to
 * 1000 pending rows, oldest UpdateTime first. DeleteCFData removes rows with state 1, optionally
 * only those older than a retention period. All SQL runs through one DBLogicAccess built from a
 * decrypted connection string.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Data;
using System.Globalization;

using VCLogWebSDKCommon;

namespace VCLogWebSDK.DataAccess
{
    public class CustomerFieldData
    {
        /// <summary>
        /// Read and decrypted once, when the class is first used. If the "CPCeConnectionString"
        /// entry is missing, dereferencing it throws during type initialisation.
        /// </summary>
        public static string ConnectionString = Util.PasswordDesDecrypt(ConfigurationManager.ConnectionStrings["CPCeConnectionString"].ConnectionString);
        private DBConnection.DBLogicAccess m_dbLogicAccess;
        private string m_strDBType = string.Empty;

        public CustomerFieldData(string strDBType)
        {
            m_strDBType = strDBType;
            m_dbLogicAccess = new DBConnection.DBLogicAccess(ConnectionString, m_strDBType);
        }

        public void CloseConnection()
        {
			m_dbLogicAccess.CloseConnection();
        }

        /// <summary>
        /// strInsertCFData is appended right after "insert into &lt;table&gt;", so it must be a
        /// complete column-and-values fragment. strUpdateCFData is a list of "col=value"
        /// assignments. Returns -700 when the existence query fails; otherwise returns the row
        /// count or -1 from the chosen statement.
        /// </summary>
        public int InsertUpdateCFData(string strInsertCFData, string strUpdateCFData, string strRecordReference, ref string msg)
        {
            msg = String.Empty;

            string strSql = string.Empty;
            strSql += string.Format("select {0} from {1} where {0}='{2}'", SDKServer.m_strCFKeyRefName, SDKServer.m_strCFTableName, DBConnection.DBLogicAccess.EscapeLiteral(strRecordReference));
            DataSet ds = m_dbLogicAccess.GetDataSet(strSql, ref msg);
            if(null == ds) return -700;
            int nCount = ds.Tables[0].Rows.Count;
            if(nCount > 0)
            {
                // For an existing row, State is reset to 0 and UpdateTime is stamped, besides
                // applying the caller's assignments.
                return UpdateCFData(strRecordReference, strUpdateCFData, 0, ref msg);
            }
            else
            {
                strSql = string.Format("insert into {0} {1}", SDKServer.m_strCFTableName, strInsertCFData);
                int nRet = m_dbLogicAccess.ExecuteNonQuery(strSql, ref msg);
                return nRet;
            }
        }
        
        public int DeleteCFData(ref string msg)
        {
            msg = String.Empty;
            //只删除state为1
            string strSql = string.Empty;
            // Only rows with state 1 are deleted. Returns the deleted count, or -1 on failure.
            strSql = String.Format("delete from {0} where state = 1", SDKServer.m_strCFTableName);
            // Zero or negative reserved days removes every state-1 row regardless of age. With 7
            // days, only rows updated more than seven days before now are removed.
            if (SDKServer.m_nReserveddays > 0)
            {
                // Invariant culture gives a fixed "yyyy-MM-dd HH:mm:ss" text. Oracle converts it
                // with to_date and a matching mask; the other databases compare it as a string
                // literal.
                string strBefore = DateTime.Now.AddDays(-(SDKServer.m_nReserveddays)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                if (m_strDBType.Equals("OracleDAL"))
                {
                    strSql += String.Format(" and UpdateTime < to_date('{0}','yyyy-MM-dd HH24:MI:SS')", strBefore);
                }
                else
                {
                    strSql += String.Format(" and UpdateTime < '{0}'", strBefore);
                }
            }
            int nRet = m_dbLogicAccess.ExecuteNonQuery(strSql, ref msg);
            return nRet;
        }

        /// <summary>
        /// Always writes State and the database server's own clock into UpdateTime, then appends
        /// any extra assignments after a comma. Example on SQL Server with State 2 and "Name='x'":
        /// UPDATE T SET State=2,UpdateTime=GETDATE() ,Name='x' where Key='ref'. An unknown type
        /// returns -1 with msg set and runs no SQL.
        /// </summary>
        public int UpdateCFData(string strRecordReference, string strUpdateData, Int32 State, ref string msg)
        {
            msg = String.Empty;

            string strSql = string.Empty;
            string DBTime = string.Empty;
            if (m_strDBType.Equals("MySqlDAL"))
            {
                DBTime = "NOW()";
            }
            else if (m_strDBType.Equals("SqlServerDAL"))
            {
                DBTime = "GETDATE()";
            }
            else if (m_strDBType.Equals("OracleDAL"))
            {
                DBTime = "SYSDATE";
            }
            else
            {
                msg = "DB TYPE NOT SUPPORT";
                return -1;
            }
            strSql = string.Format("UPDATE {0} SET State={1},UpdateTime={2} ", SDKServer.m_strCFTableName, State, DBTime);
            if (strUpdateData.Length > 0)
            {
                strSql += string.Format(",{0}", strUpdateData);
            }
            strSql += string.Format(" where {0}='{1}'", SDKServer.m_strCFKeyRefName, DBConnection.DBLogicAccess.EscapeLiteral(strRecordReference));
            int nRet = m_dbLogicAccess.ExecuteNonQuery(strSql, ref msg);
            return nRet;
        }

        /// <summary>
        /// Skips rows whose state is 1 or is at least m_nTryUpdateRecordTimes. Each dialect caps
        /// the result at 1000 rows in its own way: LIMIT, TOP, or ROWNUM. Any type other than MySQL
        /// or SQL Server gets the Oracle form.
        /// </summary>
        public DataSet GetUpdateCFDataSet(ref string msg)
        {
            msg = String.Empty;

            string strSql = string.Empty;
            if (m_strDBType.Equals("MySqlDAL"))
            {
                strSql = string.Format("select * from {0} where state != 1 and state < {1}   order by UpdateTime LIMIT 1000",
                    SDKServer.m_strCFTableName, SDKServer.m_nTryUpdateRecordTimes);
            }
            else if (m_strDBType.Equals("SqlServerDAL"))
            {
                strSql = string.Format("select top 1000 * from {0} where state != 1 and state < {1}   order by UpdateTime", 
                    SDKServer.m_strCFTableName, SDKServer.m_nTryUpdateRecordTimes);
            }
            else
            {
                // ROWNUM is applied outside the ordered subquery, so the 1000 rows kept are the
                // earliest by UpdateTime rather than arbitrary ones.
                strSql = string.Format("select * from (select * from {0} where state != 1 and state < {1} order by UpdateTime) where ROWNUM <= 1000", 
                    SDKServer.m_strCFTableName, SDKServer.m_nTryUpdateRecordTimes);
            }

            return m_dbLogicAccess.GetDataSet(strSql, ref msg);
        }

    }
}
