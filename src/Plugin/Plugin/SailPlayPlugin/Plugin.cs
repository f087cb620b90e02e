/*
 * Logs the SailPlay plug-in's start, with its project name, release version and release type, and
 * its stop, through the SailPlay logger that PluginContext shares.
 */
using System;
using System.Collections.Generic;

namespace SailPlayPlugin
{
    /// <summary>
    /// The SailPlay loyalty plug-in
    /// </summary>
    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // The :l specifier makes Serilog render these strings without quotes.
            PluginContext.Log.Information("SailPlay plug-in started: {ProjectName:l} {ReleaseVersion:l} ({ReleaseType:l})", projectName, releaseVersion, releaseType);
        }

        public static void Stop()
        {
            PluginContext.Log.Information("SailPlay plug-in stopped.");
        }
    }
}
