using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using NLog;

namespace MagicalFinder.Shared
{
    /// <summary>
    /// Writes every level to System.Diagnostics.Trace. The NLog logger and the file size and count
    /// constants are not used by the methods shown.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        private NLog.ILogger Log = LogManager.GetCurrentClassLogger();

        #region 定数

        // ログファイルの最大サイズ
        private const int MAX_FILE_SIZE = 1048576;

        // ログファイルの世代数
        private const int MAX_FILE_COUNT = 6;

        #endregion

        /// <summary>
        /// 各プラットフォームで初期化処理を行う
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Trace
        /// </summary>
        /// <param name="message"></param>
        /// <param name="classname"></param>
        /// <param name="methodname"></param>
        public void Trace(string message, string classname, string methodname)
        {
            // Format is "time|Level|Class.Method message". The time uses DateTime.Now with the
            // current culture, so it varies by locale.
            System.Diagnostics.Trace.WriteLine(String.Format("{0}|Trace|{1}.{2} {3}", DateTime.Now.ToString(), classname, methodname, message));
        }

        /// <summary>
        /// Debug
        /// </summary>
        /// <param name="message"></param>
        /// <param name="classname"></param>
        /// <param name="methodname"></param>
        public void Debug(string message, string classname, string methodname)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0}|Debug|{1}.{2} {3}", DateTime.Now.ToString(), classname, methodname, message));
        }

        /// <summary>
        /// Info
        /// </summary>
        /// <param name="message"></param>
        /// <param name="classname"></param>
        /// <param name="methodname"></param>
        public void Info(string message, string classname, string methodname)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0}|Info|{1}.{2} {3}", DateTime.Now.ToString(), classname, methodname, message));
        }

        /// <summary>
        /// Warn
        /// </summary>
        /// <param name="message"></param>
        /// <param name="classname"></param>
        /// <param name="methodname"></param>
        public void Warn(string message, string classname, string methodname)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0}|Warn|{1}.{2} {3}", DateTime.Now.ToString(), classname, methodname, message));
        }

        /// <summary>
        /// Error
        /// </summary>
        /// <param name="message"></param>
        /// <param name="classname"></param>
        /// <param name="methodname"></param>
        public void Error(string message, string classname, string methodname)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0}|Error|{1}.{2} {3}", DateTime.Now.ToString(), classname, methodname, message));
        }

        /// <summary>
        /// Fatal
        /// </summary>
        /// <param name="message"></param>
        /// <param name="classname"></param>
        /// <param name="methodname"></param>
        public void Fatal(string message, string classname, string methodname)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0}|Fatal|{1}.{2} {3}", DateTime.Now.ToString(), classname, methodname, message));
        }
    }

}
