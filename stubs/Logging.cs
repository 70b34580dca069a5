// Stand-in for the logging library Dial.Infrastructure.Logging: a small text-file logger and a
// level filter, with only the members that the catalogue calls.
using System;
using System.IO;

namespace Dial.Infrastructure.Logging
{
    /// <summary>Entry levels, lowest first. DEBUG is another name for Debug.</summary>
    public enum LogLevel { Debug, DEBUG = Debug, Warn, Error, Fatal }

    public interface ILogger
    {
        void Debug(string message);
        void Warn(string message);
        void Error(string message);
        void Error(Exception exception);
        void Error(Exception exception, string message);
        void Fatal(Exception exception);
    }

    public interface ILoggerFactory
    {
        ILogger CreateForType<T>();
    }
}

namespace Dial.Infrastructure.Logging.Impl
{
    /// <summary>Appends one line an entry to a text file: time, level, type name, message, exception.</summary>
    public class SimpleTextLoggerFactory : ILoggerFactory
    {
        private readonly string _filePath;

        public SimpleTextLoggerFactory(string filePath)
        {
            _filePath = filePath;
        }

        public ILogger CreateForType<T>()
        {
            return new TextLogger(_filePath, typeof(T).Name);
        }

        private class TextLogger : ILogger
        {
            private static readonly object FileLock = new object();
            private readonly string _filePath;
            private readonly string _typeName;

            public TextLogger(string filePath, string typeName)
            {
                _filePath = filePath;
                _typeName = typeName;
            }

            public void Debug(string message) { Write(LogLevel.Debug, message, null); }
            public void Warn(string message) { Write(LogLevel.Warn, message, null); }
            public void Error(string message) { Write(LogLevel.Error, message, null); }
            public void Error(Exception exception) { Write(LogLevel.Error, null, exception); }
            public void Error(Exception exception, string message) { Write(LogLevel.Error, message, exception); }
            public void Fatal(Exception exception) { Write(LogLevel.Fatal, null, exception); }

            private void Write(LogLevel level, string message, Exception exception)
            {
                var line = string.Join("\t", DateTime.Now.ToString("o"), level.ToString().ToUpperInvariant(), _typeName,
                    message ?? exception?.Message, exception?.ToString()).Replace("\r", "").Replace("\n", " | ");
                lock (FileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath)));
                    File.AppendAllText(_filePath, line + Environment.NewLine);
                }
            }
        }
    }

    /// <summary>Passes on to the inner factory's loggers only entries at or above the minimum level.</summary>
    public class LogLevelFilterFactory : ILoggerFactory
    {
        private readonly ILoggerFactory _inner;
        private readonly LogLevel _minimum;

        public LogLevelFilterFactory(ILoggerFactory inner, LogLevel minimum)
        {
            _inner = inner;
            _minimum = minimum;
        }

        public ILogger CreateForType<T>()
        {
            return new FilterLogger(_inner.CreateForType<T>(), _minimum);
        }

        private class FilterLogger : ILogger
        {
            private readonly ILogger _inner;
            private readonly LogLevel _minimum;

            public FilterLogger(ILogger inner, LogLevel minimum)
            {
                _inner = inner;
                _minimum = minimum;
            }

            public void Debug(string message) { if (LogLevel.Debug >= _minimum) _inner.Debug(message); }
            public void Warn(string message) { if (LogLevel.Warn >= _minimum) _inner.Warn(message); }
            public void Error(string message) { if (LogLevel.Error >= _minimum) _inner.Error(message); }
            public void Error(Exception exception) { if (LogLevel.Error >= _minimum) _inner.Error(exception); }
            public void Error(Exception exception, string message) { if (LogLevel.Error >= _minimum) _inner.Error(exception, message); }
            public void Fatal(Exception exception) { if (LogLevel.Fatal >= _minimum) _inner.Fatal(exception); }
        }
    }
}
