// Stand-in for Serilog.Sinks.BrowserConsole: writes each event to the console, which under
// WebAssembly is the browser's console.
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.BrowserConsole;

namespace Serilog.Sinks.BrowserConsole
{
    public class BrowserConsoleSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            var line = $"[{logEvent.Timestamp:HH:mm:ss} {logEvent.Level}] {logEvent.RenderMessage()}";
            if (logEvent.Exception != null)
                line += Environment.NewLine + logEvent.Exception;

            // Only two outputs here; the real sink calls the browser's console.error, warn, info
            // or debug by level.
            if (logEvent.Level >= LogEventLevel.Error)
                Console.Error.WriteLine(line);
            else
                Console.WriteLine(line);
        }
    }
}

namespace Serilog
{
    public static class BrowserConsoleLoggerConfigurationExtensions
    {
        public static LoggerConfiguration BrowserConsole(this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum, LoggingLevelSwitch levelSwitch = null) =>
            sinkConfiguration.Sink(new BrowserConsoleSink(), restrictedToMinimumLevel, levelSwitch);
    }
}
