/*
 * Format strings for the licence SDK's log lines and returned messages, filled with string.Format.
 * Fields are tab-separated, and L51, L200, L300, L400, L700 and L2000 take no arguments.
 */
namespace VC38iQjyKeTGoLFluR
{
    /// <summary>
    ///     LicSDK 日志与返回信息格式
    /// </summary>
    internal static class Lang
    {
        public const string L0 = "{0}\t{1}";
        public const string L1 = "Exception.\t{0}";
        public const string L2 = "Reconnect and logon fail.\t{0}\t{1}";
        public const string L3 = "Get license after reconnect fail.\t{0}\t{1}";
        public const string L50 = "Monitor thread started.\t{0}";
        public const string L51 = "Monitor thread stopped.";
        public const string L101 = "Connect to license server fail.\t{0}:{1}";
        public const string L200 = "License list is empty.";
        public const string L300 = "License client not created.";
        public const string L400 = "Not logged on.";
        public const string L401 = "Logon refused.\t{0}\t{1}";
        public const string L500 = "Wait for response timeout.\t{0}";
        public const string L700 = "Response invalid.";
        public const string L2000 = "Logon successful.";
        public const string L2002 = "Logon fail.\t{0}";
        public const string Lout00 = "Send:\t{0}";
        /// <summary>
        /// Takes three values; passing fewer makes string.Format throw a FormatException.
        /// </summary>
        public const string LOut1 = "Receive:\t{0}\t{1}\t{2}";
        public const string LOut2 = "Licenses:\t{0}";
        public const string LOut3 = "Release licenses:\t{0}";
        public const string LNotify2 = "Disconnected from license server.\t{0}";
    }
}
