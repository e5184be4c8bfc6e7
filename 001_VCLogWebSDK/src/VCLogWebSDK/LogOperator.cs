/*
 * Writes tab-separated log lines to a text file inside a per-day directory. It moves to a new file
 * when the day changes or the file grows past a size limit, and a background thread deletes old
 * day directories. Start must run first: it resolves the dated directory, opens the append-mode
 * StreamWriter and launches the deletion thread once. Every write path, including the level
 * helpers and the asynchronous delegate, goes through WriteOperationLog. That method filters by
 * the LogMode mask, reopens through Start on a date change, writes under mLogWriterLocker and then
 * calls BackupLog to rotate oversized files. Failures are reported through a false return and the
 * ErrorMsg text rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

namespace VCLogWebSDK
{
    /// <summary>
    /// 日志记录类
    /// </summary>
    public class LogOperator
    {
        /// <summary>
        /// 异步日志记录委托
        /// </summary>
        private delegate void WriteLogDelegate(LogMode level, string category, string msg);

        /// <summary>
        /// 异步记录日志委托
        /// </summary>
        private WriteLogDelegate mWriteLogDelegate = null;

        /// <summary>
        /// 日志写入流文件
        /// </summary>
        private StreamWriter mLogWriter = null;

        /// <summary>
        /// 日志写入流文件锁（锁同一个对象）
        /// </summary>
        private object mLogWriterLocker = null;

        /// <summary>
        /// 上次记录日志的日期
        /// </summary>
        private DateTime mLastDate = DateTime.Now;

        /// <summary>
        /// 删除日志线程
        /// </summary>
        private Thread mThreadDelete = null;

        /// <summary>
        /// 日志文件大小单位K
        /// </summary>
        private const int LOG_FILE_SIZE = 1000;

        /// <summary>
        /// 日志存储目录大小单位m
        /// </summary>
        private const int LOG_DIR_SIZE = 10;

        /// <summary>
        /// 默认日志文件名称
        /// </summary>
        private const string LOG_FILE_NAME = "log";

        /// <summary>
        /// 默认日志存储路径
        /// </summary>
        private const string LOG_PATH = "log";

        /// <summary>
        /// 默认日志名称
        /// </summary>
        private const string LOG_NAME = "XJLogOperator";

        /// <summary>
        /// 日志保存天数；不设置为-1；设置为>=0
        /// </summary>
        private const int LOG_SAVE_DAYS = 10;

        /// <summary>
        /// 是否开启线程
        /// </summary>
        private bool m_bStart;

        /// <summary>
        /// 日志文件最大尺寸
        /// </summary>
        private int mLogFileMaxSize;

        /// <summary>
        /// 日志文件存储目录最大尺寸
        /// </summary>
        private int mLogDirMaxSize;

        /// <summary>
        /// 日志文件名称
        /// </summary>
        private string mLogFileName;

        /// <summary>
        /// 日志存储路径
        /// </summary>
        private string mLogPath;

        /// <summary>
        /// 带日期的日志存储路径
        /// </summary>
        private string m_LogPathDate;

        /// <summary>
        /// 异常日志
        /// </summary>
        private string mErrorMsg;

        /// <summary>
        /// 日志名称
        /// </summary>
        private string mLogName;

        /// <summary>
        /// 日志写入模式
        /// </summary>
        private LogMode mLogMode;

        /// <summary>
        /// 日志保留天数
        /// </summary>
        public int mLogSaveDays;


        #region 属性
        /// <summary>
        /// 设置日志文件最大尺寸
        /// </summary>
        public int LogFileMaxSize
        {
            set
            {
                // Kilobytes; BackupLog rotates once the file exceeds this value times 1024 bytes,
                // so the default 1000 means 1,024,000 bytes.
                mLogFileMaxSize = value;
            }
        }

        /// <summary>
        /// 设置日志文件存储目录最大尺寸
        /// </summary>
        public int LogDirMaxSize
        {
            set
            {
                mLogDirMaxSize = value;
            }
        }

        /// <summary>
        /// 日志文件名称
        /// </summary>
        public string LogFileName
        {
            get
            {
                return mLogFileName;
            }
            set
            {
                // Read by Start, the LogPath setter and BackupLog when they build the file name,
                // e.g. "log" gives logyyyyMMdd.txt.
                mLogFileName = value;
            }
        }

        /// <summary>
        /// 日志存储路径（存储日志路径 mLogPath + DateTime.Now.ToString("yyyyMMdd)）
        /// </summary>
        public string LogPath 
        {
            get
            {
                return mLogPath;
            }
            set
            {
                // Null or empty falls back to the default "log", so Start's empty-path check
                // cannot fail through this setter.
                mLogPath = string.IsNullOrEmpty(value) ? LOG_PATH : value;

                //经过截正过后的日志路径
                if (!Path.IsPathRooted(mLogPath))
                {
                    // A relative path resolves under the application base directory with a
                    // yyyyMMdd subfolder, e.g. "log" becomes <BaseDirectory>\log\yyyyMMdd; a
                    // rooted path leaves m_LogPathDate as it was.
                    m_LogPathDate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("{0}{1}", mLogPath, "\\" + DateTime.Now.ToString("yyyyMMdd")));
                }

                //修改日志文件路径后，要重新创建
                if (mLogWriter != null)
                {
                    try//停止时先释放文件句柄 
                    {
                        // An open writer is released and replaced so later lines go to the new
                        // directory; errors while disposing are ignored.
                        mLogWriter.Dispose();
                        mLogWriter = null;
                    }
                    catch
                    {
                    }

                    // The file name uses mLastDate, the day of the currently open file, not
                    // today's date.
                    string LogFilePath = Path.Combine(m_LogPathDate, string.Format("{0}{1}.txt", mLogFileName, mLastDate.ToString("yyyyMMdd")));

                    // CreateDirectory does nothing when the folder already exists.
                    Directory.CreateDirectory(m_LogPathDate);
                    // Opens in append mode with the system default encoding, so the existing
                    // content of that day's file is kept.
                    mLogWriter = new StreamWriter(LogFilePath, true, Encoding.Default);
                }
            }
        }

        /// <summary>
        /// 异常日志
        /// </summary>
        public string ErrorMsg
        {
            get
            {
                // Holds the last failure text: a message from Start or BackupLog, or the full
                // exception string from WriteOperationLog; a later success does not clear it.
                return mErrorMsg;
            }
        }

        /// <summary>
        /// 日志名称
        /// </summary>
        public string LogName
        {
            set
            {
                // Used as the category by the two-argument WriteOperationLog.
                mLogName = value;
            }
        }

        /// <summary>
        /// 日志写入模式
        /// </summary>
        public LogMode LogMode
        {
            get
            {
                return mLogMode;
            }
            set
            {
                // Treated as a bit mask: WriteOperationLog keeps a line only when its mode shares
                // a bit with this value.
                mLogMode = value;
            }
        }
        #endregion

        #region construct
        /// <summary>
        /// Sets defaults and precomputes the dated directory but opens no file; WriteOperationLog
        /// calls Start itself when the writer is still null.
        /// </summary>
        public LogOperator()
        {
            // The delegate is bound to the void wrapper so that WriteOperationAsync can queue
            // writes.
            this.mWriteLogDelegate = new WriteLogDelegate(this.WriteOperationLogWithoutReturn);
            // One lock object shared by Start, WriteOperationLog and BackupLog so they take turns
            // using mLogWriter.
            this.mLogWriterLocker = new object();
            this.mLogMode = LogMode.General;
            this.mLogName = LOG_NAME;
            this.mLogFileMaxSize = LOG_FILE_SIZE;
            this.mLogDirMaxSize = LOG_DIR_SIZE;
            this.mLogFileName = LOG_FILE_NAME;
            this.mLogPath = LOG_PATH;
            this.mLastDate = DateTime.Now;

            // -1 turns deletion off: DeleteLogWorker only deletes while this value is zero or
            // more.
            this.mLogSaveDays = -1;//日志保留天数

            //经过截正过后的日志路径 log
            if (!Path.IsPathRooted(mLogPath))
            {
                m_LogPathDate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("{0}{1}", mLogPath, "\\" + DateTime.Now.ToString("yyyyMMdd")));
            }
        }

        /// <summary>
        /// Same defaults, with logName used as the default category.
        /// </summary>
        public LogOperator(string logName)
            : this()
        {
            this.mLogName = logName;
        }
        #endregion

        #region method
        /// <summary>
        /// 启动日志记录线程
        /// </summary>
        /// <remarks>
        /// 启动日志线程前需要对日志对象进行初始化，包括LogName、LogMode等
        /// </remarks>
        public bool Start()
        {
            //如果文件名或路径为空，启动失败
            if (string.IsNullOrEmpty(this.mLogPath) || string.IsNullOrEmpty(this.mLogFileName))
            {
                // Start fails before touching the file system, and ErrorMsg explains why.
                this.mErrorMsg = "Log file name or log file path is empty.";
                return false;
            }
            try
            {
                //1、初始路径
                DateTime currentTime = DateTime.Now;
                // mLastDate marks the day of the file about to be opened; WriteOperationLog
                // compares against it to detect a date change.
                this.mLastDate = currentTime;

                // Recomputed here whether or not the path is rooted; Path.Combine returns its
                // second part unchanged when that part is rooted, so an absolute LogPath also
                // works.
                this.m_LogPathDate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("{0}{1}", mLogPath, "\\" + DateTime.Now.ToString("yyyyMMdd")));

                string strLogPath_Day = this.m_LogPathDate;//日期末级目录

                if (!Directory.Exists(strLogPath_Day))
                {
                    Directory.CreateDirectory(strLogPath_Day);//不存在则创建目录
                    // Only a newly created directory gets the rule for Everyone; an existing
                    // directory is left as it is.
                    addDirPower(strLogPath_Day, "Everyone", "FullControl");
                }
                // The formats yyy and yyyy give the same text for four-digit years, so this name
                // matches the one BackupLog and the LogPath setter build.
                string LogFilePath = Path.Combine(strLogPath_Day, string.Format("{0}{1}.txt", mLogFileName, currentTime.ToString("yyyMMdd")));

                //2、打开日志文件流
                lock (this.mLogWriterLocker)
                {
                    // A writer from an earlier Start, such as the previous day's file, is released
                    // before the new one is opened.
                    if (this.mLogWriter != null)
                    {
                        try//停止时先释放文件句柄 
                        {
                            this.mLogWriter.Dispose();
                            this.mLogWriter.Close();
                            this.mLogWriter = null;
                        }
                        catch
                        {
                        }
                    }

                    // Append mode keeps earlier lines when Start runs again on the same day.
                    mLogWriter = new StreamWriter(LogFilePath, true/*追加写模式*/, Encoding.Default);

                    //3、记录开始日志
                    mLogWriter.WriteLine("{0}\tLog Started.{1}",
                        LogMode.Info,
                        this.mLastDate.ToString("yyyy/MM/dd"));
                    // The header line is Info, a tab, then "Log Started." followed by the date; it
                    // is flushed at once.
                    mLogWriter.Flush();
                }

                //4、启动删除线程
                if (!m_bStart)
                {
                    // m_bStart makes sure only the first successful Start launches the deletion
                    // thread; later day changes skip this step.
                    StartDeleteLogThread();
                    m_bStart = true;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures from directory creation, the ACL change or opening the file end here,
                // and only the message text is kept.
                this.mErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 停止记录日志
        /// </summary>
        public void Stop()
        {
            // The deletion thread is aborted first, then the file handle is released; errors while
            // closing are ignored.
            this.StopDeleteThread();
            if (mLogWriter != null)
            {
                try//停止时先释放文件句柄 
                {
                    this.mLogWriter.Dispose();
                    this.mLogWriter.Close();
                    this.mLogWriter = null;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// 写日志
        /// </summary>
        public bool WriteOperationLog(LogMode mode, string category, string msg)
        {
            try
            {
                // Bitwise test: a mode with no bit in common with mLogMode is skipped but still
                // reported as success.
                if ((mode & this.mLogMode) == 0)//如果当前log类型mode与日志输出级别设置不相同，则不记录
                {
                    return true;
                }

                DateTime currentTime = DateTime.Now;
                // On a new calendar day Start opens a fresh dated directory and file; if that
                // fails, the line is dropped and false is returned.
                if (this.mLastDate.Date != currentTime.Date)//跨天 需要重新调用Start()
                {
                    if (!Start())
                    {
                        return false;
                    }
                }

                if (mLogWriter == null)
                {
                    // Covers writes made before any Start or after Stop; its result is not
                    // checked, and the null test under the lock below handles a failed open.
                    Start();
                }

                // Short categories get an extra tab to keep the columns aligned: "Main" (4 chars)
                // becomes "Main\t" before the separator tab; a null category throws and ends in
                // the catch.
                if (category.Length <= 8)
                {
                    category += "\t";
                }

                // Line layout is mode, time of day to milliseconds, category and message,
                // separated by tabs, e.g. Info, 13:05:07.042, Main, then the text.
                string result = string.Format("{0}\t{1}\t{2}\t{3}", mode, currentTime.ToString("HH:mm:ss.fff"), category, msg);
                lock (this.mLogWriterLocker)
                {
                    if (mLogWriter != null)
                    {
                        mLogWriter.WriteLine(result);
                        // Flushing each line keeps the on-disk length current for the size check
                        // in BackupLog.
                        mLogWriter.Flush();
                    }
                }

                // Runs after every written line, so rotation happens as soon as one write pushes
                // the file over the limit.
                if (!BackupLog())//检查是否需要备份日志文件
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Unlike Start, this keeps the full exception text, stack trace included.
                this.mErrorMsg = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        public bool WriteOperationLog(LogMode mode, string msg)
        {
            // Uses LogName as the category.
            return this.WriteOperationLog(mode, this.mLogName, msg);
        }

        /// <summary>
        /// 异步记日志
        /// </summary>
        public void WriteOperationAsync(LogMode mode, string category, string msg)
        {
            // Runs the write on a thread-pool thread through BeginInvoke; the result is discarded,
            // only ErrorMsg records failures, and lines queued this way may land out of call
            // order.
            this.mWriteLogDelegate.BeginInvoke(mode, category, msg, null, null);
        }

        /// <summary>
        /// 记录Debug日志
        /// </summary>
        public bool LogDebug(string category, string msg)
        {
            // These level helpers differ only in the LogMode they pass, and each one is still
            // subject to the LogMode mask.
            return this.WriteOperationLog(LogMode.Debug, category, msg);
        }

        /// <summary>
        /// 记录Info日志
        /// </summary>
        public bool LogInfo(string category, string msg)
        {
            return this.WriteOperationLog(LogMode.Info, category, msg);
        }

        /// <summary>
        /// 记录Warn日志
        /// </summary>
        public bool LogWarn(string category, string msg)
        {
            return this.WriteOperationLog(LogMode.Warn, category, msg);
        }

        /// <summary>
        /// 记录Error日志
        /// </summary>
        public bool LogError(string category, string msg)
        {
            return this.WriteOperationLog(LogMode.Error, category, msg);
        }

        /// <summary>
        /// 记录Fatal日志
        /// </summary>
        public bool LogFatal(string category, string msg)
        {
            return this.WriteOperationLog(LogMode.Fatal, category, msg);
        }
        #endregion

        #region private

        /// <summary>
        /// 备份日志
        /// </summary>
        private bool BackupLog()
        {

            // Rebuilds the current file's path from mLastDate; if no file exists at that path, the
            // method returns false with a "File not exist." message.
            string LogFilePath = Path.Combine(m_LogPathDate, string.Format("{0}{1}.txt", mLogFileName, mLastDate.ToString("yyyyMMdd")));

            if (!File.Exists(LogFilePath))
            {
                mErrorMsg = string.Format("File not exist.\t{0}", LogFilePath);
                return false;
            }

            //备份文件
            lock (mLogWriterLocker)
            {

                FileInfo prefileinfo = new FileInfo(LogFilePath);

                long filelength = prefileinfo.Length;

                // The limit is in kilobytes: with the default 1000, a file of 1,024,001 bytes or
                // more is rotated.
                if (filelength > mLogFileMaxSize * 1024)//大于日志文件最大尺寸
                {
                    string strBackupPath = string.Empty;
                    // The backup name adds a time stamp down to milliseconds to the same prefix,
                    // in the same dated directory.
                    strBackupPath = Path.Combine(m_LogPathDate, string.Format("{0}{1}.txt", mLogFileName, DateTime.Now.ToString("yyyyMMddhhmmssfff")));
                    // The writer must release the file before MoveTo can rename it.
                    mLogWriter.Dispose();
                    mLogWriter.Close();
                    bool bMoved = false;
                    try
                    {
                        prefileinfo.MoveTo(strBackupPath);
                        bMoved = true;
                    }
                    catch (Exception ex)
                    {
                        mErrorMsg = ex.Message;
                    }
                    // A new writer on the original path is created whether or not the move worked,
                    // so logging continues; after a failed move it appends to the old file.
                    mLogWriter = new StreamWriter(LogFilePath, true, Encoding.Default);//创建新日志文件
                    if (!bMoved)
                    {
                        return false;
                    }

                    // This nested write runs while the lock is held, which works because a C# lock
                    // can be re-entered by the same thread; the fresh file is small, so the nested
                    // BackupLog does not rotate again.
                    WriteOperationLog(LogMode.Info, "BackupLog", string.Format("Backup log {0} successful.", strBackupPath));
                }

            }
            return true;
        }

        /// <summary>
        /// 异步写日志委托
        /// </summary>
        /// <param name="mode">日志类型</param>
        /// <param name="msg">日志内容</param>
        private void WriteOperationLogWithoutReturn(LogMode mode, string category, string msg)
        {
            // Gives the asynchronous delegate a void signature by discarding the bool result.
            this.WriteOperationLog(mode, category, msg);
        }

        /// <summary>
        /// 设置文件/目录权限
        /// </summary>
        private void addDirPower(string dirName, String username, string power)
        {
            //获取目录的访问权限、安全性的类

            DirectoryInfo info = new DirectoryInfo(dirName);

            if ((info.Attributes & FileAttributes.ReadOnly) != 0)

            {

                // Clears a read-only flag before the ACL is changed; assigning Normal also
                // replaces every other attribute flag.
                info.Attributes = FileAttributes.Normal;

            }

            // Reads the current ACL so the new rule is added to it, then writes it back at the
            // end.
            System.Security.AccessControl.DirectorySecurity dSecurity = info.GetAccessControl();

            switch (power)
            {
                case "FullControl":

                    // ContainerInherit with InheritOnly makes the full-control rule apply to
                    // subdirectories but not to this directory itself.
                    dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(username, System.Security.AccessControl.FileSystemRights.FullControl,
                        System.Security.AccessControl.InheritanceFlags.ContainerInherit, System.Security.AccessControl.PropagationFlags.InheritOnly,
                        System.Security.AccessControl.AccessControlType.Allow));

                    break;

                case "ReadOnly":

                    // The other rights are granted on the directory itself, with no inheritance.
                    dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(username, System.Security.AccessControl.FileSystemRights.Read,
                        System.Security.AccessControl.AccessControlType.Allow));

                    break;

                case "Write":

                    dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(username, System.Security.AccessControl.FileSystemRights.Write,
                        System.Security.AccessControl.AccessControlType.Allow));

                    break;

                case "Modify":

                    dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(username, System.Security.AccessControl.FileSystemRights.Modify,
                        System.Security.AccessControl.AccessControlType.Allow));

                    break;


            }

            // Runs even when power matched no case, writing back the unchanged ACL.
            info.SetAccessControl(dSecurity);
        }

        /// <summary>
        /// 删除日志线程
        /// </summary>
        private void StartDeleteLogThread()
        {


            // An existing worker is aborted so that each instance runs only one deletion thread.
            if (this.mThreadDelete != null)
            {
                try
                {
                    this.mThreadDelete.Abort();
                    this.mThreadDelete = null;
                }
                catch
                {
                }
            }
            try
            {
                // A background thread does not keep the process alive at shutdown.
                this.mThreadDelete = new Thread(new ThreadStart(DeleteLogWorker)) { IsBackground = true };
                this.mThreadDelete.Start();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Aborts the deletion worker if one is running; Stop calls this before closing the file.
        /// </summary>
        private void StopDeleteThread()
        {
            if (this.mThreadDelete != null)
            {
                try
                {
                    this.mThreadDelete.Abort();
                    this.mThreadDelete = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 删除日志
        /// </summary>
        private void DeleteLogWorker()
        {
            while (true)
            {
                // Passes 5 to SleepSeconds on each loop; while mLogSaveDays is negative the loop
                // keeps polling, so setting the public field later turns deletion on without a
                // restart.
                SDKServer.SleepSeconds(5);
                if (mLogSaveDays >= 0)
                {
                    DeleteLog();
                    // After a deletion pass it passes 60 * 60 = 3600 to SleepSeconds before
                    // checking again.
                    SDKServer.SleepSeconds(60 * 60);
                }
            }
        }

        /// <summary>
        /// 删除日志文件
        /// </summary>
        private void DeleteLog()
        {
            // Scans the root log folder rather than the dated one, since each day has its own
            // subdirectory.
            string strLogPath = Path.IsPathRooted(mLogPath)
                    ? mLogPath
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mLogPath);

            // GetDirectories is outside the try below, so only errors while deleting a single
            // folder are caught and logged.
            DirectoryInfo LogPath_Root = new DirectoryInfo(strLogPath);//根目录

            // Sorted newest first; the loop below walks from the end, so the oldest directories
            // are handled first.
            List<DirectoryInfo> list = LogPath_Root.GetDirectories("*").OrderByDescending(f => f.LastWriteTime).ToList();

            #region 删除最后修改日期判断 当天 或当天前一天
            DateTime Now = DateTime.Now;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // Compares age in fractional days with mLogSaveDays: with 10, a folder last
                // written 10.5 days ago is deleted and one written exactly 10 days ago is kept;
                // with 0, any earlier last write time qualifies.
                if ((Now - list[i].LastWriteTime).TotalDays > mLogSaveDays)
                {
                    try
                    {
                        // The notice is logged before the deletion and appears only if Warn is
                        // enabled in LogMode.
                        WriteOperationLog(LogMode.Warn, "DeleteLogFile", string.Format("Delete log file {0}", list[i].Name));
                        // Delete(true) removes the folder together with all of its contents.
                        list[i].Delete(true);
                    }
                    catch (Exception ex)
                    {
                        WriteOperationLog(LogMode.Warn, "DeleteLogFile", string.Format("Delete log file fail!\t{0}", ex.Message));
                    }
                }
            }


            #endregion
        }

        #endregion




    }
}
