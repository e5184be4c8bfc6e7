/*
 * Plain holders: DatabaseParam carries the server, port, database name and login that the database
 * operations turn into connection strings, and Language pairs a name with display content.
 */
namespace VelriMex
{
    /// <summary>
    /// 数据库访问参数
    /// </summary>
    public class DatabaseParam
    {
        public DatabaseType Type { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string DBName { get; set; }
        public string LoginUser { get; set; }
        public string LoginPassword { get; set; }
    }

    /// <summary>
    /// 界面显示语言项
    /// </summary>
    public class Language
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
