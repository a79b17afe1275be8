/*
 * Sends game events to Firebase Analytics from a single object that persists across scenes. Each
 * public method maps a game action to an event name plus one named string parameter and passes it
 * through LogEvent, which also writes it to the Unity console. Awake records the first instance as
 * the shared one, keeps the object across scene loads and turns analytics collection on.
 */
using UnityEngine;
using Firebase.Analytics;

public class FirebaseEvents : MonoBehaviour
{
    private static FirebaseEvents _instance;

    /// <summary>
    /// The setter does nothing, so Awake is the only place that assigns the shared instance.
    /// </summary>
    public static FirebaseEvents Instance { get { return _instance; } private set { } }

    private void Awake()
    {
        // Later copies do not replace the first instance.
        if (_instance == null) { _instance = this; }
        DontDestroyOnLoad(this);
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
    }

    public void AddTotem(string collectableName)
    {
        LogEvent("custom_progress", "totem_found", collectableName);
    }

    public void AddPickUp(string collectableName)
    {
        LogEvent("custom_progress", "pickup_caught", collectableName);
    }

    public void GenderChoice(string gender)
    {
        LogEvent("player_customisation", "geslacht", gender);
    }

    public void ColorChoice(string colorType, string color)
    {
        // colorType becomes the parameter name, so each kind of colour choice shows up as its own
        // parameter under one event.
        LogEvent("player_customisation", colorType, color);
    }

    public void GoToMenu(string menu)
    {
        LogEvent("pages", "pages", menu);
    }

    private void LogEventWithBasicInfo(string interactionType, string category, string description)
    {
        // Sends one event with the category and description plus context about build type, app
        // version, platform, device and screen; the timestamp uses local time down to
        // ten-thousandths of a second.
        FirebaseAnalytics.LogEvent(
            interactionType,
            new Parameter("environment", Debug.isDebugBuild ? "dev" : "prod" ),
            new Parameter("item_category", category),
            new Parameter("item_description", description),
            new Parameter("timestamp", System.DateTime.Now.ToString("yyyyMMddHHmmssffff")),
            new Parameter("app_version", Application.version),
            new Parameter("platform", Application.platform.ToString()),  // Unity platform (WebGLPlayer, Android, IPhonePlayer, WindowsPlayer, OSXPlayer, LinuxPlayer) 
            new Parameter("device_model", SystemInfo.deviceModel), // model: b.v. iPhone14,5
            new Parameter("operating_system", SystemInfo.operatingSystem),  // Android OS 11 (API level 30)
            new Parameter("screen_resolution", Screen.currentResolution.ToString()) // 1080 x 1920 @60Hz
            );
    }

    private void LogEvent(string interactionType, string parameterName, string parameterValue)
    {
        FirebaseAnalytics.LogEvent(interactionType, parameterName, parameterValue);
        // Only the string overload echoes to the console.
        Debug.Log("FireEvent: " + interactionType + " " + parameterName + " " + parameterValue);
    }

    private void LogEvent(string interactionType, string parameterName, int parameterValue)
    {
        FirebaseAnalytics.LogEvent(interactionType, parameterName, parameterValue);
    }

    private void LogEvent(string interactionType, string parameterName, float parameterValue)
    {
        FirebaseAnalytics.LogEvent(
            interactionType,
            parameterName,
            parameterValue);
    }

    private void LogEvent(string interactionType, Parameter[] parameters)
    {
        FirebaseAnalytics.LogEvent(interactionType, parameters);
    }

    private void SetUserProperty(string propertyName, string value)
    {
        FirebaseAnalytics.SetUserProperty(propertyName, value);
    }

    private void SetUserProperty(string propertyName, int value)
    {
        // User properties are strings, so numbers are converted with ToString, which formats by
        // the current culture.
        FirebaseAnalytics.SetUserProperty(propertyName, value.ToString());
    }

    private void SetUserProperty(string propertyName, float value)
    {
        FirebaseAnalytics.SetUserProperty(propertyName, value.ToString());
    }
}
