/*
 * Forwards each Serilog event to the host's PluginContext.Log. It renders the message with the
 * format provider given at construction and maps Serilog levels onto the host's Error, Info and
 * Warn calls.
 */
using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.LogEventSinks
{
    /// <summary>
    /// IikoSink
    /// </summary>
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        /// <summary>
        /// IikoSink
        /// </summary>
        /// <param name="formatProvider"></param>
        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        /// <summary>
        /// Emit
        /// </summary>
        /// <param name="logEvent"></param>
        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage(_formatProvider);
            // The exception is forwarded only for Error-level events.
            if (logEvent.Level == LogEventLevel.Error && logEvent.Exception != null)
            {
                PluginContext.Log.Error(message, logEvent.Exception);
                return;
            }
            if (logEvent.Level == LogEventLevel.Error)
            {
                PluginContext.Log.Error(message);
                return;
            }

            if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(message);
                return;
            }

            // All other levels fall through to Warn, including Verbose, Debug and Fatal. For
            // example, a Fatal event with an exception becomes a Warn that carries only the
            // message.
            PluginContext.Log.Warn(message);
        }
    }
}
