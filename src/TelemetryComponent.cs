/*
 * Sets up one process-wide telemetry session and forwards events and state to it. Init builds the
 * native memory pool, initializes the HTTP and online platform managers, creates the session,
 * registers the configuration callback and starts it, all inside a try so that an exception is
 * only logged. Submit and SetState pass keys and values through only while IsTelemetryEnabled is
 * set and the session exists and is not terminated. OnDestroy hands the session to
 * TelemetryManager for destruction.
 */
using System;
using UnityEngine;
using CyveVo.CSharpIntegration;

public class TelemetryComponent : DontDestroyOnLoadStaticTagFinderObject {
    public bool IsTelemetryEnabled = false;

    public TelemetryComponent() {
    }

    protected override DontDestroyOnLoadStaticTagFinderObject.DontDestroyOnLoadStaticTagFinderObjectType _myType {
        get {
            return DontDestroyOnLoadStaticTagFinderObject.DontDestroyOnLoadStaticTagFinderObjectType.Telemetry;
        }
    }

    /// <summary>
    /// Static, so every component shares one session, and the null check in Init creates it only
    /// while the field is empty.
    /// </summary>
    static Telemetry SingletonTelemetryInstance;
    static Telemetry.OnUserSpecificConfigurationAvailableDelegate OnUserSpecificConfigurationAvailableDelegateInstance;

    /// <summary>
    /// Marks the static method so that ahead-of-time builds generate a native-callable entry for
    /// it, which it needs because it is handed to native code as a function pointer.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(Telemetry.OnUserSpecificConfigurationAvailableDelegate))]
    static void OnUserSpecificConfigurationAvailable(string UserSpecificConfigurationJSONString)
    {
    }

    public void Init() {
        // As written, the flag is set to false and tested at once, so Init returns here and skips
        // the setup and the launch event below.
        IsTelemetryEnabled = false;
        if (!IsTelemetryEnabled) {
            return;
        }

        // For example, an application version of 1.2.0 gives "Build1.2.0".
        string BuildId = "Build" + UnityEngine.Application.version;

        try {
            if (SingletonTelemetryInstance == null) {
                bool bMemoryManagerInitSuccess = MemoryManager.GetInstance().ConstructMemoryPool();
                if (bMemoryManagerInitSuccess)
                {
                    bool bHTTPManagerInitSuccess = HTTPManager.GetInstance().Initialize(false);
                    // Both managers are initialized before the combined test, so the online
                    // platform call runs even when the HTTP one fails.
                    bool bOnlinePlatformManager = OnlinePlatformManager.GetInstance().Initialize(false);

                    if (bHTTPManagerInitSuccess && bOnlinePlatformManager)
                    {
                        SingletonTelemetryInstance = TelemetryManager.GetInstance().CreateTelemetryInstance();
                        if (SingletonTelemetryInstance.IsValid())
                        {
                            SingletonTelemetryInstance.SetOnUserSpecificConfigurationAvailableCallback(OnUserSpecificConfigurationAvailable);
                            // Start's result is ignored, and the session stays in the static field
                            // either way.
                            SingletonTelemetryInstance.Start("SiegeSurvival", BuildId);
                        }
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogErrorFormat("Telemetry error: {0}", e);
        }

        // Runs after the try whether or not setup succeeded, and with no session Submit sends
        // nothing.
        Submit("launched_game", BuildId);
    }

    public void Submit(string key, string val, bool json = false) {
        if (IsTelemetryEnabled) {
            try {
                if (SingletonTelemetryInstance != null && !SingletonTelemetryInstance.IsTerminated()) {
                    if (json) {
                        SingletonTelemetryInstance.SubmitSerialized(key, val);
                    } else {
                        // Non-JSON values are wrapped in double quotes without escaping, so the
                        // value abc reaches native code as "abc".
                        SingletonTelemetryInstance.SubmitSerialized(key, string.Format("\"{0}\"", val));
                    }
                }
            } catch (Exception e) {
                Debug.LogErrorFormat("Telemetry error: {0}", e);
            }
        }
    }

    public void SetState(string key, string val, bool json = false) {
        if (IsTelemetryEnabled) {
            try {
                if (SingletonTelemetryInstance != null && !SingletonTelemetryInstance.IsTerminated()) {
                    if (json) {
                        SingletonTelemetryInstance.SetStateSerialized(key, val);
                    } else {
                        SingletonTelemetryInstance.SetStateSerialized(key, string.Format("\"{0}\"", val));
                    }
                }
            } catch (Exception e) {
                Debug.LogErrorFormat("Telemetry error: {0}", e);
            }
        }
    }

    /// <summary>
    /// DestroyTelemetryInstance returns false on null, so this is harmless when setup never ran.
    /// The static reference is kept; the wrapper's finalizer does not destroy the session again.
    /// </summary>
    void OnDestroy() {
        try {
            TelemetryManager.GetInstance().DestroyTelemetryInstance(SingletonTelemetryInstance);
        } catch (Exception e) {
            Debug.LogErrorFormat("Telemetry error: {0}", e);
        }
    }
}
