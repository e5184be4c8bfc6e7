/*
 * Keeps the ExtRefIDMapping table in the database named by "SDKConnectionString". The table maps
 * an extension and voice IP to a record reference. InsertUpdateCallInfo upserts by first looking
 * up the (extension, voice IP) pair. GetRefID looks a reference up by extension alone.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Data;

using VCLogWebSDKCommon;
using VCLogWebSDK.Model;

namespace VCLogWebSDK.DataAccess
{
    public class ExtRefMappingData
    {
        private static string ConnectionString = Util.PasswordDesDecrypt(ConfigurationManager.ConnectionStrings["SDKConnectionString"].ConnectionString);
        private DBConnection.DBLogicAccess m_dbLogicAccess;
        private string m_strDBType = "";
        
        public ExtRefMappingData(string strDBType)
        {
            m_strDBType = strDBType;
            m_dbLogicAccess = new DBConnection.DBLogicAccess(ConnectionString, strDBType);
        }

        private IDbConnection GetConnection()
        {
            return m_dbLogicAccess.GetConnection();
        }

        public void CloseConnection()
        {
			m_dbLogicAccess.CloseConnection();
        }

        /// <summary>
        /// Returns -700 if the lookup fails; otherwise returns the rows affected by the insert or
        /// update, or -1.
        /// </summary>
        public int InsertUpdateCallInfo(CallInfo RecordInfo, ref string msg)
        {
            string strSql = string.Format("select extention,voiceip from ExtRefIDMapping where extention = '{0}' and voiceip = '{1}'",
                            DBConnection.DBLogicAccess.EscapeLiteral(RecordInfo.Extension), DBConnection.DBLogicAccess.EscapeLiteral(RecordInfo.VoiceIP));

            msg = String.Empty;

            DataSet ds = m_dbLogicAccess.GetDataSet(strSql, ref msg);
            // Failure is detected by a non-empty msg, which GetDataSet sets only when it catches
            // an exception.
            if (msg.Length > 0)
            {
                return -700;
            }
            if (ds.Tables[0].Rows.Count == 0)
            {
                // No column list is given, so the table's columns must be in the order extension,
                // reference, voice IP.
                strSql = string.Format("insert into ExtRefIDMapping values('{0}','{1}','{2}')",
                                        DBConnection.DBLogicAccess.EscapeLiteral(RecordInfo.Extension), DBConnection.DBLogicAccess.EscapeLiteral(RecordInfo.Reference), DBConnection.DBLogicAccess.EscapeLiteral(RecordInfo.VoiceIP));
               
            }
            else
            {
                strSql = string.Format("update ExtRefIDMapping set RecordReferences = '{0}' where  Extention ='{1}' and  VoiceIP ='{2}'", 
                                        DBConnection.DBLogicAccess.EscapeLiteral(RecordInfo.Reference), DBConnection.DBLogicAccess.EscapeLiteral(RecordInfo.Extension), DBConnection.DBLogicAccess.EscapeLiteral(RecordInfo.VoiceIP));
            }

            return m_dbLogicAccess.ExecuteNonQuery(strSql, ref msg); 
        }

        /// <summary>
        /// Returns the reference text, or one of two fixed strings. "DATABASE ACCESS FAIL" means
        /// the query failed, and msg then holds the error. "NOT FOUND" means no row matched, and
        /// msg then names the extension. Callers must compare the result against these strings.
        /// </summary>
        public string GetRefID(string extension, ref string msg)
        {
            msg = String.Empty;

            string recordrefid = string.Empty;
            string strSql = String.Format("select recordreferences from ExtRefIDMapping where extention='{0}'",
                                           DBConnection.DBLogicAccess.EscapeLiteral(extension));

            DataSet ds = m_dbLogicAccess.GetDataSet(strSql, ref msg);

            if (msg.Length > 0)
            {
                recordrefid = "DATABASE ACCESS FAIL";
            }
            else if (ds.Tables[0].Rows.Count <= 0)
            {
                msg = string.Format("RecordReference not exist.\t{0}", extension);
                recordrefid = "NOT FOUND";
            }
            else
            {
                // If several voice IPs share the extension, the first row returned is used. There
                // is no ORDER BY, so which row comes first is up to the database.
                recordrefid = ds.Tables[0].Rows[0]["RecordReferences"].ToString();
            }
            return recordrefid;
        }
    }
}
