/*
 * Adjusts each telemetry item that passes through a configuration holding it; UpdateConfiguration
 * registers it when it builds a new configuration. An empty cloud role name is filled with the
 * server host URL. For page views, events, exceptions and metrics, UserId and SessionId custom
 * properties are moved into the item's user and session context. This lets a caller set them per
 * item through the properties dictionary it passes to the track methods, and other telemetry types
 * get only the role name step.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System.Collections.Generic;

using Microsoft.Dynamics.ApplicationPlatform.Environment;

namespace ixsalio.telemetry
{
    class UserTelemetryInitializer : ITelemetryInitializer
    {
        public void Initialize(ITelemetry telemetry)
        {
            // The names come from public static fields on TelemetryConfiguration, so changing
            // those changes which properties are moved.
            string userIdKey = TelemetryConfiguration.UserIdKey;
            string sessionIdKey = TelemetryConfiguration.SessionIdKey;

            // Only a null or empty role name is replaced; a name already set is kept.
            if (string.IsNullOrEmpty(telemetry.Context.Cloud.RoleName))
                telemetry.Context.Cloud.RoleName = TelemetryConfiguration.getServerHostUrl();

            
            // Requests, dependencies, traces and any other type match no case and pass on
            // unchanged after the role name step.
            switch (telemetry)
            {
                // Deal with PAGVIEW telemetries
                case PageViewTelemetry pagevConcrete:
                    {
                        if (pagevConcrete.Properties.ContainsKey(userIdKey))
                        {
                            pagevConcrete.Context.User.Id = pagevConcrete.Properties[userIdKey];
                            // Removed after copying so the id is sent once, in the context, and
                            // not also as a custom property.
                            pagevConcrete.Properties.Remove(userIdKey);
                        }

                        if (pagevConcrete.Properties.ContainsKey(sessionIdKey))
                        {
                            pagevConcrete.Context.Session.Id = pagevConcrete.Properties[sessionIdKey];
                            pagevConcrete.Properties.Remove(sessionIdKey);
                        }
                        break;
                    }

                // Deal with EVENT telemetries
                case EventTelemetry evConcrete:
                    {
                        // For example, an event tracked with properties UserId u1 and Kind x
                        // leaves with user id u1 and only Kind as a property.
                        if (evConcrete.Properties.ContainsKey(userIdKey))
                        {
                            evConcrete.Context.User.Id = evConcrete.Properties[userIdKey];
                            evConcrete.Properties.Remove(userIdKey);
                        }

                        if (evConcrete.Properties.ContainsKey(sessionIdKey))
                        {
                            evConcrete.Context.Session.Id = evConcrete.Properties[sessionIdKey];
                            evConcrete.Properties.Remove(sessionIdKey);
                        }
                        break;
                    }

                // Deal with EXCEPTION telemetries
                case ExceptionTelemetry exConcrete:
                    {
                        if (exConcrete.Properties.ContainsKey(userIdKey))
                        {
                            exConcrete.Context.User.Id = exConcrete.Properties[userIdKey];
                            exConcrete.Properties.Remove(userIdKey);
                        }

                        if (exConcrete.Properties.ContainsKey(sessionIdKey))
                        {
                            exConcrete.Context.Session.Id = exConcrete.Properties[sessionIdKey];
                            exConcrete.Properties.Remove(sessionIdKey);
                        }
                        break;
                    }

                // Deal with METRIC telemetries
                case MetricTelemetry metConcrete:
                    {
                        // Metrics get the same treatment; trackMetric with a properties dictionary
                        // holding SessionId s9 sends a metric whose session id is s9.
                        if (metConcrete.Properties.ContainsKey(userIdKey))
                        {
                            metConcrete.Context.User.Id = metConcrete.Properties[userIdKey];
                            metConcrete.Properties.Remove(userIdKey);
                        }

                        if (metConcrete.Properties.ContainsKey(sessionIdKey))
                        {
                            metConcrete.Context.Session.Id = metConcrete.Properties[sessionIdKey];
                            metConcrete.Properties.Remove(sessionIdKey);
                        }
                        break;
                    }
            }
        }
    }
}
