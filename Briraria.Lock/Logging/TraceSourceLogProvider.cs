using System.Diagnostics;

namespace Briraria.Logging
{
    /// <summary>
    /// Writes through a TraceSource of the name GetLogger is given, so the program's .config
    /// decides where the log goes. Log writes through the logger GetLogger made last.
    /// </summary>
    public class TraceSourceLogProvider : ILogProvider
    {
        private ILogger _logger;

        public ILogger GetLogger(string name)
        {
            _logger = new TraceSourceLogger(new TraceSource(name));
            return _logger;
        }

        public void Log(string message, LogLevel level)
        {
            _logger?.Log(message, level);
        }

        private class TraceSourceLogger : ILogger
        {
            private readonly TraceSource _source;

            public TraceSourceLogger(TraceSource source)
            {
                _source = source;
            }

            public void Log(string message, LogLevel level)
            {
                TraceEventType eventType = level == LogLevel.Fatal ? TraceEventType.Critical
                    : level == LogLevel.Error ? TraceEventType.Error
                    : level == LogLevel.Info ? TraceEventType.Information : TraceEventType.Verbose;
                _source.TraceEvent(eventType, 0, message);
                _source.Flush();
            }
        }
    }
}
