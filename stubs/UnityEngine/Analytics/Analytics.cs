// Stand-in for Unity Analytics: custom events are recorded in CustomEvents and logged; nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
    }

    public static class Analytics
    {
        // Test hook: every custom event, in order, with a copy of its data.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> CustomEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> data = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
            CustomEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
            List<string> fields = new List<string>();
            foreach (KeyValuePair<string, object> field in data)
            {
                fields.Add(field.Key + "=" + field.Value);
            }
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", fields) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
