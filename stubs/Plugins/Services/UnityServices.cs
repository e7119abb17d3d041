// Stands in for Unity Gaming Services' core (Unity.Services.Core, Unity.Services.Core.Environments): there are no
// services to reach, so initialization records its options and completes at once.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public InitializationOptions SetOption(string key, object value)
        {
            Values[key] = value;
            return this;
        }
    }

    public static class UnityServices
    {
        public static Task InitializeAsync(InitializationOptions options = null)
        {
            // Completes at once and ignores the options in this stub, unlike Unity's, which
            // initializes the services before the task ends.
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName)
        {
            if (string.IsNullOrEmpty(environmentName))
            {
                throw new ArgumentException("An environment name is required.", nameof(environmentName));
            }
            return self.SetOption("com.unity.services.core.environment-name", environmentName);
        }
    }
}
