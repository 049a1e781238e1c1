// Stand-in for Firebase Analytics: no server; each event is logged with Debug.Log.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventViewItem = "view_item";
        public const string ParameterGroupId = "group_id";

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Debug.Log("Analytics: " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
