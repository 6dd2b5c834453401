/*
 * Keeps named boolean flags and a marker for a scene load in progress; LoadARScene sets that
 * marker before asking SceneManager to load the scene. GetFlag gives false for a flag that was
 * never set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStateBehaviour : MonoBehaviour
{
	public bool loadingNewScene = false;

	private Dictionary<string, bool> flags = new Dictionary<string, bool>();

	public bool GetFlag(string flag)
	{
		bool value;
		return flags.TryGetValue(flag, out value) && value;
	}

	public void SetFlag(string flag, bool value)
	{
		flags[flag] = value;
	}

	public void LoadARScene(string sceneName)
	{
		loadingNewScene = true;
		SceneManager.LoadScene(sceneName);
	}
}
