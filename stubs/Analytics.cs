// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events kept in memory and logged; nothing is sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// Every event sent, in order, with a copy of its data (tests read it).
		public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string name, IDictionary<string, object> data)>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Dictionary<string, object> l_Data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			Events.Add((customEventName, l_Data));
			Debug.Log("[Analytics] " + customEventName + " {" + string.Join(", ", l_Data.Select(kv => kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture))) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
