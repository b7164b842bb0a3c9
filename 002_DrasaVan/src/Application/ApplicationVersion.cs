using System;

namespace DrasaVan.Application
{
    /// <summary>
    /// The program's version, set once at start.
    /// </summary>
    public static class ApplicationVersion
    {
        /// <summary>
        /// The whole version, such as "1.2.3.4".
        /// </summary>
        public static string FullVersion { get; set; }

        /// <summary>
        /// Major and minor parts of FullVersion, such as "1.2".
        /// </summary>
        public static string ShortVersion()
        {
            Version version;
            return Version.TryParse(FullVersion, out version) ? version.ToString(2) : FullVersion;
        }
    }
}
