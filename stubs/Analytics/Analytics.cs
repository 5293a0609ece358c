// Stand-in for Unity Analytics: custom events are logged.
namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName) => Debug.Log("Analytics event " + customEventName);
	}
}
