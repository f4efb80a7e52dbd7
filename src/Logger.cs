/*
 * Base logger that filters messages and adds a severity prefix, leaving the actual output to a
 * subclass's LogLine.
 */
namespace Prisatix.MAUI
{
	public abstract class Logger : ILogger
	{
		protected LogLevel level;
		protected const string LOG_TAG = "Prisatix MAUI";

		public Logger() => level = LogLevel.Info;

		public void SetLogLevel(LogLevel level) => this.level = level;

		public void Debug(string message, LogMessageLevel logMessageLevel = LogMessageLevel.Info)
		{
			// Null, empty or whitespace-only messages are dropped, and Debug messages print only
			// when the level is Debug; the constructor sets Info as the default.
			if (!string.IsNullOrWhiteSpace(message) && (level == LogLevel.Debug))
			{
				LogLine(GetLogMessagePrefix(logMessageLevel) + message);
			}
		}

		public void Release(string message, LogMessageLevel logMessageLevel = LogMessageLevel.Info)
		{
			if (!string.IsNullOrWhiteSpace(message))
			{
				LogLine(GetLogMessagePrefix(logMessageLevel) + message);
			}
		}

		protected abstract void LogLine(string message);

		/// <summary>
		/// Error and Warning get their own tags; any other value, including Info, falls back to
		/// [INFO].
		/// </summary>
		string GetLogMessagePrefix(LogMessageLevel logMessageLevel)
		{
			if (logMessageLevel == LogMessageLevel.Error)
			{
				return "[ERROR]: ";
			}
			if (logMessageLevel == LogMessageLevel.Warning)
			{
				return "[WARNING]: ";
			}
			return "[INFO]: ";
		}
	}
}
