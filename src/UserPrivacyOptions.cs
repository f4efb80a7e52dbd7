/*
 * A mutable pair of a data collection level and a crash reporting opt-in, returned by
 * GetUserPrivacyOptions and passed back through ApplyUserPrivacyOptions.
 */
namespace Prisatix.MAUI;

public enum DataCollectionLevel
{
    Off = 0,
    Performance = 1,
    UserBehavior = 2,
}

public class UserPrivacyOptions
{
    public UserPrivacyOptions(
        DataCollectionLevel DataCollectionLevel,
        bool CrashReportingOptedIn
    )
    {
        this.DataCollectionLevel = DataCollectionLevel;
        this.CrashReportingOptedIn = CrashReportingOptedIn;
    }

    public DataCollectionLevel DataCollectionLevel { get; set; }
    public bool CrashReportingOptedIn { get; set; }
}
