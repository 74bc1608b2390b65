// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events kept in memory and logged; nothing is sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, TooManyItems, InvalidData }

	public static class Analytics
	{
		/// A custom event carries at most this many parameters (else TooManyItems, not sent).
		public const int MaxParameters = 10;
		/// Every event sent, in order, with a copy of its data (tests read it).
		public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string name, IDictionary<string, object> data)>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if(string.IsNullOrEmpty(customEventName))
				return AnalyticsResult.InvalidData;
			Dictionary<string, object> l_Data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			if(l_Data.Count > MaxParameters)
				return AnalyticsResult.TooManyItems;
			Events.Add((customEventName, l_Data));
			Debug.Log("[Analytics] " + customEventName + " {" + string.Join(", ", l_Data.Select(kv => kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture))) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
