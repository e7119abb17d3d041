// Stands in for the network's name lookup behind UnityEngine.Networking.UnityWebRequest: the game's hosts are sent to
// local servers named by the environment variable JIGSAW_HOST_MAP ("host1=http://127.0.0.1:PORT,host2=..." or
// "*=http://127.0.0.1:PORT"). A host with no mapping, or a mapping to a non-local address, does not resolve; with
// JIGSAW_NETWORK=none (a machine without internet) no host resolves.
using System;

namespace UnityEngine.Networking
{
    public static class WebRequestHostMap
    {
        public const string EnvironmentVariable = "JIGSAW_HOST_MAP";
        public const string CannotResolve = "Cannot resolve destination host";

        /// <summary>The URL the request really goes to (scheme+host replaced by the mapped base, path and query
        /// kept; file: URLs unchanged), or null with error set.</summary>
        public static Uri Resolve(string url, out string error)
        {
            error = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                error = "Malformed URL";
                return null;
            }
            if (uri.IsFile)
            {
                return uri;
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                error = "Unsupported protocol";
                return null;
            }
            string baseUrl = Lookup(uri.Authority) ?? Lookup(uri.Host) ?? Lookup("*");
            if (baseUrl == null)
            {
                error = CannotResolve;
                return null;
            }
            return new Uri(baseUrl.TrimEnd('/') + uri.PathAndQuery);
        }

        private static string Lookup(string host)
        {
            string map = Environment.GetEnvironmentVariable(EnvironmentVariable);
            if (string.IsNullOrEmpty(map) || Environment.GetEnvironmentVariable("JIGSAW_NETWORK") == "none")
            {
                return null;
            }
            foreach (string entry in map.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0 || !string.Equals(entry.Substring(0, eq).Trim(), host, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string target = entry.Substring(eq + 1).Trim();
                // Only local servers: the game never goes to the internet.
                if (Uri.TryCreate(target, UriKind.Absolute, out Uri t) && t.IsLoopback
                    && (t.Scheme == Uri.UriSchemeHttp || t.Scheme == Uri.UriSchemeHttps))
                {
                    return target;
                }
            }
            return null;
        }
    }
}
