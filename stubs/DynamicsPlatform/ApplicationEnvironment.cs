// Stand-in for the ERP server's platform environment (Microsoft.Dynamics.ApplicationPlatform.Environment),
// which only the host server provides. Each value is read from the environment variable named after its
// member; a value that is not set throws, as it does off a real server.
using System;

namespace Microsoft.Dynamics.ApplicationPlatform.Environment
{
    public static class EnvironmentFactory
    {
        public static ApplicationEnvironment GetApplicationEnvironment()
        {
            return new ApplicationEnvironment();
        }
    }

    public class ApplicationEnvironment
    {
        public CommonSettings Common { get; } = new CommonSettings();
        public InfrastructureSettings Infrastructure { get; } = new InfrastructureSettings();

        internal static string Read(string _name)
        {
            string value = System.Environment.GetEnvironmentVariable(_name);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException($"The platform setting {_name} is not set.");
            }
            return value;
        }
    }

    public class CommonSettings
    {
        public string HostingEnvironment
        {
            get { return ApplicationEnvironment.Read(nameof(HostingEnvironment)); }
        }
    }

    public class InfrastructureSettings
    {
        public string HostedServiceName
        {
            get { return ApplicationEnvironment.Read(nameof(HostedServiceName)); }
        }

        public string HostUrl
        {
            get { return ApplicationEnvironment.Read(nameof(HostUrl)); }
        }
    }
}
