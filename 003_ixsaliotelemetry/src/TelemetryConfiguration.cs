/*
 * Wraps one Application Insights configuration along with the optional live-metrics processor and
 * module and the performance counter module that are switched on or off against it.
 * UpdateConfiguration either builds a fresh configuration or reuses the one passed in. It then
 * sets DisableTelemetry, applies both feature flags and returns the object, so callers can pass it
 * back on the next update. The class also caches the server host URL and holds the two property
 * names that UserTelemetryInitializer moves into the telemetry context.
 */
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector.QuickPulse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.ApplicationInsights.Channel;

using Microsoft.Dynamics.ApplicationPlatform.Environment;

namespace ixsalio.telemetry
{
    public class TelemetryConfiguration
    {
        public PerformanceCollectorModule perfCollectorModule;
        public Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration configuration;
        public QuickPulseTelemetryProcessor qpProcessor;
        public QuickPulseTelemetryModule quickPulseModule;
        
        /// <summary>
        /// Makes the scan for a live-metrics processor already in the chain happen only on the
        /// first configureLiveMetrics call for this object.
        /// </summary>
        public bool firstRunQP = true;

        public static string UserIdKey = "UserId";
        public static string SessionIdKey = "SessionId";

        public static string hostUrl = "";
        /// <summary>
        /// Set once the host URL lookup throws; from then on getServerHostUrl stops looking it up.
        /// </summary>
        public static bool hostUrlThrewException = false;

        /// <summary>
        /// There are four cases. No module plus enabled creates one, and an existing module plus
        /// disabled disposes and clears it. The other two leave things as they are, so repeated
        /// enables never add a second module.
        /// </summary>
        public void configurePerformanceCounters(bool _enablePerformanceCounters)
        {
            if (perfCollectorModule == null)
            {
                if (_enablePerformanceCounters)
                {
                    perfCollectorModule = new PerformanceCollectorModule();
                    perfCollectorModule.EnableIISExpressPerformanceCounters = true;
                    // Matches are gathered first and removed afterwards, because removing from
                    // DefaultCounters inside the loop over it would change the collection being
                    // enumerated.
                    var toRemove = new HashSet<PerformanceCounterCollectionRequest>();
                    perfCollectorModule.Initialize(configuration);

                    foreach (var counter in perfCollectorModule.DefaultCounters)
                    {
                        var c = counter.PerformanceCounter;
                        if (c.Contains("ASP") || c.Contains(".NET CLR Exceptions"))
                            toRemove.Add(counter);
                    }

                    foreach (var counter in toRemove)
                        perfCollectorModule.DefaultCounters.Remove(counter);
                }
            }
            else
            {
                if (!_enablePerformanceCounters)
                {
                    perfCollectorModule.Dispose();
                    perfCollectorModule = null;
                }
            }
        }

        public void configureLiveMetrics(bool _enableLiveMetrics)
        {
            var builder = configuration.TelemetryProcessorChainBuilder;

            // Init local processor variable if first run
            if (firstRunQP)
            {
                // Adopts a QuickPulse processor already in the chain, so enabling does not add a
                // second one; if several are present, the last one found is kept.
                foreach (ITelemetryProcessor tp in configuration.TelemetryProcessors)
                {
                    if (tp is QuickPulseTelemetryProcessor processor) qpProcessor = processor;
                }

                firstRunQP = false;
            }

            if (_enableLiveMetrics)
            {
                // Check if already configured
                if (qpProcessor == null)
                {
                    // The factory stores the new processor in the field so the module below can
                    // register it; Build applies the changed chain.
                    builder.Use(next => {
                        qpProcessor = new QuickPulseTelemetryProcessor(next);
                        return qpProcessor;
                    });
                    builder.Build();
                }

                // Check if already enabled 
                if (quickPulseModule == null)
                {
                    quickPulseModule = new QuickPulseTelemetryModule();
                    quickPulseModule.Initialize(configuration);
                    quickPulseModule.RegisterTelemetryProcessor(qpProcessor);
                }
            }
            else
            {
                if (quickPulseModule != null)
                {
                    quickPulseModule.Dispose();
                    quickPulseModule = null;
                }

                // Reset local processor variable
                if (qpProcessor != null) qpProcessor = null;
            }
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent calls from different
        /// clients run one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static TelemetryConfiguration UpdateConfiguration(string _apiKey, bool _enableTelemetry = false, bool _enableLiveMetrics = false, bool _enablePerformanceCounters = false, TelemetryConfiguration _configuration = null)
        {
            // Create a new instance if the configurarion is null
            TelemetryConfiguration config = _configuration ?? new TelemetryConfiguration();

            // Create a new Azure Application Insights config if the configuration is null
            if (_configuration == null)
            {
                // Only a newly built configuration gets these initializers; a configuration passed
                // in keeps whatever initializers it already had.
                config.configuration = new Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration(_apiKey);
                config.configuration.InstrumentationKey = _apiKey;
                config.configuration.TelemetryInitializers.Add(new Microsoft.ApplicationInsights.DependencyCollector.HttpDependenciesParsingTelemetryInitializer());
                config.configuration.TelemetryInitializers.Add(new UserTelemetryInitializer());
            }

            // Disables telemetry if flag is false, enables it otherwise
            if (!_enableTelemetry)
            {
                // With the default false flag, a call that passes only the key returns a
                // configuration with telemetry turned off.
                config.configuration.DisableTelemetry = true;
            }
            else
            {
                config.configuration.DisableTelemetry = false;
            }

            // Enables or Disables Live Metrics
            config.configureLiveMetrics(_enableLiveMetrics);

            // Enables or Disables Performance Counters
            config.configurePerformanceCounters(_enablePerformanceCounters);

            return config;
        }

        public static string getServerHostUrl()
        {
            if (!hostUrlThrewException)
            {
                // Looks the URL up only while the cache is null or empty. An empty result is
                // retried on the next call, but a lookup that threw is not.
                if (string.IsNullOrEmpty(hostUrl))
                {
                    try
                    {
                        hostUrl = EnvironmentFactory.GetApplicationEnvironment().Infrastructure.HostUrl;
                    }
                    catch (Exception)
                    {
                        hostUrlThrewException = true;
                    }

                }
            }

            return hostUrl;
        }
    }
}
