/*
 * Base for scene scripts: Init finds the GameState and ButtonCanvas objects by name and caches
 * their components, looking again only for what is still missing, and returns true once both are
 * cached.
 */
using UnityEngine;

public class SceneBehaviour : MonoBehaviour
{
	protected GameStateBehaviour gameState = null;
	protected ButtonCanvasBehaviour buttonCanvas = null;

	protected bool Init()
	{
		if(gameState == null && GameObject.Find("GameState") != null)
		{
			gameState = GameObject.Find("GameState").GetComponent<GameStateBehaviour>();
		}

		if(buttonCanvas == null && GameObject.Find("ButtonCanvas") != null)
		{
			buttonCanvas = GameObject.Find("ButtonCanvas").GetComponent<ButtonCanvasBehaviour>();
		}

		return gameState != null && buttonCanvas != null;
	}
}
