// Stand-in for the Serilog.Sinks.Http package (not served here): on Serilog's own batching, posts each batch
// to the request URI as a JSON array of Serilog's JsonFormatter output.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Json;

namespace Serilog.Sinks.Http
{
    public static class HttpSinkExtensions
    {
        // Serilog's queue is counted in events, not bytes; null means no limit in both.
        public static LoggerConfiguration Http(this LoggerSinkConfiguration sinkConfiguration, string requestUri, long? queueLimitBytes)
        {
            return sinkConfiguration.Sink(new HttpSink(requestUri), new BatchingOptions { QueueLimit = (int?)queueLimitBytes });
        }
    }

    internal sealed class HttpSink : IBatchedLogEventSink
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly JsonFormatter _formatter = new JsonFormatter();
        private readonly string _requestUri;

        public HttpSink(string requestUri)
        {
            _requestUri = requestUri;
        }

        public async Task EmitBatchAsync(IReadOnlyCollection<LogEvent> batch)
        {
            var json = new StringWriter();
            foreach (var logEvent in batch)
            {
                json.Write(json.GetStringBuilder().Length == 0 ? "[" : ",");
                _formatter.Format(logEvent, json);
            }
            json.Write("]");
            var response = await Client.PostAsync(_requestUri, new StringContent(json.ToString(), Encoding.UTF8, "application/json"));
            // A failed status throws here and is left to Serilog's batching; the real sink retries
            // through its own backoff.
            response.EnsureSuccessStatusCode();
        }

        public Task OnEmptyBatchAsync() => Task.CompletedTask;
    }
}
