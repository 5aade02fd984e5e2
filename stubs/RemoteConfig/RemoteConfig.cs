// Stand-in for the Unity Remote Config package (Unity.RemoteConfig): only the members the game
// calls. FetchConfigs reads "key=value" lines from the local file named by the environment
// variable PROFIX_REMOTE_CONFIG (a missing file or unset variable gives no keys) and raises
// FetchCompleted twice on the next frame with a Remote response (requestStatus Success).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Unity.RemoteConfig
{
    // The game's own attribute structs in a real project; kept here so the fetch call has them.
    public struct UserAttributes { }
    public struct AppAttributes { }

    public enum ConfigOrigin { Default, Cached, Remote }

    public enum ConfigRequestStatus { Success, Pending }

    public struct ConfigResponse
    {
        public ConfigOrigin requestOrigin;
    }

    public class RuntimeConfig
    {
        internal readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public bool GetBool(string key, bool defaultValue = false)
        {
            return values.TryGetValue(key, out var text) && bool.TryParse(text, out var value) ? value : defaultValue;
        }
    }

    public static class ConfigManager
    {
        public static event Action<ConfigResponse> FetchCompleted;

        public static ConfigRequestStatus requestStatus { get; private set; }

        public static RuntimeConfig appConfig { get; private set; } = new RuntimeConfig();

        public static void FetchConfigs<T, T2>(T userAttributes, T2 appAttributes)
        {
            requestStatus = ConfigRequestStatus.Pending;
            Engine.Later(() =>
            {
                var config = new RuntimeConfig();
                string path = Environment.GetEnvironmentVariable("PROFIX_REMOTE_CONFIG");
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    foreach (var line in File.ReadAllLines(path))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) config.values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
                appConfig = config;
                requestStatus = ConfigRequestStatus.Success;
                // The service answers a fetch twice: the legacy Remote Settings call, then the fetched settings.
                var response = new ConfigResponse { requestOrigin = ConfigOrigin.Remote };
                FetchCompleted?.Invoke(response);
                FetchCompleted?.Invoke(response);
            });
        }
    }
}
