/*
 * LogLevel chooses verbosity through SetLogLevel, while LogMessageLevel marks the severity of each
 * Debug or Release message.
 */
namespace Prisatix.MAUI;

public enum LogLevel
{
    Info,
    Debug
}

public enum LogMessageLevel
{
    Info,
    Warning,
    Error
}

public interface ILogger
{
    void Debug(string message, LogMessageLevel logMessageLevel = LogMessageLevel.Info);
    void Release(string message, LogMessageLevel logMessageLevel = LogMessageLevel.Info);
    void SetLogLevel(LogLevel level);
}
