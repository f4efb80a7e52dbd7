using System;
namespace Prisatix.MAUI
{
    /// <summary>
    /// Fluent builder. Each With method sets one flag and returns the same instance, so calls can
    /// be chained before BuildConfiguration.
    /// </summary>
    public class ConfigurationBuilder
    {
        string BeaconUrl;
        string ApplicationId;
        bool DebugLogging;
        bool CrashReporting;
        bool InstantCrashReporting;
        bool UserOptIn;
        bool CertificateValidation;

        /// <summary>
        /// Creates a new ConfigurationBuilder with the minimum setting for Prisatix MAUI Agents.
        /// </summary>
        /// <param name="BeaconUrl">The BeaconUrl is combined ApplicationID and the collection endpoint.</param>
        /// <param name="ApplicationId">The ApplicationId identifies the measured mobile application uniquely.</param>
        public ConfigurationBuilder(string BeaconUrl, string ApplicationId)
        {
            // Defaults: crash reporting is on, while user opt-in, debug logging and certificate
            // validation stay off until a With method changes them.
            this.BeaconUrl = BeaconUrl;
            this.ApplicationId = ApplicationId;
            CrashReporting = true;
            InstantCrashReporting = false;
            UserOptIn = false;
            DebugLogging = false;
            CertificateValidation = false;
        }

        /// <summary>
        /// Use this method to enable or disable crash reporting.
        /// Crash reporting is enabled by default.
        /// </summary>
        public ConfigurationBuilder WithCrashReporting(bool CrashReporting)
        {
            this.CrashReporting = CrashReporting;
            return this;
        }

        /// <summary>
        /// Instant crash reporting is deprecated and has no effect anymore.
        /// </summary>
        [Obsolete("Instant crash reporting is deprecated. The value will always be false.")]
        public ConfigurationBuilder WithInstantCrashReporting(bool InstantCrashReporting)
        {
            // The argument is discarded and no field changes.
            return this;
        }

        /// <summary>
        /// Use this method to enable or disable debugging logging.
        /// Debug logging is disabled by default.
        /// </summary>
        public ConfigurationBuilder WithDebugLogging(bool DebugLogging)
        {
            this.DebugLogging = DebugLogging;
            return this;
        }

        /// <summary>
        /// Use this method to enable or disable user opt-in.
        /// User opt-in is disabled by default.
        /// </summary>
        public ConfigurationBuilder WithUserOptIn(bool UserOptIn)
        {
            this.UserOptIn = UserOptIn;
            return this;
        }

        /// <summary>
        /// Use this method to enable or disable certificate validation.
        /// Certificate validation is disabled by default.
        /// </summary>
        public ConfigurationBuilder WithCertificateValidation(bool CertificateValidation)
        {
            this.CertificateValidation = CertificateValidation;
            return this;
        }

        /// <summary>
        /// Uses the constructor without InstantCrashReporting, so that property is always false on
        /// the result. The argument order differs from this class's constructor: ApplicationId
        /// comes before BeaconUrl.
        /// </summary>
        public Configuration BuildConfiguration()
        {
            return new Configuration(ApplicationId, BeaconUrl, UserOptIn, DebugLogging, CrashReporting, CertificateValidation);
        }
    }
}
