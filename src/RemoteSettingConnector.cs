/*
 * Asks Unity Remote Config whether a test-flight flag is on for the configParam given at
 * construction. RequestTestFlightConfig stores the callback, subscribes ApplyRemoteSettings to
 * FetchCompleted and starts a fetch. The handler ignores default, cached and failed remote
 * responses and only logs the first successful remote response. On the next successful one it
 * reads the flag, unsubscribes and passes the value to the callback.
 */
using System;
using Unity.RemoteConfig;
using UnityEngine;

public partial class RemoteSettingConnector
{
    private bool isConnecting = false;
    private float connectionBeginTime;

    private Action<bool> onComplete;
    private bool receivedLegacyCall;
    
    public float connectionTimeout = 10;

    private string configParam = "";

    public RemoteSettingConnector(string configParam)
    {
        this.configParam = configParam;
    }

    public void RequestTestFlightConfig(Action<bool> onComplete)
    {
        this.onComplete = onComplete;
        ConfigManager.FetchCompleted += ApplyRemoteSettings;
        ConfigManager.FetchConfigs(new UserAttributes(), new AppAttributes());
    }

    void ApplyRemoteSettings(ConfigResponse configResponse)
    {
        // Conditionally update settings, depending on the response's origin:
        switch (configResponse.requestOrigin)
        {
            case ConfigOrigin.Default:
                break;
            case ConfigOrigin.Cached:
                break;
            case ConfigOrigin.Remote:
                // A remote response that did not succeed is ignored, and no callback fires for it.
                if (ConfigManager.requestStatus != ConfigRequestStatus.Success)
                {
                    break;
                }

                // The flag is per instance, so each new connector again needs two successful
                // remote responses before reporting.
                if (!receivedLegacyCall)
                {
                    receivedLegacyCall = true;
                    Debug.Log("Received Legacy Call");
                }
                else
                {
                    Debug.Log("New settings loaded this session; update values accordingly.");
                    // The key is built from configParam: "ABC" reads TEST_FLIGHT_ABC.
                    bool testFlightEnabled = ConfigManager.appConfig.GetBool($"TEST_FLIGHT_{configParam}");
                    // Unsubscribed before the callback runs so later fetches no longer reach this
                    // instance.
                    ConfigManager.FetchCompleted -= ApplyRemoteSettings;
                    onComplete.Invoke(testFlightEnabled);
                }

                break;
        }
    }
}
