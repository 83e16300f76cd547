/*
 * Exercises the telemetry library through a client whose items land in a CapturingChannel instead
 * of being sent. Every track call must carry the client's user, session, cloud identity and global
 * properties, and batch-job metrics must carry their duration and delay. The configuration
 * switches must add and remove the live-metrics and performance-counter parts, and the server
 * identity falls back when the platform environment is unset. Tests that need the SDK initializers
 * alone build an SDK client on a fresh configuration through TestSettings. Several tests first
 * reset the environment and the cached host URL with SetPlatform, which relies on the non-parallel
 * run set in TestSupport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Xunit;

namespace ixsalio.telemetry.Tests
{
    public class TelemetryTests
    {
        [Fact]
        public void ClientSendsEachTrackCallTaggedWithItsIdentity()
        {
            CapturedTelemetryClient client = new CapturedTelemetryClient();
            Dictionary<string, string> properties = new Dictionary<string, string>() { { "area", "Sales" } };
            client.addProperty("company", "USMF");
            // The later value for the same key wins, so every item is expected to carry DAT under
            // company.
            client.addProperty("company", "DAT");

            client.trackEvent("opened");
            client.trackEvent("posted", properties, 250);
            client.trackMetric("lines", 3, 30, 5, 15, 4);
            client.trackMetric("orders", 7, properties);
            client.trackPageView("SalesTable", 80, properties);
            client.trackException(new InvalidOperationException("failed"));
            client.trackException("no exception object");
            client.trackRequest("post", DateTime.UtcNow, 20, "200", true);
            client.trackDependency("SQL", "db", "select", "select 1", DateTime.UtcNow, 5, "0", true);
            client.trackTrace("hello", SeverityLevel.Warning);
            client.TrackBatchJobDurationSec("batchDuration", 60);
            client.trackBatchJobPerformance("batchRun", properties, 60, 2);
            client.trackBatchJobPerformance("batchRun", "5637144576", "Post invoices", "AOS1", 60.5, 2.5);
            client.trackBatchJobPerformanceMetric("batchMetric", "5637144576", "Post invoices", 120, 5);
            // Flush sends what the SDK still holds, such as aggregated metrics, before the items
            // are counted.
            client.Flush();

            // One item is expected for each of the fourteen track calls above.
            Assert.Equal(14, client.Channel.Items.Count);
            foreach (ITelemetry item in client.Channel.Items)
            {
                Assert.Equal("user1", item.Context.User.Id);
                Assert.Equal("42", item.Context.Session.Id);
                Assert.Equal("role1", item.Context.Cloud.RoleName);
                Assert.Equal("instance1", item.Context.Cloud.RoleInstance);
                Assert.Equal("DAT", item.Context.GlobalProperties["company"]);
            }
            // The 250 passed to trackEvent is expected as the event's duration metric, not as a
            // property.
            Assert.Equal(250, client.Channel.Items.OfType<EventTelemetry>().Single(e => e.Name == "posted").Metrics["duration"]);
            // The string overload still yields an ExceptionTelemetry, and the given text becomes
            // its Message.
            Assert.Equal("no exception object", client.Channel.Items.OfType<ExceptionTelemetry>().Last().Message);
        }

        [Fact]
        public void BatchJobMetricCarriesDurationAndDelay()
        {
            CapturedTelemetryClient client = new CapturedTelemetryClient();

            client.trackBatchJobPerformanceMetric("batchMetric", "5637144576", "Post invoices", 120, 5);

            MetricTelemetry metric = Assert.IsType<MetricTelemetry>(Assert.Single(client.Channel.Items));
            // The duration 120 is one sample of the metric, while the delay 5 travels as the
            // property text "5".
            Assert.Equal(1, metric.Count);
            Assert.Equal(120, metric.Sum);
            Assert.Equal("5", metric.Properties["delay"]);
            Assert.Equal("Post invoices", metric.Properties["batchJobName"]);
        }

        [Fact]
        public void GetMetricKeepsDurationAndDelayInSeparateSeries()
        {
            CapturedTelemetryClient client = new CapturedTelemetryClient();

            // Both values go under one name, and the measure property keeps them apart: the flush
            // yields two series of one sample each, 120 for duration and 5 for the other.
            client.getMetric("batchSeries", 120, 5);
            client.Flush();

            Assert.Equal(2, client.Channel.Items.Count);
            foreach (MetricTelemetry metric in client.Channel.Items.Cast<MetricTelemetry>())
            {
                Assert.Equal("batchSeries", metric.Name);
                Assert.Equal(1, metric.Count);
                Assert.Equal(metric.Properties["measure"] == "duration" ? 120 : 5, metric.Sum);
            }
        }

        [Fact]
        public void DynamicsExceptionKeepsItsMessageAndStackTrace()
        {
            CapturedTelemetryClient client = new CapturedTelemetryClient();

            client.trackException(new DynamicsException("Posting failed", "at SalesFormLetter.run()"));

            ExceptionTelemetry item = Assert.IsType<ExceptionTelemetry>(Assert.Single(client.Channel.Items));
            Assert.Equal("Posting failed", item.Exception.Message);
            Assert.Equal("at SalesFormLetter.run()", item.Exception.StackTrace);
            // The stack text is expected both on the exception and copied into a StackTrace
            // property.
            Assert.Equal("at SalesFormLetter.run()", item.Properties["StackTrace"]);
        }

        [Fact]
        public void SwitchingTelemetryLiveMetricsAndPerformanceCounters()
        {
            CapturedTelemetryClient client = new CapturedTelemetryClient();
            // Kept so that the check after the last switch can show that UpdateConfiguration
            // reuses this object.
            TelemetryConfiguration configuration = client.telemetryConfiguration;
            int processors = int.Parse(client.getProcessors());

            // With telemetry switched off, tracking reaches no channel at all.
            client.UpdateConfiguration(false);
            client.trackEvent("hidden");
            Assert.Empty(client.Channel.Items);

            client.UpdateConfiguration(true, true, true);
            client.trackEvent("shown");
            Assert.Equal("shown", ((EventTelemetry)Assert.Single(client.Channel.Items)).Name);
            // The three-flag call is expected to add exactly one processor to the chain and to set
            // all three parts below.
            Assert.Equal(processors + 1, int.Parse(client.getProcessors()));
            Assert.NotNull(configuration.qpProcessor);
            Assert.NotNull(configuration.quickPulseModule);
            Assert.NotNull(configuration.perfCollectorModule);

            // The one-flag call keeps the same configuration object but clears all three parts
            // again.
            client.UpdateConfiguration(true);
            Assert.Same(configuration, client.telemetryConfiguration);
            Assert.Null(configuration.qpProcessor);
            Assert.Null(configuration.quickPulseModule);
            Assert.Null(configuration.perfCollectorModule);
        }

        [Fact]
        public void FreshConfigurationMovesUserAndSessionIntoContext()
        {
            // Only HostUrl is set, so an item with no role name of its own is expected to get the
            // host URL as RoleName.
            TestSettings.SetPlatform(null, null, "https://erp.local/");
            CapturingChannel channel = new CapturingChannel();
            Microsoft.ApplicationInsights.TelemetryClient sdk = TestSettings.ClientOnFreshConfiguration(channel);

            // UserId and SessionId passed as properties are expected to move into the context and
            // out of the property bag, leaving only area.
            sdk.TrackEvent("opened", new Dictionary<string, string>() { { "UserId", "u7" }, { "SessionId", "s9" }, { "area", "Sales" } });

            EventTelemetry item = Assert.IsType<EventTelemetry>(Assert.Single(channel.Items));
            Assert.Equal("u7", item.Context.User.Id);
            Assert.Equal("s9", item.Context.Session.Id);
            Assert.Equal(new[] { "area" }, item.Properties.Keys);
            Assert.Equal("https://erp.local/", item.Context.Cloud.RoleName);
        }

        [Fact]
        public void UserInitializerMovesIdsOnlyForItsTypesAndKeepsAGivenRoleName()
        {
            TestSettings.SetPlatform(null, null, "https://erp.local/");
            CapturingChannel channel = new CapturingChannel();
            Microsoft.ApplicationInsights.TelemetryClient sdk = TestSettings.ClientOnFreshConfiguration(channel);
            // The page view, exception and metric items get the ids moved; the trace is included
            // to show that a trace keeps them as properties.
            List<ISupportProperties> items = new List<ISupportProperties>()
            {
                new PageViewTelemetry("SalesTable"), new ExceptionTelemetry(), new MetricTelemetry("lines", 1), new TraceTelemetry("kept")
            };

            foreach (ISupportProperties item in items)
            {
                item.Properties["UserId"] = "u7";
                item.Properties["SessionId"] = "s9";
                sdk.Track((ITelemetry)item);
            }
            // Once the client sets its own role name, the host URL no longer replaces it on the
            // next item.
            sdk.Context.Cloud.RoleName = "AOS";
            sdk.TrackEvent("named");

            foreach (ITelemetry moved in channel.Items.Take(3))
            {
                Assert.Equal("u7", moved.Context.User.Id);
                Assert.Equal("s9", moved.Context.Session.Id);
                Assert.Empty(((ISupportProperties)moved).Properties);
            }
            TraceTelemetry trace = (TraceTelemetry)channel.Items[3];
            Assert.Null(trace.Context.User.Id);
            Assert.Equal("u7", trace.Properties["UserId"]);
            Assert.Equal("https://erp.local/", trace.Context.Cloud.RoleName);
            Assert.Equal("AOS", channel.Items[4].Context.Cloud.RoleName);
        }

        [Fact]
        public void SharedClientIsMadeOnceByTheFirstCall()
        {
            TelemetryClientSingleton first = TelemetryClientSingleton.GetInstance("key1", "instance1", "role1");
            // The first call fixes the key, instance and role; the second call's arguments are
            // ignored and the same instance comes back.
            TelemetryClientSingleton second = TelemetryClientSingleton.GetInstance("key2", "instance2", "role2");

            Assert.Same(first, second);
            Assert.Equal("key1", second.Client.TelemetryConfiguration.InstrumentationKey);
            Assert.Equal("role1", second.Client.Context.Cloud.RoleName);
            Assert.Equal("instance1", second.Client.Context.Cloud.RoleInstance);
        }

        [Fact]
        public void ServerIdentityIsReadFromThePlatform()
        {
            TestSettings.SetPlatform("Dev", "AOSService", "https://erp.local/");

            // HostingEnvironment supplies the role name and HostedServiceName the instance name.
            Assert.Equal("Dev", TelemetryClient.getRoleName());
            Assert.Equal("AOSService", TelemetryClient.getInstanceName());
            Assert.Equal("https://erp.local/", TelemetryConfiguration.getServerHostUrl());
        }

        [Fact]
        public void UnreadableServerIdentityIsNotFoundAndTheHostUrlIsNotLookedUpAgain()
        {
            TestSettings.SetPlatform(null, null, null);

            // With nothing set, the platform reads throw, so the client answers NotFound and the
            // host URL comes back empty.
            Assert.Equal("NotFound", TelemetryClient.getRoleName());
            Assert.Equal("NotFound", TelemetryClient.getInstanceName());
            Assert.Equal("", TelemetryConfiguration.getServerHostUrl());
            // The failed read is remembered in hostUrlThrewException, so a variable set afterwards
            // is not read until SetPlatform clears the flag.
            Environment.SetEnvironmentVariable("HostUrl", "https://erp.local/");
            Assert.Equal("", TelemetryConfiguration.getServerHostUrl());
        }
    }
}
