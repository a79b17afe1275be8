// Stand-in for outside code: Firebase Analytics. Nothing is sent anywhere: it keeps the collection switch
// and, while collection is on, prints each event and user property with Debug.Log.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        readonly string name;
        readonly string value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public override string ToString() { return name + "=" + value; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Collection starts on here, as in the real SDK when the app's own settings do not turn it
        /// off.
        /// </summary>
        static bool collectionEnabled = true;

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Print(name, parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Print(name, parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            Print(name, parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Print(name, string.Join(", ", parameters.Select(p => p.ToString())));
        }

        public static void SetUserProperty(string name, string property)
        {
            if (collectionEnabled) Debug.Log("FirebaseAnalytics user property: " + name + "=" + property);
        }

        static void Print(string name, string parameters)
        {
            if (collectionEnabled) Debug.Log("FirebaseAnalytics event: " + name + " (" + parameters + ")");
        }
    }
}
