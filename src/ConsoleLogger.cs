/*
 * Writes each log line to the console after the logger's tag.
 */
namespace Prisatix.MAUI
{
	public class ConsoleLogger : Logger
	{
		protected override void LogLine(string message) => Console.WriteLine(LOG_TAG + ": " + message);
	}
}
