/*
 * Starts Adjust tracking in Awake from a config built with the platform's token plus the sibling
 * Adjust component's environment, log level and buffering settings; Adjust must be set to start
 * manually so that this call is the one that starts it.
 */
using UnityEngine;
using com.adjust.sdk;
using System;

[RequireComponent(typeof(Adjust))]
public class AutoAdjustSetter : MonoBehaviour
{
    public string iosToken;
    public string androidToken;    
    private Adjust adjust;

    void Awake()
    {
        // Getting the Adjust instance.
        adjust = GetComponent<Adjust>();

        if (adjust == null)
        {
            Debug.LogError("You must add the AutoAdjustSetter component to the Adjust gameObject!");
            return;
        }

        // Without manual start, this returns before building any config.
        if (!adjust.startManually)
        {
            Debug.LogError("You must check the 'Adjust.StartManually' boolean to true!");
            return;
        }

        // Start configurations.
        var appToken = string.Empty;
#if UNITY_IPHONE
        appToken = iosToken;
#else
        appToken = androidToken;
#endif

        AdjustConfig adjustConfig = new AdjustConfig(appToken, adjust.environment);

        adjustConfig.setLogLevel(adjust.logLevel);
        adjustConfig.setEventBufferingEnabled(adjust.eventBuffering);
        if (adjust.printAttribution)
        {
            adjustConfig.setAttributionChangedDelegate(
                new Action<AdjustAttribution>(adjust.responseDelegate), "Adjust");
        }

        // Starting Adjust.
        Adjust.start(adjustConfig);
    }
}
