/*
 * Enums naming configuration file kinds and the three supported database types.
 */
using System.ServiceModel;
using System.ServiceProcess;

namespace VelriMex
{
    public enum ConfigFileType
    {
        WebConfig,
        AppConfig,
    }

    public enum DatabaseType
    {
        MySql,
        SqlServer,
        Oracle,
    }
}
