using System;
using System.Collections.Generic;
using Dynamics.AX.Application.EventHandler;
using ixsalio.telemetry;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Dynamics.Ax.Xpp;

namespace Example
{
    /// <summary>
    /// Does the host server's part: registers the module's event handlers at start-up, opens the
    /// SysIntParameters form and its DLWHMSettings tab page, then calls the telemetry library as the
    /// server's scripts would.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: dotnet run --project example -- <instrumentation key>");
                return 1;
            }

            EventHandlersInitializeClass.InitMethod();
            FormEventManager.Raise("SysIntParameters", FormEventType.Initializing);
            FormControlEventManager.Raise("SysIntParameters", "DLWHMSettings", FormControlEventType.PageActivated);

            ExampleTelemetryClient client = new ExampleTelemetryClient(args[0], "admin", 42, TelemetryClient.getInstanceName(), TelemetryClient.getRoleName());
            client.addProperty("company", "USMF");
            client.UpdateConfiguration(true, true, false);
            Console.WriteLine($"Telemetry processors: {client.getProcessors()}");

            client.trackEvent("SalesOrderPosted", new Dictionary<string, string>() { { "salesId", "SO-000123" } }, 850);
            client.trackMetric("OrderLines", 12, new Dictionary<string, string>() { { "salesId", "SO-000123" } });
            client.trackTrace("Invoice posting started", SeverityLevel.Information);
            client.trackException(new DynamicsException("Posting failed: the customer is on hold.", "at SalesFormLetter.run()"));
            client.trackBatchJobPerformance("BatchJobFinished", "5637144576", "Post invoices", "AOS1", 120, 5);
            client.trackBatchJobPerformanceMetric("BatchJobDuration", "5637144576", "Post invoices", 120, 5);
            client.Flush();
            Console.WriteLine("Telemetry sent.");
            return 0;
        }
    }

    /// <summary>
    /// Reaches the library's protected SDK client to send what is queued before the example exits;
    /// the SDK's channel would otherwise send only every 30 seconds.
    /// </summary>
    class ExampleTelemetryClient : TelemetryClient
    {
        public ExampleTelemetryClient(string _apiKey, string _userId, int _sessionId, string _instanceName, string _roleName)
            : base(_apiKey, _userId, _sessionId, false, _instanceName, _roleName)
        {
        }

        public void Flush()
        {
            cli.Flush();
        }
    }
}
