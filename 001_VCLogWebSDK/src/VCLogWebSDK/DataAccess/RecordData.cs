/*
 * Reads and updates RECORDORIGINALDATA in the database named by "VCLogDBConnectionString".
 * GetRefIDByReservedField returns the newest reference matching a caller-supplied filter.
 * GetHistoryRecordDataSet returns chosen columns for a start-time window plus an optional filter,
 * newest first. UpdateRecordData applies caller-built assignments and stamps inserttime with the
 * server clock.
 */
using System;
using System.Configuration;
using System.Data;

using VCLogWebSDKCommon;

namespace VCLogWebSDK.DataAccess
{
    public class RecordData
    {
        public static string ConnectionString = Util.PasswordDesDecrypt(ConfigurationManager.ConnectionStrings["VCLogDBConnectionString"].ConnectionString);
        private DBConnection.DBLogicAccess m_dbLogicAccess;
        private string m_strDBType = "";

        public RecordData(string strDBType)
        {
            m_strDBType = strDBType;
            m_dbLogicAccess = new DBConnection.DBLogicAccess(ConnectionString, strDBType);
        }

        public IDbConnection GetConnection()
        {
            return m_dbLogicAccess.GetConnection();
        }

		public void CloseConnection()
		{
			m_dbLogicAccess.CloseConnection();
		}

        //history api & api of getting.
        public string GetRefIDByReservedField(String condition, ref string msg)
        {
            msg = string.Empty;
            string recordrefid = string.Empty;
            string strSql = string.Empty;
            
            strSql += string.Format("select recordreference from RECORDORIGINALDATA ");
            if (!String.IsNullOrEmpty(condition))
            {
                strSql += "where " + condition + " ";
            }
            // Sorting by start time descending puts the most recent recording in row 0, which is
            // the one returned.
            strSql += " order by startrecordtime desc";
            DataSet ds = m_dbLogicAccess.GetDataSet(strSql, ref msg);
            if (msg.Length > 0)
            {
                msg = "DATABASE ACCESS FAIL";
                return recordrefid;
            }
            if (ds.Tables[0].Rows.Count == 0)
            {
                msg = "NOT FOUND";
                recordrefid = "NOT FOUND";
                return recordrefid;
            }
            recordrefid = ds.Tables[0].Rows[0]["recordreference"].ToString();

            return recordrefid;
        }

        /// <summary>
        /// The window excludes start and includes end: a row at exactly start is left out, and a
        /// row at exactly end is kept. selectFields and condition go into the SQL as written. For
        /// Oracle, start and end must match the "yyyy-MM-dd HH:mm:ss" mask. Returns null with msg
        /// set when the type is unsupported or the query fails.
        /// </summary>
        public DataSet GetHistoryRecordDataSet(string start, string end, string condition, string selectFields, ref string msg)
        {
            msg = string.Empty;
            string strSql = string.Empty;
            msg = string.Empty;
            strSql = string.Format("select {0} from RECORDORIGINALDATA where", selectFields);
            if (m_strDBType.Equals("MySqlDAL") || m_strDBType.Equals("SqlServerDAL"))
            {
                strSql += string.Format(" startrecordtime>'{0}' and startrecordtime<='{1}'",
                                       DBConnection.DBLogicAccess.EscapeLiteral(start), DBConnection.DBLogicAccess.EscapeLiteral(end));
            }
            else if (m_strDBType.Equals("OracleDAL"))
            {
                strSql += string.Format(" startrecordtime> to_date('{0}','yyyy-MM-dd HH24:MI:SS') and startrecordtime<= to_date('{1}','yyyy-MM-dd HH24:MI:SS')",
                                        DBConnection.DBLogicAccess.EscapeLiteral(start), DBConnection.DBLogicAccess.EscapeLiteral(end), selectFields);
            }
            else
            {
                msg = "DB TYPE NOT SUPPORT";
                return null;
            }
            if (!String.IsNullOrEmpty(condition))
            {
                strSql += " and " + condition;
            }
            strSql += " order by startrecordtime desc";

            DataSet ds = m_dbLogicAccess.GetDataSet(strSql, ref msg);
            return ds;
        }

        /// <summary>
        /// strUpdateData sits directly after SET, so it must be a non-empty "col=value" list.
        /// Example on MySQL with "duration=5" and "R1": update RECORDORIGINALDATA set duration=5
        /// ,inserttime = NOW() where recordreference='R1'. Returns the row count, or -1 when the
        /// type is unsupported or the statement fails.
        /// </summary>
        public Int32 UpdateRecordData(string refID, string strUpdateData, ref string msg)
        {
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
            string strSql = string.Format("update RECORDORIGINALDATA set {0} ,inserttime = {1} where recordreference='{2}'",
                                           strUpdateData, DBTime, DBConnection.DBLogicAccess.EscapeLiteral(refID));
            int nRet = m_dbLogicAccess.ExecuteNonQuery(strSql, ref msg);
            return nRet;
        }
    }
}
