/*
 * Log levels from Debug to Fatal and two interfaces: a provider logs itself or makes named
 * loggers.
 */
namespace Briraria.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Error,
        Fatal,
    }

    public interface ILogger
    {
        void Log(string message, LogLevel level);
    }

    public interface ILogProvider
    {
        void Log(string message, LogLevel level);

        ILogger GetLogger(string name);
    }
}
