// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3), not the plug-in: a component that prints each
// event it is given.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
	public void LogEvent (string eventCategory, string eventAction, string eventLabel, long value)
	{
		Console.WriteLine ("analytics: " + eventCategory + " " + eventAction + " " + eventLabel + " " + value);
	}
}
