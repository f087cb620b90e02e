using Plugin;
using Serilog;

namespace SailPlayPlugin
{
    /// <summary>
    /// What SailPlay code shares: its logger
    /// </summary>
    public static class PluginContext
    {
        public static ILogger Log { get; private set; } = Serilog.Log.Logger;

        public static void Initialize()
        {
            // ForContext reads Serilog.Log.Logger as it is now, so call this after the global
            // logger is configured.
            Log = Serilog.Log.ForContext("PluginName", Consts.PluginName);
        }
    }
}
