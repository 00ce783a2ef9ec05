// Stand-in for the analytics service: each event goes to the log instead of a server.
using UnityEngine;

public class MetricsManager
{
	public static MetricsManager Instance = new MetricsManager();

	public void SendData(string eventName, string value)
	{
		Debug.Log("Metrics: " + eventName + " " + value);
	}
}
