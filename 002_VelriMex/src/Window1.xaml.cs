/*
 * Window whose constructor fills ucDatabaseConfig with MySQL defaults for the SDK database: local
 * server, port 3306, database VCLOGSDK, user root with an empty password, then asks the control to
 * display them.
 */
using System.Windows;

namespace VelriMex
{
    /// <summary>
    /// Window1.xaml 的交互逻辑: 显示SDK数据库配置
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();

            DatabaseParam databaseParam = new DatabaseParam();
            databaseParam.Type = DatabaseType.MySql;
            databaseParam.Server = "127.0.0.1";
            databaseParam.Port = 3306;
            databaseParam.DBName = "VCLOGSDK";
            databaseParam.LoginUser = "root";
            databaseParam.LoginPassword = string.Empty;
            ucDatabaseConfig.InitData("SDK Database", databaseParam, true);
            ucDatabaseConfig.ShowConfig();
        }
    }
}
