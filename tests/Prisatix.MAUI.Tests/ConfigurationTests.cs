/*
 * Checks that ConfigurationBuilder defaults and With methods reach the built Configuration, that
 * ToString prints fixed labels, and that ConsoleLogger filters and prefixes messages by level.
 * Both test classes redirect the process-wide console, so the assembly attribute runs tests one at
 * a time.
 */
#pragma warning disable CS0618 // InstantCrashReporting is obsolete
using Prisatix.MAUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // tests redirect the console

public class ConfigurationTests
{
    [Fact]
    public void BuilderDefaultsAndWithMethodsReachTheConfiguration()
    {
        var defaults = new ConfigurationBuilder("https://beacon", "app").BuildConfiguration();
        // By default crash reporting is on; user opt-in, debug logging, certificate validation and
        // instant crash reporting are off.
        Assert.Equal(("https://beacon", "app", true, false, false, false, false),
            (defaults.BeaconUrl, defaults.ApplicationId, defaults.CrashReporting, defaults.UserOptIn, defaults.DebugLogging, defaults.CertificateValidation, defaults.InstantCrashReporting));

        var set = new ConfigurationBuilder("u", "a").WithCrashReporting(false).WithUserOptIn(true).WithDebugLogging(true)
            .WithCertificateValidation(true).WithInstantCrashReporting(true).BuildConfiguration();
        Assert.Equal((false, true, true, true, false),
            (set.CrashReporting, set.UserOptIn, set.DebugLogging, set.CertificateValidation, set.InstantCrashReporting));
    }

    [Fact]
    public void ToStringUsesItsLabels()
    {
        Assert.Equal("Configuration{appIdEncoded='a', beaconUrl='u', certificateValidation=False, crashReporting=True, debugLogLevel=False, userOptIn=False}",
            new ConfigurationBuilder("u", "a").BuildConfiguration().ToString());
    }

    [Fact]
    public void ConsoleLoggerHidesDebugUntilDebugLevelAndPrefixesLevels()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        var logger = new ConsoleLogger();
        logger.Debug("hidden");
        logger.Release("shown");
        logger.Release("careful", LogMessageLevel.Warning);
        logger.Release("broken", LogMessageLevel.Error);
        // A whitespace-only message prints no line, like the empty debug message below.
        logger.Release(" ");
        logger.SetLogLevel(LogLevel.Debug);
        // Once the level is Debug, debug messages print, though with the INFO prefix.
        logger.Debug("detail");
        logger.Debug("");
        // The trailing empty string makes the expected text end with a newline, as
        // Console.WriteLine leaves one after the last line.
        Assert.Equal(string.Join(Environment.NewLine, "Prisatix MAUI: [INFO]: shown", "Prisatix MAUI: [WARNING]: careful",
            "Prisatix MAUI: [ERROR]: broken", "Prisatix MAUI: [INFO]: detail", ""), output.ToString());
    }
}
