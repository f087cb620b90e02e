/*
 * Tests the plug-in's entry point and its iiko log sink, with the test class standing in for
 * iikoFront. The constructor puts the class into PluginContext, where it serves as the log, the
 * host terminal and the restaurant. Every iiko log line is added to a list that the tests assert
 * on. xUnit creates a new instance for each test, so each test starts with an empty list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Serilog;
using Xunit;

// Plays iikoFront: its log, its host terminal and restaurant.
public class EntryPointTests : ILog, IOperationService, ITerminal, IRestaurant
{
    private readonly List<string> log = new();
    /// <summary>
    /// When this is set, GetHostTerminal throws, which makes the plug-in's start fail.
    /// </summary>
    private bool hostFails;

    public EntryPointTests()
    {
        PluginContext.Log = this;
        PluginContext.Operations = this;
    }

    void ILog.Info(string message) => log.Add("Info " + message);
    void ILog.Warn(string message) => log.Add("Warn " + message);
    void ILog.Error(string message) => log.Add("Error " + message);
    void ILog.Error(string message, Exception exception) => log.Add("Error " + message + " | " + exception.Message);
    public ITerminal GetHostTerminal() => hostFails ? throw new InvalidOperationException("no terminal") : this;
    public IRestaurant GetHostRestaurant() => this;
    public Guid Id { get; } = Guid.NewGuid();
    string ITerminal.Name => "Bar 7";
    string IRestaurant.Name => "Cafe Test";
    public string DepartmentCode => "D-42";

    [Fact]
    public void StartsLogsToIikoElkAndSentryThenStops()
    {
        // Binding to port 0 lets the OS pick a free port. The probe is then stopped so that
        // HttpListener can take that port for both the ELK and Sentry endpoints.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        var bodies = new ConcurrentQueue<string>();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                // A gzip Content-Encoding body is decompressed first, so the assertions search
                // plain JSON text.
                var body = context.Request.Headers["Content-Encoding"] == "gzip"
                    ? new GZipStream(context.Request.InputStream, CompressionMode.Decompress)
                    : context.Request.InputStream;
                bodies.Enqueue(new StreamReader(body).ReadToEnd());
                context.Response.Close();
            }
        });
        Environment.SetEnvironmentVariable("ELK_URL", url);
        Environment.SetEnvironmentVariable("SENTRY_DSN", url.Replace("//", "//key@") + "1");

        var plugin = new EntryPoint();
        Log.Warning("Card {Card} not found", 42);
        // Dispose runs before listener.Stop, so anything the sinks post while shutting down still
        // reaches the listener.
        plugin.Dispose();
        listener.Stop();

        Assert.Contains("Info SailPlay plug-in started: iiko-sailplay 2.14.0 (official)", log);
        Assert.Contains("Warn Card 42 not found", log);
        Assert.Equal("Info Plugin stopped.", log[^1]);
        Assert.Contains(bodies, b => b.StartsWith("[{") && b.Contains("\"ProjectName\":\"iiko-sailplay\""));
        Assert.Contains(bodies, b => b.Contains("\"TerminalName\":\"Bar 7\",") && b.Contains("\"RestaurantName\":\"Cafe Test\",")
            && b.Contains("\"DepartmentCode\":\"D-42\""));
    }

    [Fact]
    public void IikoSinkRoutesEachLevel()
    {
        // Verbose lets all four calls through, so the assertion checks only the sink's routing.
        using (var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink().CreateLogger())
        {
            logger.Error(new Exception("boom"), "failed");
            logger.Error("bad");
            logger.Information("info");
            logger.Debug("debug");
        }
        // Debug is routed to Warn.
        Assert.Equal(new[] { "Error failed | boom", "Error bad", "Info info", "Warn debug" }, log);
    }

    [Fact]
    public void StartErrorGoesToIikoLog()
    {
        hostFails = true;
        var plugin = new EntryPoint();
        // The start error is the only entry, logged with the exception's message as text and then
        // the exception.
        Assert.Equal(new[] { "Error no terminal | no terminal" }, log);
        plugin.Dispose();
    }
}
