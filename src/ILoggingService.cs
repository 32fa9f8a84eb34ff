/*
 * Declares a logging service with one method per level from Trace to Fatal, each taking a message
 * and a class name, plus Initialize.
 */
using NLog;
using NLog.Layouts;
using System.Runtime.CompilerServices;

namespace MagicalFinder
{
    public interface ILoggingService
    {
        void Initialize();
        /// <summary>
        /// CallerMemberName makes the compiler fill methodname with the caller's member name when
        /// it is left out.
        /// </summary>
        void Trace(string message, string classname, [CallerMemberName] string methodname = "");
        void Debug(string message, string classname, [CallerMemberName] string methodname = "");
        void Info(string message, string classname, [CallerMemberName] string methodname = "");
        void Warn(string message, string classname, [CallerMemberName] string methodname = "");
        void Error(string message, string classname, [CallerMemberName] string methodname = "");
        void Fatal(string message, string classname, [CallerMemberName] string methodname = "");
    }
}
