/*
 * Adds a WriteTo.IikoSink() extension that registers an IikoSink with an optional format provider
 * and returns the LoggerConfiguration, so sink configuration can keep chaining.
 */
using System;
using Plugin.LogEventSinks;
using Serilog;
using Serilog.Configuration;

namespace Plugin.Extensions
{
    /// <summary>
    /// LoggerSinkConfigurationExtensions 
    /// </summary>
    public static class LoggerSinkConfigurationExtensions
    {
        /// <summary>
        /// IikoSink
        /// </summary>
        /// <param name="loggerConfiguration"></param>
        /// <param name="formatProvider"></param>
        /// <returns></returns>
        public static LoggerConfiguration IikoSink(this LoggerSinkConfiguration loggerConfiguration, IFormatProvider formatProvider = null)
        {
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}
