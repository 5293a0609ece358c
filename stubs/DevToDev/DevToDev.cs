// Stand-in for the DevToDev analytics SDK: events are logged.
using System.Collections.Generic;
using UnityEngine;

namespace DevToDev
{
	public class CustomEventParams
	{
		public Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void AddParam(string key, int value) => parameters[key] = value;
		public void AddParam(string key, string value) => parameters[key] = value;
	}

	public static class Analytics
	{
		public static void CustomEvent(string eventName, CustomEventParams p) => Debug.Log("DevToDev event " + eventName + " " + string.Join(", ", p.parameters));
		public static void Tutorial(int step) => Debug.Log("DevToDev tutorial " + step);
	}
}
