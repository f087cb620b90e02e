/*
 * Starts the plugin when the host constructs it: it configures Serilog with enrichment properties
 * and HTTP, Sentry and host-log sinks, initializes the SailPlay context and the view session, then
 * runs the SailPlay plugin with a shared subscription stack. Any startup exception is caught and
 * written to the host log, so the constructor does not throw. Dispose undoes the startup steps: it
 * stops the plugin, disposes every subscription newest first, shuts down the view session and
 * flushes Serilog. Each teardown step catches its own exceptions, so a failure in one does not
 * skip the later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using Plugin.Extensions;
using Sentry;
using Sentry.Serilog;
using Serilog.Events;
using Serilog.Sinks.Http;
using static Plugin.Consts;

namespace Plugin
{
    /// <summary>
    /// Main entry point to the plugin
    /// </summary>
    [PluginLicenseModuleId(PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Passed to SailPlayPlugin.Plugin.Run; Dispose pops and disposes every item it holds, last
        /// in first out.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        #region Construction

        public EntryPoint()
        {
            this.subscriptions = new Stack<IDisposable>();

            try
            {
                // All three startup steps share one try, so a failure here skips
                // ViewSession.Initialize and Run.
                InitializeComponents();
                    
                ViewSession.Initialize();

                SailPlayPlugin.Plugin.Run(subscriptions, ProjectName, ReleaseType, ReleaseVersion);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);   
            }
        }
            
        #endregion
            
        #region Internal methods

        private void InitializeComponents()
        {
            // AddIikoTags queries the host terminal and restaurant while the logger is built, so a
            // host API failure there reaches the constructor's catch and SailPlay context
            // initialization never runs.
            InitializeLogger();
            SailPlayPlugin.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", ProjectName)
                .Enrich.WithProperty("SourceName", SourceName)
                .Enrich.WithProperty("ReleaseVersion", ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", ReleaseType)
                .WriteTo.Http(ElkUrl, queueLimitBytes: null)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100;
                    item.Environment = ReleaseType;
                    item.Release = ReleaseVersion;
                    // Information and above are kept as breadcrumbs, but only Warning and above
                    // are sent as events; for example, an Information entry appears only as a
                    // breadcrumb on the next Warning or Error event.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", ProjectName);
                    item.DefaultTags.Add("SourceName", SourceName);
                    item.DefaultTags.Add("ReleaseVersion", ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", ReleaseType);
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }
        /// <summary>
        /// Adds host-specific Sentry tags: the terminal's id and name, plus the restaurant's name
        /// and department code.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Dispose the EntryPoint.
        /// </summary>
        public void Dispose()
        {
            try
            {
                SailPlayPlugin.Plugin.Stop();
            }
            catch (InvalidComObjectException) { }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
            finally
            {
                // Each pop has its own try, so one failing disposal does not leave the remaining
                // subscriptions undisposed; COM-detached objects are ignored silently.
                while (subscriptions.Any())
                {
                    try
                    {
                        subscriptions.Pop().Dispose();
                    }
                    catch (InvalidComObjectException) { }
                    catch (Exception ex)
                    {
                        PluginContext.Log.Error(ex.Message, ex);
                    }
                }
                
                try
                {
                    ViewSession.Shutdown();
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(ex.Message, ex);
                }

                // Serilog is closed only after teardown, so the final message goes directly to the
                // host log instead.
                Log.CloseAndFlush();
                    
                PluginContext.Log.Info("Plugin stopped.");
            }
        }

        #endregion
    }
}
