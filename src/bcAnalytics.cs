/*
 * Every overload funnels into the four-argument LogEventWithParameters, which appends the event,
 * then " label=" and each " key=value" pair in the dictionary's enumeration order, and writes a
 * single Debug.Log line; a timed start gets a suffix, and EndTimedEvent writes the matching end
 * line with its label.
 */
using System.Collections.Generic;
using UnityEngine;

// No analytics service is linked in: every event is one log line with its label and parameters.
public static class bcAnalytics
{
	public static void LogEvent(AnalyticEvent analyticEvent, bool timed = false)
	{
		LogEventWithParameters(analyticEvent, null, null, timed);
	}

	public static void LogEvent(AnalyticEvent analyticEvent, string label, bool timed = false)
	{
		LogEventWithParameters(analyticEvent, label, null, timed);
	}

	public static void LogEventWithParameters(AnalyticEvent analyticEvent, Dictionary<string, string> parameters, bool timed = false)
	{
		LogEventWithParameters(analyticEvent, null, parameters, timed);
	}

	public static void LogEventWithParameters(AnalyticEvent analyticEvent, string label, Dictionary<string, string> parameters, bool timed = false)
	{
		string line = "Analytics: " + analyticEvent;
		// A null label or a null dictionary is skipped, so LogEvent(e) logs just the prefix and
		// the event.
		if (label != null)
		{
			line += " label=" + label;
		}
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> parameter in parameters)
			{
				line += " " + parameter.Key + "=" + parameter.Value;
			}
		}
		Debug.Log(timed ? line + " (timed start)" : line);
	}

	public static void EndTimedEvent(AnalyticEvent analyticEvent, string label)
	{
		Debug.Log("Analytics: " + analyticEvent + " label=" + label + " (timed end)");
	}
}
