/*
 * Edits one database connection setting in a WPF control. InitData stores the header and
 * parameters and fills the type combo box with the MySql, SQLServer and Oracle entries. ShowConfig
 * must run after InitData, because it selects the stored type from those entries, applies
 * localized labels and copies the parameters into the input fields. While ShowConfig selects the
 * type, mBindDBNormalParam is false, so the selection handler does not replace the stored port and
 * user. After that, a type the user picks resets both to that type's defaults. GetConfig and the
 * Test and Create buttons validate the fields, build parameters from them and report results in
 * message boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

namespace VelriMex
{
    public partial class UCDatabaseConfig : UserControl
    {
    
        /// <summary>
        /// 标记是否有创建数据库，用户可手动创建数据库的情况
        /// </summary>
        public bool HasCreateBtn;

        /// <summary>
        /// Holds the parameters being shown. GetConfig replaces it with a newly built object, and
        /// type selection changes write type, port and user straight into it.
        /// </summary>
        public DatabaseParam DatabaseParam = null;

        /// <summary>
        /// Also serves as the language key for the group box header, with "Database" as the
        /// fallback text.
        /// </summary>
        public string StrHeader = string.Empty;

        /// <summary>
        /// When true, ShowConfig disables the type, server, port, user and password inputs and both
        /// buttons. Only the database name field stays editable.
        /// </summary>
        public bool SameConfig = false;

        /// <summary>
        /// Entries are matched by Name. A key with no entry falls back to its English default, so
        /// an empty list shows every default.
        /// </summary>
        public List<Language> ListLanguages = null;

        /// <summary>
        /// Gates comboDBType_SelectionChanged. It is false while ShowConfig selects the stored
        /// type, so loading does not overwrite the port and user, and true afterwards so user
        /// selections apply defaults.
        /// </summary>
        private bool mBindDBNormalParam = false;

        public UCDatabaseConfig()
        {
            mBindDBNormalParam = false;
            InitializeComponent();

            ListLanguages = new List<Language>();
        }

        /// <summary>
        /// 初始化显示数据
        /// </summary>
        /// <param name="header"></param>
        /// <param name="dataParam"></param>
        /// <param name="hasCreateBtn">是否有创建数据库按钮</param>
        public void InitData(string header, DatabaseParam dataParam, bool hasCreateBtn)
        {
            // Only ShowConfig reads this flag. The two-argument overload leaves it at its previous
            // value, which is false unless set.
            this.HasCreateBtn = hasCreateBtn;            
            InitData(header, dataParam);
        }

        public void InitData(string header, DatabaseParam databaseParam)
        {
            this.StrHeader = header;
            this.DatabaseParam = databaseParam;

            // This only fills the combo box. The stored type is selected later in ShowConfig.
            InitDatabaseTypeData();
        }

        public void SetLanguages(List<Language> listLanguages)
        {
            // A null list keeps the current languages and leaves all labels as they were.
            if (listLanguages == null)
            {
                return;
            }

            this.ListLanguages = listLanguages;

            // The header passed to InitData is used as a lookup key, so a header with no matching
            // entry shows "Database".
            this.groupDatabase.Header = GetLanguageDisplay(StrHeader, "Database");
            
            this.lbDBType.Content = GetLanguageDisplay("lblDBType", "DB Tye");
            this.lbServer.Content = GetLanguageDisplay("lblDBServer", "Server");
            this.lbPort.Content = GetLanguageDisplay("lblDBPort", "Port");
            this.lbDBName.Content = GetLanguageDisplay("lblDBName", "DB Name");
            this.lbUser.Content = GetLanguageDisplay("lblUser", "User");
            this.lbPassword.Content = GetLanguageDisplay("lblPassword", "Password");

            this.btnTest.Content = GetLanguageDisplay("btnTestSDKDB", "Test");
            this.btnCreate.Content = GetLanguageDisplay("btnCreateSDKDB", "Create");
        }

        public string GetDBName()
        {
            return txtDBName.Text;
        }

        private string GetLanguageDisplay(string name, string defaultDisplay)
        {
            // If names repeat, the first matching entry wins.
            Language language = ListLanguages.FirstOrDefault( l => l.Name == name );
            if( language == null )
            {
                return defaultDisplay;
            }
            
            return language.Content;
        }

        private void InitDatabaseTypeData()
        {
            // Clearing first keeps repeated InitData calls from adding the three entries again.
            comboDBType.Items.Clear();

            // Type is what GetConfig and the button handlers read. Display is the text ToString
            // returns.
            DBTypeBindItem bindItem = new DBTypeBindItem();
            bindItem.Type = DatabaseType.MySql;
            bindItem.Display = "MySql";
            comboDBType.Items.Add(bindItem);
            
            bindItem = new DBTypeBindItem();
            bindItem.Type = DatabaseType.SqlServer;
            bindItem.Display = "SQLServer";
            comboDBType.Items.Add(bindItem);

            bindItem = new DBTypeBindItem();
            bindItem.Type = DatabaseType.Oracle;
            bindItem.Display = "Oracle";
            comboDBType.Items.Add(bindItem);
        }

        private void BindDatabaseType()
        {
            if (DatabaseParam == null)
            {
                return;
            }


            DBTypeBindItem bindItem;
            // The loop does not stop at a match, so the last matching item stays selected. If no
            // item matches, the current selection is kept.
            foreach (object item in comboDBType.Items)
            {
                bindItem = item as DBTypeBindItem;
                if (bindItem != null)
                {
                    if (bindItem.Type == DatabaseParam.Type)
                    {
                        comboDBType.SelectedItem = item;
                    }
                }
            }
        }

        /// <summary>
        /// 显示控制界面
        /// </summary>
        public void ShowConfig()
        {
            // Reapplying the current list picks up the StrHeader that InitData set after
            // SetLanguages was last called.
            SetLanguages(ListLanguages);

            // Selecting an item raises SelectionChanged. The flag is off around BindDatabaseType
            // so the stored port and user survive, then on for user changes.
            mBindDBNormalParam = false;

            BindDatabaseType();

            mBindDBNormalParam = true;

            // The flag is already true here, so with no parameters the fields and enabled states
            // keep their earlier values.
            if (this.DatabaseParam == null)
            {
                return;
            }
            
            this.txtServer.Text = DatabaseParam.Server;
            // The port is shown as text and parsed back with int.Parse in GetConfig.
            this.txtPort.Text = DatabaseParam.Port.ToString();
            this.txtDBName.Text = DatabaseParam.DBName;
            this.txtUser.Text = DatabaseParam.LoginUser;
            this.txtPassword.Password = DatabaseParam.LoginPassword;

            // Nothing here makes the button visible again, so it stays collapsed on later
            // ShowConfig calls even after HasCreateBtn turns true.
            if (HasCreateBtn == false)
            {
                this.btnCreate.Visibility = Visibility.Collapsed;
            }

            if (SameConfig)
            {
                this.comboDBType.IsEnabled = false;
                this.txtServer.IsEnabled = false;
                this.txtPort.IsEnabled = false;
                this.txtUser.IsEnabled = false;
                this.txtPassword.IsEnabled = false;
                this.btnCreate.IsEnabled = false;
                this.btnTest.IsEnabled = false;               
            }
            else
            {
                this.comboDBType.IsEnabled = true;
                this.txtServer.IsEnabled = true;
                this.txtPort.IsEnabled = true;
                this.txtUser.IsEnabled = true;
                this.txtPassword.IsEnabled = true;
                this.btnCreate.IsEnabled = true;
                this.btnTest.IsEnabled = true;
            }
        }

        /// <summary>
        /// 获取控制界面的用户设定
        /// </summary>
        public DatabaseParam GetConfig()
        {
            try
            {
                // CheckInput has already shown its own error message, so returning null needs no
                // further message.
                if (false == CheckInput())
                {
                    return null;
                }

                DatabaseParam databaseParam = new DatabaseParam();

                // With no item selected, Type keeps whatever value a new DatabaseParam starts
                // with.
                DBTypeBindItem bindItem = comboDBType.SelectedItem as DBTypeBindItem;
                if (bindItem != null)
                {
                    databaseParam.Type = bindItem.Type;
                }

                databaseParam.Server = this.txtServer.Text;
                // CheckInput has already rejected text that int.TryParse cannot read, such as
                // "abc" or "99999999999", so this parse succeeds.
                databaseParam.Port = int.Parse(this.txtPort.Text);
                databaseParam.DBName = this.txtDBName.Text;
                databaseParam.LoginUser = this.txtUser.Text;
                databaseParam.LoginPassword = this.txtPassword.Password;

                // Only a successful read replaces the stored parameters. A validation failure
                // leaves DatabaseParam unchanged.
                this.DatabaseParam = databaseParam;

                return databaseParam;
            }
            catch (Exception exc)
            {
                ShowErrorMessage(exc.Message);
                return null;
            }
        }

        public bool CheckInput()
        {
            // IsNullOrEmpty lets whitespace through, so a server of " " passes this check. The
            // password is read from the password box.
            if (string.IsNullOrEmpty(this.txtServer.Text)
                || string.IsNullOrEmpty(this.txtPort.Text)
                || string.IsNullOrEmpty(this.txtDBName.Text)
                || string.IsNullOrEmpty(this.txtUser.Text)
                || string.IsNullOrEmpty(this.txtPassword.Password))
            {
                ShowErrorMessage(GetLanguageDisplay("E_InputInvalid", "Input data invalid"));
                return false;
            }

            int port;
            // Any int is accepted here, including "0" or "-1", because no range is checked.
            if (int.TryParse(this.txtPort.Text, out port) == false)
            {
                ShowErrorMessage(GetLanguageDisplay("E_InputInvalid", "Input data invalid"));
                return false;
            }

            return true;
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            if (CheckInput() == false)
            {
                return;
            }

            // Built the same way as in GetConfig but never stored, so testing does not change
            // DatabaseParam.
            DatabaseParam databaseParam = new DatabaseParam();
            DBTypeBindItem bindItem = comboDBType.SelectedItem as DBTypeBindItem;
            if (bindItem != null)
            {
                databaseParam.Type = bindItem.Type;
            }
            
            databaseParam.Server = this.txtServer.Text;
            databaseParam.Port = int.Parse(this.txtPort.Text);
            databaseParam.DBName = this.txtDBName.Text;
            databaseParam.LoginUser = this.txtUser.Text;
            databaseParam.LoginPassword = this.txtPassword.Password;

            string errorText = string.Empty;
            // A type outside these three cases shows no message at all.
            switch (databaseParam.Type)
            {
                case DatabaseType.MySql:
                    if (MySqlOperation.TestConnection(databaseParam, ref errorText) == true)
                    {
                        ShowInfoMessage(GetLanguageDisplay("DatabaseConnected", "Test connection ok"));
                    }
                    else
                    {
                        ShowErrorMessage(string.Format("{0}.\r\n{1}", GetLanguageDisplay("DatabaseConnectingError", "Test connection fail"), errorText));
                    }
                    break;

                case DatabaseType.Oracle:
                    if (OracleOperation.TestConnection(databaseParam, ref errorText) == true)
                    {
                        ShowInfoMessage(GetLanguageDisplay("DatabaseConnected", "Test connection ok"));
                    }
                    else
                    {
                        ShowErrorMessage(string.Format("{0}.\r\n{1}", GetLanguageDisplay("DatabaseConnectingError", "Test connection fail"), errorText));
                    }
                    break;
                case DatabaseType.SqlServer:
                    if (SqlServerOperation.TestConnection(databaseParam, ref errorText) == true)
                    {
                        ShowInfoMessage(GetLanguageDisplay("DatabaseConnected", "Test connection ok"));
                    }
                    else
                    {
                        ShowErrorMessage(string.Format("{0}.\r\n{1}", GetLanguageDisplay("DatabaseConnectingError", "Test connection fail"), errorText));
                    }
                    break;
            }
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            string errorText = string.Empty;

            // Setup files are looked up per engine under the application folder, for example
            // BaseDirectory\Database\mysql for MySql.
            string databasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database");
            bool retVal = false;

            if (CheckInput() == false)
            {
                return;
            }

            // Unlike Test, this path stores the entered parameters in DatabaseParam through
            // GetConfig, which runs CheckInput a second time.
            DatabaseParam databaseParam = GetConfig();
            switch (databaseParam.Type)
            {
                case DatabaseType.MySql:
                    databasePath = Path.Combine(databasePath, "mysql");
                    retVal = MySqlOperation.CreateDatabase(databaseParam, databasePath, ref errorText);                    
                    break;
                case DatabaseType.Oracle:
                    databasePath = Path.Combine(databasePath, "oracle");
                    retVal = OracleOperation.CreateDatabase(databaseParam, databasePath, ref errorText);                    
                    break;
                case DatabaseType.SqlServer:
                    databasePath = Path.Combine(databasePath, "sqlserver");
                    retVal = SqlServerOperation.CreateDatabase(databaseParam, databasePath, ref errorText);
                    break;
            }
            
            // retVal starts false, so a type matching no case is reported as a failure with empty
            // error text.
            if (retVal==false)
            {
                // This failure text is fixed English, while the success text goes through the
                // language lookup.
                ShowErrorMessage(string.Format("Create database fail.\r\n{0}", errorText));
                return;
            }

            ShowInfoMessage(GetLanguageDisplay("DatabaseCreated", "Database created."));
        }

        private void ShowInfoMessage(string msg)
        {
            MessageBox.Show(msg, "VelriMex", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ShowErrorMessage(string msg)
        {
            MessageBox.Show(msg, "VelriMex", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Runs only after ShowConfig has set the flag. It replaces whatever the user typed in the
        /// port and user fields; for example, choosing Oracle sets port 1521 and user "system" in
        /// both the fields and DatabaseParam.
        /// </summary>
        private void comboDBType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mBindDBNormalParam)
            {
                DBTypeBindItem bindItem = comboDBType.SelectedItem as DBTypeBindItem;
                if (bindItem != null)
                {
                    DatabaseParam.Type = bindItem.Type;
                    switch (DatabaseParam.Type)
                    {
                        case DatabaseType.MySql:
                            DatabaseParam.Port = 3306;
                            txtPort.Text = "3306";
                            DatabaseParam.LoginUser = @"root";
                            txtUser.Text = @"root";
                            break;
                        case DatabaseType.Oracle:
                            DatabaseParam.Port = 1521;
                            txtPort.Text = "1521";
                            DatabaseParam.LoginUser = @"system";
                            txtUser.Text = @"system";
                            break;
                        case DatabaseType.SqlServer:
                            DatabaseParam.Port = 1433;
                            txtPort.Text = "1433";
                            DatabaseParam.LoginUser = @"sa";
                            txtUser.Text = @"sa";
                            break;
                    }
                    
                }               
            }
        }
    }

    /// <summary>
    /// Pairs a DatabaseType with its name for the type combo box. ToString returns Display, the
    /// name set in InitDatabaseTypeData.
    /// </summary>
    public class DBTypeBindItem
    {
        public DatabaseType Type { get; set; }

        public string Display { get; set; }

        public override string ToString()
        {
            return Display;
        }
    }
}
