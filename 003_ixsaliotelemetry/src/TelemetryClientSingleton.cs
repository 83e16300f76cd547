/*
 * Keeps one Application Insights client per process, built from a default configuration with the
 * given key and cloud role and instance names. The first GetInstance call creates it under a lock,
 * and later calls return that same object and ignore their arguments.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector;

namespace ixsalio.telemetry
{
    public class TelemetryClientSingleton
    {
        private static TelemetryClientSingleton instance;
        private string apiKey;
        private static object lockObj = new object();

        public Microsoft.ApplicationInsights.TelemetryClient Client { get; private set; }


        private TelemetryClientSingleton(string _apiKey, string _instanceName, string _roleName)
        {
            apiKey = _apiKey;
            Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration config = Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration.Active;
            if (config == null) config = new Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration(_apiKey);

            config = Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration.CreateDefault();
            config.InstrumentationKey = apiKey;
            Client = new Microsoft.ApplicationInsights.TelemetryClient(config);
            Client.Context.Cloud.RoleName = _roleName;
            Client.Context.Cloud.RoleInstance = _instanceName;
            UpdateConfiguration();
        }

        public static TelemetryClientSingleton GetInstance(string _apiKey, string _instanceName, string _roleName)
        {
            // The unlocked check skips the lock once the instance exists. The second check inside
            // the lock stops two threads that both saw null from each building one.
            if (instance == null)
            {
                lock (lockObj)
                {
                    if (instance == null)
                    {
                        instance = new TelemetryClientSingleton(_apiKey, _instanceName, _roleName);
                    }
                }
            }
            return instance;
        }

        public void UpdateConfiguration()
        {
            // Passes only the key, so every other flag takes its false default, and each call
            // builds a new configuration object.
            TelemetryConfiguration.UpdateConfiguration(apiKey);
        }
    }
}
