using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.ApplicationInsights.Channel;
using Xunit;

// The tests share process-wide state: environment settings, the console and the platform's caches.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ixsalio.telemetry.Tests
{
    /// <summary>
    /// Shows what the SDK would send, set as a configuration's TelemetryChannel.
    /// </summary>
    class CapturingChannel : ITelemetryChannel
    {
        public List<ITelemetry> Items = new List<ITelemetry>();
        public bool? DeveloperMode { get; set; }
        public string EndpointAddress { get; set; }
        public void Send(ITelemetry _item) { Items.Add(_item); }
        public void Flush() { }
        public void Dispose() { }
    }

    /// <summary>
    /// A client whose items are captured, and whose protected SDK client is flushed so that
    /// aggregated metrics leave at once.
    /// </summary>
    class CapturedTelemetryClient : TelemetryClient
    {
        public CapturingChannel Channel = new CapturingChannel();

        public CapturedTelemetryClient()
            : base("key", "user1", 42, true, "instance1", "role1", "DAT", 5637144576)
        {
            telemetryConfiguration.configuration.TelemetryChannel = Channel;
        }

        public void Flush() { cli.Flush(); }
    }

    static class TestSettings
    {
        /// <summary>
        /// Points the SDK at this machine before any configuration is made, so no test sends
        /// anything off it.
        /// </summary>
        [ModuleInitializer]
        internal static void PointSdkAtThisMachine()
        {
            Environment.SetEnvironmentVariable("APPLICATIONINSIGHTS_CONNECTION_STRING",
                "InstrumentationKey=00000000-0000-0000-0000-000000000000;IngestionEndpoint=http://127.0.0.1:9/;LiveEndpoint=http://127.0.0.1:9/");
        }

        /// <summary>
        /// Sets (or, with null, clears) the platform environment and forgets the cached host URL.
        /// </summary>
        public static void SetPlatform(string _hostingEnvironment, string _hostedServiceName, string _hostUrl)
        {
            Environment.SetEnvironmentVariable("HostingEnvironment", _hostingEnvironment);
            Environment.SetEnvironmentVariable("HostedServiceName", _hostedServiceName);
            Environment.SetEnvironmentVariable("HostUrl", _hostUrl);
            TelemetryConfiguration.hostUrl = "";
            TelemetryConfiguration.hostUrlThrewException = false;
        }

        /// <summary>
        /// An SDK client on a fresh configuration with telemetry on, whose items are captured.
        /// </summary>
        public static Microsoft.ApplicationInsights.TelemetryClient ClientOnFreshConfiguration(CapturingChannel _channel)
        {
            TelemetryConfiguration configuration = TelemetryConfiguration.UpdateConfiguration("key", true);
            configuration.configuration.TelemetryChannel = _channel;
            return new Microsoft.ApplicationInsights.TelemetryClient(configuration.configuration);
        }
    }
}
