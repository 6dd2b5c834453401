/*
 * Runs the map screen that sits between AR scenes. Each frame, Update reads progress flags from
 * gameState, sends first-time players into the tutorial scene, queues completion and ending
 * dialogues once other overlays close, and keeps GPS running. Scene markers call
 * ShowEnterSceneButton, HideEnterSceneButton, SelectScene and UnselectScene. These only record
 * visibleScene or selectedScene and raise buttonsChanged; UpdateDynamicPanel later turns that
 * state into the Enter or Re-enter button. A pressed button is handled later in the same Update
 * and ends in LoadScene, which builds an "M<module>%Scene<scene>" name for gameState.LoadARScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MapSceneBehaviour : SceneBehaviour
{
	public MapBehaviour mapBehaviour = null;
	public PlayerController player = null;
	public GpsWrapper gpsSystem = null;

	/// <summary>
	/// visibleScene is the marker the player is standing at, set through ShowEnterSceneButton;
	/// selectedScene is one the player tapped. When both are set, selectedScene wins, both for the
	/// button and for the scene that loads.
	/// </summary>
	private SceneObjectBehaviour visibleScene = null;
	private SceneObjectBehaviour currentScene = null;
	private SceneObjectBehaviour selectedScene = null;
	/// <summary>
	/// Raised whenever the scene behind the dynamic button changes, so that UpdateDynamicPanel
	/// hides and rebuilds the button; that method clears it again.
	/// </summary>
	private bool buttonsChanged = false;

	/// <summary>
	/// Holds the previous frame's IsInIntramuros result, so "Follow player" is only added on the
	/// frame the player enters the area.
	/// </summary>
	private bool currentlyInIntramuros = false;

	private static readonly string ENTER_SCENE_WARNING = "Warning!\n\n" +
	                                                     "The game cannot verify if you are actually in the location you have selected. To play the game, you will need to scan the marker at this location.";

	private static readonly string MODULE_COMPLETE_MESSAGE = "Congratulations! You have collected a map piece, clearing one chapter of the game!\n\n" +
	                                                         "You may replay a cleared chapter by tapping on any of its locations and then tapping \"Re-enter\".";

	private static readonly string PRE_GAME_END_MESSAGE_1 = "You managed to help everyone, yet you feel a malevolent presence enveloping the whole place. " +
	                                                        "Try as you might, you can't seem to locate the source.\n\n" +
	                                                        "Suddenly, you hear the daligmata calling out to you...";

	private static readonly string PRE_GAME_END_MESSAGE_2 = "Prepare yourself, this could be dangerous! Find a safe area, out of harm's way (preferably indoors).\n\n" +
	                                                        "Once you are ready, tap the \"Continue\" button.";

	private static readonly string PLAYING_ENDING_MESSAGE = "You are currently in the middle of an important battle, and you need to win this battle in order to finish the game.\n\n" +
	                                                        "Once you are ready, tap the \"Continue\" button.";

	private static readonly string GAME_END_MESSAGE = "Congratulations! You have finished the game!\n\n" +
	                                                  "You may replay the ending anytime by selecting Options and then tapping \"Replay ending\".";

	private static readonly string GAME_COMPLETE_MESSAGE = "Tap on a marker icon in the map to replay that scene.";

	/// <summary>
	/// Number of playable modules checked by ShowCompletionDialogue; module 0 holds the tutorial
	/// and ending scenes and is not counted.
	/// </summary>
	private static readonly int NUM_MODULES = 3;

	/// <summary>
	/// Clears any tapped selection first, so the player's physical location takes over the dynamic
	/// button.
	/// </summary>
	public void ShowEnterSceneButton(SceneObjectBehaviour scene)
	{
		UnselectScene();
		visibleScene = scene;
		buttonsChanged = true;
	}

	public void HideEnterSceneButton()
	{
		UnselectScene();
		visibleScene = null;
		buttonsChanged = true;
	}

	/// <summary>
	/// Raises buttonsChanged only when the new scene differs from the one the panel shows:
	/// visibleScene first, otherwise the previous selection. For example, tapping the marker the
	/// player already stands at leaves the button as it is. With neither set, the flag is left
	/// alone; the panel is hidden in that state, so UpdateDynamicPanel builds the button anyway.
	/// </summary>
	public void SelectScene(SceneObjectBehaviour scene)
	{
		if(visibleScene != null)
		{
			buttonsChanged = (visibleScene != scene);
		}
		else if(selectedScene != null)
		{
			buttonsChanged = (selectedScene != scene);
		}

		selectedScene = scene;
	}

	/// <summary>
	/// Marks a change only when something was selected, so repeated calls do not force a rebuild.
	/// </summary>
	public void UnselectScene()
	{
		if(selectedScene != null)
		{
			selectedScene = null;
			buttonsChanged = true;
		}
	}

	private void Start()
	{
		if(!Init()) return;

		// Static slot 0 always holds Options. Update later fills slot 1 with "Follow player" or
		// "Top view" and slot 2 with "Reset heading".
		buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 0, "Options");
		buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 1, null);
		buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 2, null);

		buttonCanvas.SetButton(ButtonCanvasGroup.DYNAMIC, 0, null);
		buttonCanvas.SetButton(ButtonCanvasGroup.DYNAMIC, 1, null);
		buttonCanvas.SetButton(ButtonCanvasGroup.DYNAMIC, 2, null);

		buttonCanvas.SetDynamicGroupOrigin(new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f));
		buttonCanvas.showDynamicGroup = true;

		// These are reset on every entry to the map, so each visit checks once for a new
		// module-end message and centres the camera once.
		shouldShowCompletionDialogue = true;
		hasCenteredPlayer = false;
		errorMessageTimer = -99.0f;
		InitFlags();
		InitMap();
	}

	/// <summary>
	/// Dynamic buildings are flattened first. Then any building whose tag names a completed module
	/// is raised; for example, tag "Module2" reads "Global%Module2End". A marker counts as
	/// completed when its module is done or its next scene is unlocked, so M1 scene 2 shows
	/// completed once "Global%M1S3_Unlocked" is set.
	/// </summary>
	private void InitMap()
	{
		BuildingBehaviour[] buildingBehaviours = mapBehaviour.GetComponentsInChildren<BuildingBehaviour>();

		for(int i = 0; i < buildingBehaviours.Length; ++i)
		{
			if(buildingBehaviours[i].isDynamic)
			{
				buildingBehaviours[i].Flatten();
			}

			if(buildingBehaviours[i].tag != "Untagged" && IsModuleCompleted(buildingBehaviours[i].tag))
			{
				buildingBehaviours[i].DoExtrudeAnimation();
			}
		}

		SceneObjectBehaviour[] sceneObjectBehaviours = GetComponentsInChildren<SceneObjectBehaviour>();

		if(sceneObjectBehaviours != null)
		{
			foreach(SceneObjectBehaviour sceneObjectBehaviour in sceneObjectBehaviours)
			{
				sceneObjectBehaviour.SetUnlocked(IsSceneUnlocked(sceneObjectBehaviour.moduleNumber, sceneObjectBehaviour.sceneNumber));

				bool completed = IsModuleCompleted(sceneObjectBehaviour.moduleNumber) || IsSceneUnlocked(sceneObjectBehaviour.moduleNumber, sceneObjectBehaviour.sceneNumber + 1);
				sceneObjectBehaviour.SetCompleted(completed);
			}
		}

		TopView();

		// The player model stays hidden until Update finds the player inside the play area.
		player.gameObject.SetActive(false);
	}

	/// <summary>
	/// Marks the tutorial as played once it has ended. After the game has ended, it clears the
	/// in-progress ending flag and shows the credits, but only on the first visit, guarded by
	/// "Global%EndingPlayed".
	/// </summary>
	private void InitFlags()
	{
		if(gameState.GetFlag("Global%TutorialEnd") && !gameState.GetFlag("Global%TutorialPlayed"))
		{
			gameState.SetFlag("Global%TutorialPlayed", true);
		}

		if(gameState.GetFlag("Global%GameEnd"))
		{
			gameState.SetFlag("Global%PlayingEnding", false);

			if(!gameState.GetFlag("Global%EndingPlayed"))
			{
				buttonCanvas.ShowCreditsOverlay();
				gameState.SetFlag("Global%EndingPlayed", true);
			}
		}
	}

	private void UpdateDynamicPanel()
	{
		// Hiding the group here makes the branches below rebuild it in the same call, since they
		// only write the button while showDynamicGroup is false. A tapped scene places the button
		// at the marker's screen position; a location scene places it at the player.
		if(buttonsChanged)
		{
			buttonCanvas.showDynamicGroup = false;
		}

		if(selectedScene != null)
		{
			if(!buttonCanvas.showDynamicGroup)
			{
				bool completed = IsModuleCompleted(selectedScene.moduleNumber) || IsSceneUnlocked(selectedScene.moduleNumber, selectedScene.sceneNumber + 1);
				buttonCanvas.SetDynamicGroupOrigin(Camera.main.WorldToScreenPoint(selectedScene.transform.position));
				buttonCanvas.SetButton(ButtonCanvasGroup.DYNAMIC, 0, completed ? "Re-enter" : "Enter", selectedScene.displayName);
				buttonCanvas.showDynamicGroup = true;
			}
		}
		else if(visibleScene != null)
		{
			if(!buttonCanvas.showDynamicGroup)
			{
				bool completed = IsModuleCompleted(visibleScene.moduleNumber) || IsSceneUnlocked(visibleScene.moduleNumber, visibleScene.sceneNumber + 1);
				buttonCanvas.SetButton(ButtonCanvasGroup.DYNAMIC, 0, completed ? "Re-enter" : "Enter", visibleScene.displayName);
				buttonCanvas.SetDynamicGroupOrigin(Camera.main.WorldToScreenPoint(player.transform.position));
				buttonCanvas.showDynamicGroup = true;
			}
		}
		else
		{
			buttonCanvas.showDynamicGroup = false;
		}

		buttonsChanged = false;
	}

	private void Update()
	{
		if(!Init()) return;

		if(!gameState.loadingNewScene)
		{
			// Until the tutorial has ended, every frame sends the player to M0 Scene1. If the
			// tutorial was already played but not marked ended, the end flag is set here and the
			// tutorial still loads this once.
			if(!gameState.GetFlag("Global%TutorialEnd"))
			{
				if(gameState.GetFlag("Global%TutorialPlayed"))
				{
					gameState.SetFlag("Global%TutorialEnd", true);
				}

				UnityAnalyticsIntegration.SceneStart(gameState, "M0%Scene1", true);
				LoadScene(0, 1);
			}
			else if(!buttonCanvas.overlayShowing)
			{
				// Wait until other overlays are dismissed
				if(shouldShowCompletionDialogue)
				{
					// The module-end check runs once per map visit and takes precedence over the
					// ending checks.
					ShowCompletionDialogue();
					shouldShowCompletionDialogue = false;
				}
				else if(IsModuleCompleted(1) && IsModuleCompleted(2) && IsModuleCompleted(3))
				{
					if(!IsGameCompleted())
					{
						if(gameState.GetFlag("Global%PlayingEnding"))
						{
							ShowPlayingEndingMessage();
						}
						else
						{
							if(gameState.GetFlag("Global%EndingPlayed"))
							{
								gameState.SetFlag("Global%GameEnd", true);
							}

							ShowPreEndDialogue();
						}
					}
					else if(!HasShownGameEndMessage())
					{
						ShowGameEndMessage();
					}
				}
			}
		}

		// Started keeps StartGps from being called again on later frames.
		if(!gameState.loadingNewScene && !gpsSystem.Started)
		{
			Debug.Log("Map scene starting GPS");
			gpsSystem.StartGps();
		}

		if(player.IsInIntramuros())
		{
			if(!currentlyInIntramuros)
			{
				buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 1, "Follow player");
			}

			// The camera is centred on the player only once per visit, using the GPS longitude and
			// latitude converted to map coordinates.
			if(!hasCenteredPlayer)
			{
				hasCenteredPlayer = true;
				Vector3 currentPos = mapBehaviour.GetPositionInMap(gpsSystem.Longitude, gpsSystem.Latitude);
				GameObject.Find("MainCamera").GetComponent<MainCameraController>().CenterToPlayer(currentPos);
			}
		}
		else
		{
			// Outside the area, the follow button is removed, first-person view falls back to the
			// top view, and the location-based scene is dropped because the player can no longer
			// be standing at it.
			buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 1, null);

			if(player.FirstPerson)
			{
				buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 2, null);
				TopView();
			}

			if(visibleScene != null)
			{
				visibleScene = null;
				buttonsChanged = true;
			}
		}

		currentlyInIntramuros = player.IsInIntramuros();

		// Marker highlighting waits until GPS has delivered a location.
		if(!gpsSystem.IsWaitingForLocation)
		{
			ShowNearestMarker();
		}

		HandleStatusMessage();
		UpdateDynamicPanel();

		// Hide the player model if it's not shown on the map
		player.gameObject.SetActive(player.IsInIntramuros());

		// Buttons are matched by label. Any other non-null label is the dynamic Enter or Re-enter
		// button built in UpdateDynamicPanel.
		if(buttonCanvas.pressedButton == "Options")
		{
			UnselectScene();
			buttonCanvas.ShowOptionsOverlay();
		}
		else if(buttonCanvas.pressedButton == "Follow player")
		{
			UnselectScene();
			buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 1, "Top view");
			FollowPlayer();
		}
		else if(buttonCanvas.pressedButton == "Top view")
		{
			buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 1, "Follow player");
			TopView();
		}
		else if(buttonCanvas.pressedButton == "Reset heading")
		{
			UnselectScene();
			player.ResetRotationOffset();
			buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 2, null);
		}
		else if(buttonCanvas.pressedButton != null)
		{
			SceneObjectBehaviour sceneToLoad = visibleScene;
			bool shouldWarn = false;

			if(selectedScene != null)
			{
				sceneToLoad = selectedScene;
				// A warning is shown for a tapped scene of an unfinished module that the player is
				// not standing at. For example, standing at marker A and tapping A gives no
				// warning, while tapping B does. Proceeding records "Global%GPSValid" as false.
				shouldWarn = !IsModuleCompleted(selectedScene.moduleNumber) && (visibleScene == null || visibleScene != selectedScene);
			}

			// The GPS offsets and the scene name are computed before the dialogue, so the callback
			// reports the position from the moment the button was pressed.
			double latitudeDiff = sceneToLoad.latitude - gpsSystem.Latitude;
			double longitudeDiff = sceneToLoad.longitude - gpsSystem.Longitude;
			string sceneName = "M" + sceneToLoad.moduleNumber + "%Scene" + sceneToLoad.sceneNumber;

			if(shouldWarn)
			{
				buttonCanvas.ShowQuestionOverlay(ENTER_SCENE_WARNING, "Proceed", "Don't Proceed", delegate(string pressedButton)
				{
					buttonCanvas.HideOverlay();

					if(pressedButton == "Proceed")
					{
						gameState.SetFlag("Global%GPSValid", false);

						UnityAnalyticsIntegration.SceneEnter(gameState, sceneName, latitudeDiff, longitudeDiff, false);
						LoadScene(sceneToLoad);
					}
				});
			}
			else
			{
				gameState.SetFlag("Global%GPSValid", true);

				UnityAnalyticsIntegration.SceneEnter(gameState, sceneName, latitudeDiff, longitudeDiff, true);
				LoadScene(sceneToLoad);
			}
		}
		else if(player.IsRotationOffsetChanged())
		{
			// Runs only on frames when no button was pressed, showing "Reset heading" once the
			// heading offset has changed.
			buttonCanvas.SetButton(ButtonCanvasGroup.STATIC, 2, "Reset heading");
		}
	}

	/// <summary>
	/// Holds the marker highlighted last, so only that one is un-highlighted when the target moves.
	/// HandleStatusMessage reads it too.
	/// </summary>
	private SceneObjectBehaviour nearestMarker = null;

	private void ShowNearestMarker()
	{
		SceneObjectBehaviour nearestScene = GetNearestMarker();

		if(nearestMarker != null && nearestMarker != nearestScene)
		{
			nearestMarker.SetHighlighted(false);
		}

		nearestMarker = nearestScene;

		if(nearestMarker != null)
		{
			nearestMarker.SetHighlighted(true);
		}
	}

	/// <summary>
	/// Scene 1 of every module is always open. Other scenes need their own flag; for example, (2,
	/// 3) reads "Global%M2S3_Unlocked".
	/// </summary>
	private bool IsSceneUnlocked(int moduleNumber, int sceneNumber)
	{
		if(sceneNumber == 1)
		{
			return true;
		}

		string flag = "Global%M" + moduleNumber + "S" + sceneNumber + "_Unlocked";
		return gameState.GetFlag(flag);
	}

	private bool IsModuleCompleted(int moduleNumber)
	{
		string moduleName = "Module" + moduleNumber;
		return IsModuleCompleted(moduleName);
	}

	/// <summary>
	/// Also called directly with building tags in InitMap, so a tag must read "Module&lt;n&gt;" to
	/// match a module.
	/// </summary>
	private bool IsModuleCompleted(string moduleName)
	{
		string flag = "Global%" + moduleName + "End";
		return gameState.GetFlag(flag);
	}

	private bool IsGameCompleted()
	{
		return gameState.GetFlag("Global%GameEnd");
	}

	/// <summary>
	/// With checkForCompletion, a marker is a candidate only if it is the current open step of an
	/// unfinished module: unlocked, with its next scene still locked. A candidate whose scene
	/// number is lower than the best so far is skipped. For example, once M1 scene 3 is best, a
	/// module-2 scene 1 marker found later is ignored however close it is. The result is null when
	/// no marker qualifies.
	/// </summary>
	private SceneObjectBehaviour GetNearestMarker(bool checkForCompletion = true)
	{
		SceneObjectBehaviour[] sceneObjectBehaviours = GetComponentsInChildren<SceneObjectBehaviour>();

		float minCurrentDist = float.MaxValue;
		SceneObjectBehaviour nearestScene = null;

		foreach(SceneObjectBehaviour sceneObjectBehaviour in sceneObjectBehaviours)
		{
			if(checkForCompletion && (
				IsModuleCompleted(sceneObjectBehaviour.moduleNumber) ||
				!IsSceneUnlocked(sceneObjectBehaviour.moduleNumber, sceneObjectBehaviour.sceneNumber) ||
				IsSceneUnlocked(sceneObjectBehaviour.moduleNumber, sceneObjectBehaviour.sceneNumber + 1)))
			{
				continue;
			}

			if(checkForCompletion && nearestScene != null && nearestScene.sceneNumber > sceneObjectBehaviour.sceneNumber)
			{
				continue;
			}

			Vector3 currentPos = mapBehaviour.GetPositionInMap(gpsSystem.Longitude, gpsSystem.Latitude);
			float dist = Vector3.Distance(currentPos, sceneObjectBehaviour.transform.position);

			if(dist < minCurrentDist)
			{
				minCurrentDist = dist;
				nearestScene = sceneObjectBehaviour;
			}
		}

		return nearestScene;
	}

	/// <summary>
	/// FollowPlayer and TopView swap between two cameras found by the names "MainCamera" and
	/// "PlayerCamera", so both objects must exist in the scene.
	/// </summary>
	private void FollowPlayer()
	{
		GameObject.Find("MainCamera").GetComponent<Camera>().enabled = false;
		GameObject.Find("MainCamera").GetComponent<MainCameraController>().enabled = false;
		GameObject.Find("PlayerCamera").GetComponent<Camera>().enabled = true;
		player.FirstPerson = true;
	}

	private void TopView()
	{
		MainCameraController mainCameraController = GameObject.Find("MainCamera").GetComponent<MainCameraController>();
		GameObject.Find("MainCamera").GetComponent<Camera>().enabled = true;
		mainCameraController.enabled = true;

		GameObject.Find("PlayerCamera").GetComponent<Camera>().enabled = false;
		player.FirstPerson = false;
	}

	private void LoadScene(SceneObjectBehaviour scene)
	{
		LoadScene(scene.moduleNumber, scene.sceneNumber);
	}

	private void LoadScene(int moduleNumber, int sceneNumber)
	{
		// The dynamic button is hidden before the load so it does not stay on screen during the
		// transition.
		buttonCanvas.showDynamicGroup = false;

		string sceneName = "M" + moduleNumber + "%Scene" + sceneNumber;
		gameState.LoadARScene(sceneName);
	}

	/// <summary>
	/// Shows at most one module-end message per visit, lowest module first. Its flag is set only
	/// when Continue is pressed, so the next module's message waits for a later visit.
	/// </summary>
	private void ShowCompletionDialogue()
	{
		for(int i = 1; i <= NUM_MODULES; ++i)
		{
			if(IsModuleCompleted(i) && !HasShownModuleEndMessage(i))
			{
				ShowModuleEndMessage(i);
				break;
			}
		}
	}

	private bool HasShownModuleEndMessage(int moduleNumber)
	{
		return gameState.GetFlag("Global%Module" + moduleNumber + "EndMessage");
	}

	private bool HasShownGameEndMessage()
	{
		return gameState.GetFlag("Global%GameEndMessage");
	}

	private void ShowModuleEndMessage(int moduleNumber)
	{
		buttonCanvas.ShowQuestionOverlay(MODULE_COMPLETE_MESSAGE, "Continue", null, delegate(string pressedButton)
		{
			gameState.SetFlag("Global%Module" + moduleNumber + "EndMessage", true);
			buttonCanvas.HideOverlay();
		});
	}

	private void ShowGameEndMessage()
	{
		buttonCanvas.ShowQuestionOverlay(GAME_END_MESSAGE, "Continue", null, delegate(string pressedButton)
		{
			gameState.SetFlag("Global%GameEndMessage", true);
			buttonCanvas.HideOverlay();
		});
	}

	/// <summary>
	/// Two dialogues run in a chain, and both end by loading M0 Scene2. "Global%PlayingEnding" is
	/// set only if the ending was never played, so a player who returns to the map mid-ending sees
	/// ShowPlayingEndingMessage instead.
	/// </summary>
	private void ShowPreEndDialogue()
	{
		buttonCanvas.ShowQuestionOverlay(PRE_GAME_END_MESSAGE_1, "Continue", null, delegate(string pressedButton)
		{
			buttonCanvas.HideOverlay();

			buttonCanvas.ShowQuestionOverlay(PRE_GAME_END_MESSAGE_2, "Continue", null, delegate(string pressedButton2)
			{
				buttonCanvas.HideOverlay();

				if(!gameState.GetFlag("Global%EndingPlayed"))
				{
					gameState.SetFlag("Global%PlayingEnding", true);
				}

				LoadScene(0, 2);
			});
		});
	}

	private void ShowPlayingEndingMessage()
	{
		buttonCanvas.ShowQuestionOverlay(PLAYING_ENDING_MESSAGE, "Continue", null, delegate(string pressedButton)
		{
			buttonCanvas.HideOverlay();
			LoadScene(0, 2);
		});
	}

	private bool shouldShowCompletionDialogue = false;
	private bool hasCenteredPlayer = false;
	/// <summary>
	/// -99 means no GPS timeout is being timed.
	/// </summary>
	private float errorMessageTimer = -99.0f;

	/// <summary>
	/// Checks run in priority order: the game-complete text replaces everything, then a GPS
	/// timeout, then waiting for GPS, then the in-area prompts, then the out-of-area notice.
	/// </summary>
	private void HandleStatusMessage()
	{
		if(IsGameCompleted())
		{
			buttonCanvas.SetStatus(ButtonCanvasStatusType.ERROR, null);
			buttonCanvas.SetStatus(ButtonCanvasStatusType.PROGRESS, GAME_COMPLETE_MESSAGE);
			return;
		}

		if(gpsSystem.HasTimedOut)
		{
			// While GPS is timed out, the error repeats in a 20-second cycle: the no-signal text
			// for 0 to 10 seconds, then the tap-to-start hint. For example, at 12 seconds the hint
			// shows. At 20 the timer resets without setting text that frame, and the early return
			// leaves the progress text unchanged.
			if(errorMessageTimer == -99.0f)
			{
				errorMessageTimer = 0.0f;
			}

			if(errorMessageTimer < 20.0f)
			{
				if(errorMessageTimer < 10.0f)
				{
					buttonCanvas.SetStatus(ButtonCanvasStatusType.ERROR, "No GPS signal detected. Please make sure you have a clear view of the sky.");
				}
				else
				{
					buttonCanvas.SetStatus(ButtonCanvasStatusType.ERROR, "Already at your desired destination? Tap its icon to start.");
				}
			}
			else
			{
				errorMessageTimer = 0.0f;
			}

			errorMessageTimer += Time.deltaTime;
			return;
		}
		else
		{
			errorMessageTimer = -99.0f;
			buttonCanvas.SetStatus(ButtonCanvasStatusType.ERROR, null);
		}

		if(gpsSystem.IsWaitingForLocation)
		{
			buttonCanvas.SetStatus(ButtonCanvasStatusType.PROGRESS, "Waiting for GPS...");
		}
		else if(player.IsInIntramuros())
		{
			// When the player stands at the highlighted marker, the prompt asks them to enter it;
			// otherwise it names the next destination, or clears the text when no marker
			// qualifies.
			if(visibleScene != null && visibleScene == nearestMarker)
			{
				buttonCanvas.SetStatus(ButtonCanvasStatusType.PROGRESS, "Tap \"Enter " + nearestMarker.displayName + "\" to play.");
			}
			else
			{
				buttonCanvas.SetStatus(ButtonCanvasStatusType.PROGRESS, nearestMarker == null ? null : "Next destination: " + nearestMarker.displayName);
			}
		}
		else
		{
			buttonCanvas.SetStatus(ButtonCanvasStatusType.PROGRESS, "Please enter the Intramuros area to play this game.");
		}
	}
}
