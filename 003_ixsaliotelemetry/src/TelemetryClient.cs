using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Dynamics.ApplicationPlatform.Environment;

using System;
using System.Collections.Generic;

namespace ixsalio.telemetry
{
    public class TelemetryClient
    {
        protected string instrumentationKey;
        protected Microsoft.ApplicationInsights.TelemetryClient cli;
        protected string userId;
        protected string sessionId;

        protected string executionMode;
        protected string companyContext;
        protected long batchJobId;

        protected string apiKey;

        public TelemetryConfiguration telemetryConfiguration;

        public TelemetryClient() { }

        /// <summary>
        /// The session id is stored as text because the SDK context takes strings. Batch runs are
        /// marked "Batch", all others "Interactive".
        /// </summary>
        public TelemetryClient(string _apiKey, string _userId, int _sessionId, bool _isBatchJob = false, string _instanceName = "", string _roleName = "", string _companyContext = "", long _batchJobId = 0)
        {
            userId = _userId;
            sessionId =  $"{_sessionId}";
            executionMode = _isBatchJob ? "Batch" : "Interactive";
            companyContext = _companyContext;
            batchJobId = _batchJobId;
            apiKey = _apiKey;

            telemetryConfiguration = new TelemetryConfiguration();
            // Each client gets its own default configuration, so switching live metrics or
            // counters here does not touch other clients.
            telemetryConfiguration.configuration = Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration.CreateDefault();
            telemetryConfiguration.configuration.InstrumentationKey = _apiKey;
            cli = new Microsoft.ApplicationInsights.TelemetryClient(telemetryConfiguration.configuration);
            cli.Context.Cloud.RoleName = _roleName;
            cli.Context.Cloud.RoleInstance = _instanceName;
            cli.Context.User.Id = userId;
            cli.Context.Session.Id = sessionId;
        }

        /// <summary>
        /// Returns the processor count as text, useful to check whether the live metrics processor
        /// was added to the chain.
        /// </summary>
        public string getProcessors()
        {
            return telemetryConfiguration.configuration.TelemetryProcessors.Count.ToString();
        }

        /// <summary>
        /// All three flags default to false, so a call with no arguments turns telemetry, live
        /// metrics and counters off. The existing configuration is passed in and updated in place.
        /// </summary>
        public void UpdateConfiguration(bool _enableTelemetry = false, bool _enableLiveMetrics = false, bool _enablePerformanceCounters = false)
        {
            telemetryConfiguration = TelemetryConfiguration.UpdateConfiguration(apiKey, _enableTelemetry, _enableLiveMetrics, _enablePerformanceCounters,
                telemetryConfiguration);
        }

        /// <summary>
        /// Any failure reading the platform environment yields "NotFound" rather than an exception,
        /// so construction never fails on a missing host.
        /// </summary>
        public static string getRoleName()
        {
            try
            {
                return EnvironmentFactory.GetApplicationEnvironment().Common.HostingEnvironment.ToString();
            }
            catch
            {
                return "NotFound";
            }
        }

        public static string getInstanceName()
        {
            try
            {
                return EnvironmentFactory.GetApplicationEnvironment().Infrastructure.HostedServiceName;
            }
            catch
            {
                return "NotFound";
            }
        }

        /// <summary>
        /// Set custom property for User, Session, Event telemetries.
        /// </summary>
        /// <param name="_key"> Property key </param>
        /// <param name="_value">Property value </param>
        public void addProperty(string _key, string _value = "")
        {
            // Global properties are attached to every item this client sends, not only User,
            // Session and Event telemetry.

            // Updating property if it already exists, adding it otherwise
            if (cli.Context.GlobalProperties.ContainsKey(_key))
            {
                cli.Context.GlobalProperties[_key] = _value;
            }
            else
            {
                cli.Context.GlobalProperties.Add(_key, _value);
            }
        }

        /// <summary>
        /// Enquee a METRIC telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_metricName">Metric telemetry Name</param>
        /// <param name="_count">Number of measurements</param>
        /// <param name="_sum">Sum of all measurements</param>
        /// <param name="_min">Minimum value</param>
        /// <param name="_max">Maximum value</param>
        /// <param name="_standardDeviation">Measurement standard deviation</param>
        public void trackMetric(string _metricName, int _count, double _sum, double _min, double _max, double _standardDeviation)
        {
            try
            {
                cli.TrackMetric(new MetricTelemetry(_metricName, _count, _sum, _min, _max, _standardDeviation));
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a metric fails to be logged.
            }
        }

        /// <summary>
        /// Enquee a METRIC telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_metricName">Metric telemetry name</param>
        /// <param name="_value">measure value</param>
        /// <param name="_properties">Dictionary with metric custom properties</param>
        public void trackMetric(string _metricName, int _value, IDictionary<string, string> _properties)
        {
            try
            {
                cli.TrackMetric(_metricName, _value, _properties);
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a metric fails to be logged.
            }
        }

        /// <summary>
        /// Enquee a PAGE_VIEW telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_pageName">Screen/Page name</param>
        /// <param name="_duration">Event duration</param>
        /// <param name="_properties"> Dictionary with custom properties </param>
        public void trackPageView(string _pageName, int _duration, IDictionary<string, string> _properties)
        {
            try
            {
                PageViewTelemetry p = new PageViewTelemetry(_pageName);
                p.Duration = TimeSpan.FromMilliseconds(_duration);
                // A null properties dictionary throws here and the page view is silently dropped
                // by the catch below.
                foreach (string key in _properties.Keys)
                {
                    p.Properties.Add(key, _properties[key]);
                }
                cli.TrackPageView(p);
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a page view fails to be logged.
            }
        }

        /// <summary>
        /// Track EXCEPTION telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_ex">Exception object</param>
        public void trackException(Exception _ex)
        {
            try
            {
                // The stack trace is copied into a property as well, so a DynamicsException shows
                // its carried trace even where the SDK reads frames from the exception itself.
                Dictionary<string, string> d = new Dictionary<string, string>()
                {
                    { "StackTrace", _ex.StackTrace }
                };
                cli.TrackException(_ex, d);
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if an exception fails to be logged.
            }
        }

        /// <summary>
        /// Track EXCEPTION telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_ex">Message in case there is no exception object</param>
        public void trackException(string _ex)
        {
            try
            {
                // No exception object exists here, so only the message is sent and there is no
                // stack.
                cli.TrackException(new ExceptionTelemetry() { Message = _ex });
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if an exception fails to be logged.
            }
        }

        /// <summary>
        /// Enquee an EVENT telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_eventName">Name of the event</param>
        public void trackEvent(string _eventName)
        {
            try
            {
                cli.TrackEvent(new EventTelemetry(_eventName));
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if an event fails to be logged.
            }
        }

        /// <summary>
        /// Enquee an EVENT telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_eventName">Name of the event</param>
        /// <param name="_properties">Dictionary with custom properties</param>
        public void trackEvent(string _eventName, IDictionary<string, string> _properties, int _duration)
        {
            try
            {
                // Duration is sent as a measurement named "duration", so it can be charted as a
                // number rather than filtered as text.
                cli.TrackEvent(_eventName, _properties, new Dictionary<string, double>() { { "duration", _duration } });
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if an event fails to be logged.
            }
        }

        /// <summary>
        /// Tracks REQUEST telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_name">Name of the call</param>
        /// <param name="_startTime">Time when the call happened</param>
        /// <param name="_duration">duration of the call in ms.</param>
        /// <param name="_responseCode">response Code (When HttpRequest, HtpResponse code)</param>
        /// <param name="_succes">Status of the response</param>
        public void trackRequest(string _name, DateTime _startTime, int _duration, string _responseCode, bool _succes)
        {
            try
            {
                // The start time is converted with DateTimeOffset, which uses the DateTime's Kind;
                // an unspecified Kind is read as local time.
                cli.TrackRequest(new RequestTelemetry(_name, new DateTimeOffset(_startTime), TimeSpan.FromMilliseconds(_duration), _responseCode, _succes));
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a request fails to be logged.
            }
        }

        /// <summary>
        /// Tracks DEPENDENCY telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_dependencyName">Name of the dependency</param>
        /// <param name="_startTime">Time when the dependency happened</param>
        /// <param name="_duration">Duration of the dependency</param>
        /// <param name="_resultCode">Result at the point of Dependency</param>
        /// <param name="_succes">True/False if dependency was a success </param>
        public void trackDependency(string _dependencyTypeName, string _target, string _dependencyName, string _data, DateTime _startTime, int _duration, string _resultCode, bool _succes)
        {
            try
            {
                cli.TrackDependency(new DependencyTelemetry(_dependencyTypeName, _target, _dependencyName, _data, new DateTimeOffset(_startTime), TimeSpan.FromMilliseconds(_duration), _resultCode, _succes));
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a dependency fails to be logged.
            }
        }

        /// <summary>
        /// Tracks Trace telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_message">Trace message</param>
        /// <param name="_severityLevel">Severity level based on enum defined in Application Insights</param>
        public void trackTrace(string _message, SeverityLevel _severityLevel)
        {
            try
            {
                cli.TrackTrace(new TraceTelemetry(_message, _severityLevel));
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a trace fails to be logged.
            }
        }

        /// <summary>
        /// Tracks METRIC telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_metricName">Metric telemetry name</param>
        /// <param name="_durationSec">Duration in seconds of the batch job in current execution</param>
        public void TrackBatchJobDurationSec(string _metricName, int _durationSec)
        {
            try
            {
                // Sends a single value with no properties, so the batch job id is not attached
                // unless set as a global property.
                cli.TrackMetric(_metricName, _durationSec);
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a metric fails to be logged.
            }
        }

        /// <summary>
        /// Tracks EVENT telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_duration">Duration of the batch job in current execution</param>
        /// <param name="_delay">Start delay from the batch job scheduled time.</param>
        public void trackBatchJobPerformance(string _eventName, IDictionary<string, string> _properties, int _duration, int _delay)
        {
            try
            {
                // Measurements "duration" and "delay" use the same names as the overload below, so
                // both feed the same charts.
                cli.TrackEvent(_eventName, _properties, new Dictionary<string, double>() 
                { 
                    { "duration", _duration },
                    { "delay", _delay } 
                });
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a metric fails to be logged.
            }
        }

        /// <summary>
        /// Tracks EVENT telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_durationSeconds">Duration in seconds of the batch job in current execution</param>
        /// <param name="_startDelay">Start delay from the batch job scheduled time.</param>
        public void trackBatchJobPerformance(string _eventName, string _batchJobId, string _batchJobName, string _serverId, double _durationSeconds, double _startDelay)
        {
            try
            {
                EventTelemetry et = new EventTelemetry();
                et.Name = _eventName;
                et.Properties["batchJobId"] = _batchJobId;
                et.Properties["batchJobName"] = _batchJobName;
                et.Properties["serverId"] = _serverId;
                // These values are in seconds, while the overload above takes whole ints whose
                // unit the caller decides.
                et.Metrics["duration"] = _durationSeconds;
                et.Metrics["delay"] = _startDelay;
                cli.TrackEvent(et);
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a metric fails to be logged.
            }
        }

        /// <summary>
        /// Tracks METRIC telemetry to Azure Application Insights
        /// </summary>
        /// <param name="_metricName">Metric telemetry name</param>
        /// <param name="_batchJobId">Batch job id</param>
        /// <param name="_batchJobName">Batch job name</param>
        public void trackBatchJobPerformanceMetric(string _metricName, string _batchJobId, string _batchJobName, double _durationSeconds, double _startDelay)
        {
            try
            {
                // The duration is the metric's value; the start delay travels with it as "delay",
                // as in the event forms above.
                MetricTelemetry mt = new MetricTelemetry();
                mt.Name = _metricName;
                mt.Sum = _durationSeconds;
                mt.Properties["batchJobId"] = _batchJobId;
                mt.Properties["batchJobName"] = _batchJobName;                
                mt.Properties["delay"] = _startDelay.ToString(System.Globalization.CultureInfo.InvariantCulture);
                cli.TrackMetric(mt);
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a metric fails to be logged.
            }
        }

        /// <summary>
        /// Duration and delay are kept apart by the metric's "measure" dimension, so each has its
        /// own series and aggregates.
        /// </summary>
        public void getMetric(string _metricId,int durationSec, int startDelayMin)
        {
            try
            {
                Microsoft.ApplicationInsights.Metric m = cli.GetMetric(_metricId, "measure");
                m.TrackValue(durationSec, "duration");
                m.TrackValue(startDelayMin, "delay");
            }
            catch (Exception)
            {
                //IGNORE EXCEPTIONS, we do not want for the client to stop if a metric fails to be logged.
            }
        }
    }
}
