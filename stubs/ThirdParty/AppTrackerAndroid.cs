// Stand-in for the AppTracker (Leadbolt) Android ad plugin: not rebuilt, each call writes a log line.
// Showing a cached module plays it to its end and raises onMediaFinishedEvent with true.
using System.Collections.Generic;
using UnityEngine;

public static class AppTrackerAndroid
{
	public static event System.Action<bool> onMediaFinishedEvent;

	private static readonly HashSet<string> cached = new HashSet<string>();

	public static void loadModuleToCache(string location)
	{
		cached.Add(location);
		Debug.Log("AppTrackerAndroid.loadModuleToCache " + location);
	}

	public static void loadModule(string location)
	{
		if (!cached.Remove(location))
		{
			Debug.Log("AppTrackerAndroid.loadModule " + location + ": nothing cached");
			return;
		}
		Debug.Log("AppTrackerAndroid.loadModule " + location + ": played to its end");
		if (onMediaFinishedEvent == null)
			return;
		foreach (System.Action<bool> handler in onMediaFinishedEvent.GetInvocationList())
		{
			// A handler of a destroyed object (a scene that is gone) is dropped, not called.
			Object target = handler.Target as Object;
			if (handler.Target is Object && target == null)
				onMediaFinishedEvent -= handler;
			else
				handler(true);
		}
	}
}
