/*
 * Holds the plugin's fixed identity values for licensing, log enrichment and Sentry tags. The
 * Sentry DSN and log endpoint are re-read from environment variables on each access and fall back
 * to built-in defaults when unset.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public static string SentryDsn => System.Environment.GetEnvironmentVariable("SENTRY_DSN") ?? "<SENTRY_DSN>";

        public static string ElkUrl => System.Environment.GetEnvironmentVariable("ELK_URL") ?? "https://logs.example";

        public const string ReleaseVersion = "2.14.0";

        public const string ReleaseType = "official";
        
        public const string ProjectName = "iiko-sailplay";

        public const string SourceName = "plugin";

        public const string PluginName = "SailPlayPlugin";
    }
}
