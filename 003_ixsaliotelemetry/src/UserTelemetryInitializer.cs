using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System.Collections.Generic;

using Microsoft.Dynamics.ApplicationPlatform.Environment;

namespace ixsalio.telemetry
{
    class UserTelemetryInitializer : ITelemetryInitializer
    {
        /// <summary>
        /// Lets callers override the user or session per item by putting "UserId" or "SessionId" in
        /// its properties; the keys are moved into the context and removed so they are not sent
        /// twice. Other telemetry types keep them as properties.
        /// </summary>
        public void Initialize(ITelemetry telemetry)
        {
            string userIdKey = TelemetryConfiguration.UserIdKey;
            string sessionIdKey = TelemetryConfiguration.SessionIdKey;

            // Items with no role name get the server host URL, so records still show which server
            // sent them.
            if (string.IsNullOrEmpty(telemetry.Context.Cloud.RoleName))
                telemetry.Context.Cloud.RoleName = TelemetryConfiguration.getServerHostUrl();

            
            switch (telemetry)
            {
                // Deal with PAGVIEW telemetries
                case PageViewTelemetry pagevConcrete:
                    {
                        if (pagevConcrete.Properties.ContainsKey(userIdKey))
                        {
                            string userId = pagevConcrete.Properties[userIdKey];
                            pagevConcrete.Context.User.Id = userId;
                            pagevConcrete.Properties.Remove(userIdKey);
                        }

                        if (pagevConcrete.Properties.ContainsKey(sessionIdKey))
                        {
                            string sessionId = pagevConcrete.Properties[sessionIdKey];
                            pagevConcrete.Context.Session.Id = sessionId;
                            pagevConcrete.Properties.Remove(sessionIdKey);
                        }
                        break;
                    }

                // Deal with EVENT telemetries
                case EventTelemetry evConcrete:
                    {
                        if (evConcrete.Properties.ContainsKey(userIdKey))
                        {
                            string userId = evConcrete.Properties[userIdKey];
                            evConcrete.Context.User.Id = userId;
                            evConcrete.Properties.Remove(userIdKey);
                        }

                        if (evConcrete.Properties.ContainsKey(sessionIdKey))
                        {
                            string sessionId = evConcrete.Properties[sessionIdKey];
                            evConcrete.Context.Session.Id = sessionId;
                            evConcrete.Properties.Remove(sessionIdKey);
                        }
                        break;
                    }

                // Deal with EXCEPTION telemetries
                case ExceptionTelemetry exConcrete:
                    {
                        if (exConcrete.Properties.ContainsKey(userIdKey))
                        {
                            string userId = exConcrete.Properties[userIdKey];
                            exConcrete.Context.User.Id = userId;
                            exConcrete.Properties.Remove(userIdKey);
                        }

                        if (exConcrete.Properties.ContainsKey(sessionIdKey))
                        {
                            string sessionId = exConcrete.Properties[sessionIdKey];
                            exConcrete.Context.Session.Id = sessionId;
                            exConcrete.Properties.Remove(sessionIdKey);
                        }
                        break;
                    }

                // Deal with METRIC telemetries
                case MetricTelemetry metConcrete:
                    {
                        if (metConcrete.Properties.ContainsKey(userIdKey))
                        {
                            string userId = metConcrete.Properties[userIdKey];
                            metConcrete.Context.User.Id = userId;
                            metConcrete.Properties.Remove(userIdKey);
                        }

                        if (metConcrete.Properties.ContainsKey(sessionIdKey))
                        {
                            string sessionId = metConcrete.Properties[sessionIdKey];
                            metConcrete.Context.Session.Id = sessionId;
                            metConcrete.Properties.Remove(sessionIdKey);
                        }
                        break;
                    }
            }
        }
    }
}
