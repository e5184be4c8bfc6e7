/*
 * Reads the voiceparam and channelparam tables, unfiltered, from the database named by
 * "VCLogVmcConnectionString". Each is returned as a DataSet under GetDataSet's contract: null plus
 * a message on failure.
 */
using System.Configuration;
using System.Data;

using VCLogWebSDKCommon;

namespace VCLogWebSDK.DataAccess
{
    internal class VMCParam
    {
        public static string ConnectionString = Util.PasswordDesDecrypt(ConfigurationManager.ConnectionStrings["VCLogVmcConnectionString"].ConnectionString);
        private DBConnection.DBLogicAccess m_dbLogicAccess;
        private string m_strDBType = "";

        public VMCParam(string strDBType)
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

        public DataSet GetVoiceInfo(ref string msg)
        {
            // Each row pairs a voice id with a server IP. The channel query carries the same
            // voiceid column, so rows from the two results can be matched on it.
            string strSql = "SELECT voiceid, VLSvrIP FROM voiceparam";
            return m_dbLogicAccess.GetDataSet(strSql, ref msg);
        }

        public DataSet GetChannelInfo(ref string msg)
        {
            string strSql = "SELECT voiceid, channelid,extension FROM channelparam";
            return m_dbLogicAccess.GetDataSet(strSql, ref msg);
        }
    }
}
