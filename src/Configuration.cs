/*
 * Immutable agent settings: each constructor copies its arguments into get-only properties, one
 * constructor also takes the obsolete instant crash reporting flag, and ToString renders the
 * settings on one line.
 */
using System;
namespace Prisatix.MAUI
{
    /// <summary>
    /// Settings snapshot passed to IPrisatix.Start. Every property is get-only and set once in a
    /// constructor.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Not validated; any string, including null, is stored as given.
        /// </summary>
        public string BeaconUrl { get; }
        public string ApplicationId { get; }
        public bool DebugLogging { get; }
        public bool CrashReporting { get; }
        /// <summary>
        /// Only the obsolete seven-argument constructor assigns this; after the six-argument one it
        /// stays false.
        /// </summary>
        [Obsolete("Instant crash reporting is deprecated. The value will always be false.")]
        public bool InstantCrashReporting { get; }
        public bool UserOptIn { get; }
        public bool CertificateValidation { get; }


        /// <summary>
        /// ApplicationId comes before BeaconUrl here, while ConfigurationBuilder takes BeaconUrl
        /// first; both are strings, so swapped arguments still compile.
        /// </summary>
        public Configuration(string ApplicationId, string BeaconUrl, bool UserOptIn, bool DebugLogging, bool CrashReporting, bool CertificateValidation)
        {
            this.ApplicationId = ApplicationId;
            this.BeaconUrl = BeaconUrl;
            this.UserOptIn = UserOptIn;
            this.DebugLogging = DebugLogging;
            this.CrashReporting = CrashReporting;
            this.CertificateValidation = CertificateValidation;
        }

        [Obsolete("Instant crash reporting is deprecated. Please use the Configuration that does not include the InstantCrashReporting parameter.")]
        public Configuration(string ApplicationId, string BeaconUrl, bool UserOptIn, bool DebugLogging, bool CrashReporting, bool InstantCrashReporting, bool CertificateValidation)
        {
            this.ApplicationId = ApplicationId;
            this.BeaconUrl = BeaconUrl;
            this.UserOptIn = UserOptIn;
            this.DebugLogging = DebugLogging;
            this.CrashReporting = CrashReporting;
            this.InstantCrashReporting = InstantCrashReporting;
            this.CertificateValidation = CertificateValidation;
        }

        /// <summary>
        /// Leaves out InstantCrashReporting, labels ApplicationId as appIdEncoded and DebugLogging
        /// as debugLogLevel, and prints booleans as True or False, for example
        /// certificateValidation=False.
        /// </summary>
        public override string ToString()
        {
            return "Configuration{" +
                   "appIdEncoded='" + ApplicationId + '\'' +
                   ", beaconUrl='" + BeaconUrl + '\'' +
                   ", certificateValidation=" + CertificateValidation +
                   ", crashReporting=" + CrashReporting +
                   ", debugLogLevel=" + DebugLogging +
                   ", userOptIn=" + UserOptIn +
                   '}';
        }
    }
}
