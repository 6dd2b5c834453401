/*
 * Sends the sceneStart and sceneEnter custom events through Unity Analytics, each with the scene
 * name and a gpsValid flag; sceneEnter also carries the latitude and longitude differences as
 * given.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public static class UnityAnalyticsIntegration
{
	public static void SceneStart(GameStateBehaviour gameState, string sceneName, bool gpsValid)
	{
		Analytics.CustomEvent("sceneStart", new Dictionary<string, object>
		{
			{ "scene", sceneName },
			{ "gpsValid", gpsValid }
		});
	}

	public static void SceneEnter(GameStateBehaviour gameState, string sceneName, double latitudeDiff, double longitudeDiff, bool gpsValid)
	{
		Analytics.CustomEvent("sceneEnter", new Dictionary<string, object>
		{
			{ "scene", sceneName },
			{ "latitudeDiff", latitudeDiff },
			{ "longitudeDiff", longitudeDiff },
			{ "gpsValid", gpsValid }
		});
	}
}
