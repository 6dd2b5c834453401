/*
 * Builds the map scene out of GameObjects and lets typed commands drive it. The constructor resets
 * the host, then creates the game state, canvas, GPS, map with its buildings, boundary, player,
 * cameras and one scene object per Scenes entry, each with a marker, icon and trigger. Run parses
 * a command, sets the touch, GPS or compass input or presses a button, and advances time through
 * Host.Frame. Show then reports the canvas, camera, player, markers and buildings. The scenes,
 * icons and buildings lists are matched by index, and Show prints only the log, analytics and
 * scene-load entries added since its previous call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The host's part: the map scene as the Unity scene holds it, its frames, and the devices fed by typed commands.
public class MapSceneHost
{
    /// <summary>
    /// Each simulated frame advances time by 0.05 s, so a second is 20 frames and "wait 1" runs 20
    /// frames.
    /// </summary>
    private const float FrameTime = 0.05f;
    /// <summary>
    /// A drag moves its fingers over this many Moved frames, each covering a fifth of the total
    /// delta.
    /// </summary>
    private const int GestureFrames = 5;
    /// <summary>
    /// Run returns this for an unknown command or for a known one with the wrong number of
    /// arguments.
    /// </summary>
    public const string Usage = "Commands: flag NAME true|false, gps LON LAT, heading DEG, tap X Y, drag X0 Y0 X1 Y1, " +
                                "drag2 AX AY BX BY DAX DAY DBX DBY, press LABEL, wait SECONDS";

    /// <summary>
    /// Entry i is paired with Buildings[i] in the constructor, so the first four buildings must
    /// stay in the same order as these scenes.
    /// </summary>
    private static readonly (int module, int scene, string name, double lon, double lat)[] Scenes =
    {
        (1, 1, "Fort Santiago", 120.9707, 14.5942),
        (1, 2, "Manila Cathedral", 120.9734, 14.5915),
        (2, 1, "San Agustin Church", 120.9752, 14.5889),
        (3, 1, "Puerta Real", 120.9747, 14.5866),
    };

    // Each scene raises the building at its place; two more stand alone.
    private static readonly (string name, string tag, bool dynamic, double lon, double lat, float height)[] Buildings =
    {
        ("Fort Santiago", "Module1", true, 120.9707, 14.5942, 12),
        ("Manila Cathedral", "Module1", true, 120.9734, 14.5915, 30),
        ("San Agustin Church", "Module2", true, 120.9752, 14.5889, 25),
        ("Puerta Real", "Module3", true, 120.9747, 14.5866, 10),
        ("Ayuntamiento", "Module1", true, 120.9730, 14.5908, 20),
        ("Palacio del Gobernador", "Untagged", false, 120.9738, 14.5910, 40),
    };

    public readonly GameStateBehaviour gameState;
    public readonly ButtonCanvasBehaviour buttonCanvas;
    public readonly MapBehaviour map;
    public readonly PlayerController player;
    public readonly Camera mainCamera;
    /// <summary>
    /// scenes and icons are filled together in the constructor, so icons[i] is the icon of
    /// scenes[i].
    /// </summary>
    public readonly List<SceneObjectBehaviour> scenes = new List<SceneObjectBehaviour>();
    public readonly List<BuildingBehaviour> buildings = new List<BuildingBehaviour>();
    private readonly List<Transform> icons = new List<Transform>();
    /// <summary>
    /// How many Debug.log, Analytics and SceneManager entries Show has already printed.
    /// </summary>
    private int logShown, eventsShown, loadsShown;

    // Made in the order their Starts run, as the project's script order has it.
    public MapSceneHost()
    {
        // Reset clears every GameObject and the device, time and log records, so it must run
        // before any object is made.
        Host.Reset();
        gameState = new GameObject("GameState").AddComponent<GameStateBehaviour>();
        buttonCanvas = new GameObject("ButtonCanvas").AddComponent<ButtonCanvasBehaviour>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // The GPS component is not kept on the host; it is handed to MapSceneBehaviour below.
        GpsWrapper gps = new GameObject("GpsSystem").AddComponent<GpsWrapper>();

        map = new GameObject("Intramuros").AddComponent<MapBehaviour>();
        map.resolution = 1;
        // The map's origin is the projected point (120.9680, 14.5965), which lies west and north
        // of every building and scene here; the projected x and y become world x and z.
        Vector2D corner = GeomUtils.MercatorProjection(120.9680, 14.5965);
        map.position = new Vector3((float)corner.x, 0, (float)corner.y);
        foreach (var b in Buildings)
        {
            GameObject building = Child(b.name + " building", map.transform, map.GetPositionInMap(b.lon, b.lat));
            building.tag = b.tag;
            // The y scale is the building's height, and BuildingBehaviour takes it as the full
            // height the first time it flattens or extrudes.
            building.transform.localScale = new Vector3(20, b.height, 20);
            BuildingBehaviour behaviour = building.AddComponent<BuildingBehaviour>();
            behaviour.isDynamic = b.dynamic;
            buildings.Add(behaviour);
        }

        // BoundaryBehaviour finds the map by the name "Intramuros" when it starts, so that name
        // must not change.
        new GameObject("IntramurosBoundary").AddComponent<BoundaryBehaviour>();

        GameObject playerObject = new GameObject("Player") { tag = "Player" };
        player = playerObject.AddComponent<PlayerController>();
        playerObject.AddComponent<SphereCollider>().radius = 2;
        Child("Marker", playerObject.transform, Vector3.zero);
        GameObject playerCamera = Child("PlayerCamera", playerObject.transform, new Vector3(0, 2, 0));
        playerCamera.tag = "MainCamera";
        // Both cameras carry the MainCamera tag, but Camera.main picks an enabled one, so this
        // disabled player camera leaves the overhead camera in use until something enables it.
        playerCamera.AddComponent<Camera>().enabled = false;

        // Above the middle of the walls, 60 degrees down.
        GameObject cameraObject = new GameObject("MainCamera") { tag = "MainCamera" };
        mainCamera = cameraObject.AddComponent<Camera>();
        // 150 up and 86.6 back gives 150 / 86.6 ≈ tan 60°, so with the 60° pitch set below, the
        // camera looks straight at this map point.
        cameraObject.transform.position = map.GetPositionInMap(120.9738, 14.5905) + new Vector3(0, 150, -86.6f);
        cameraObject.transform.rotation = Quaternion.Euler(60, 0, 0);
        cameraObject.AddComponent<MainCameraController>();

        GameObject mapSceneObject = new GameObject("MapScene");
        MapSceneBehaviour mapScene = mapSceneObject.AddComponent<MapSceneBehaviour>();
        mapScene.mapBehaviour = map;
        mapScene.player = player;
        mapScene.gpsSystem = gps;
        for (int i = 0; i < Scenes.Length; i++)
        {
            var s = Scenes[i];
            GameObject sceneObject = Child(s.name, mapSceneObject.transform, map.GetPositionInMap(s.lon, s.lat));
            SceneObjectBehaviour scene = sceneObject.AddComponent<SceneObjectBehaviour>();
            scene.moduleNumber = s.module;
            scene.sceneNumber = s.scene;
            scene.displayName = s.name;
            scene.longitude = (float)s.lon;
            scene.latitude = (float)s.lat;
            // Scene i gets only buildings[i], so the fifth and sixth buildings belong to no scene.
            scene.buildings = new List<BuildingBehaviour> { buildings[i] };
            scenes.Add(scene);

            // The marker sits 15 above the scene point and the icon sits at the marker; Show
            // reports the icon's MeshRenderer texture and its y rotation.
            GameObject marker = Child("Marker", sceneObject.transform, sceneObject.transform.position + new Vector3(0, 15, 0));
            marker.AddComponent<SceneMarkerBehaviour>();
            GameObject icon = Child("Icon", marker.transform, marker.transform.position);
            icon.AddComponent<SceneIconBehaviour>();
            icon.AddComponent<MeshRenderer>();
            icon.AddComponent<SphereCollider>().radius = 8;
            icons.Add(icon.transform);

            GameObject trigger = Child("Trigger", sceneObject.transform, sceneObject.transform.position);
            trigger.AddComponent<SceneTrigger>();
            SphereCollider triggerCollider = trigger.AddComponent<SphereCollider>();
            triggerCollider.radius = 20;
            triggerCollider.isTrigger = true;
        }
    }

    /// <summary>
    /// The parent is set before the position, so the given position is in world space.
    /// </summary>
    private static GameObject Child(string name, Transform parent, Vector3 position)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent;
        child.transform.position = position;
        return child;
    }

    private void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame(FrameTime);
    }

    private void Touches(params Touch[] touches)
    {
        // The whole touch array is replaced for one frame, and Touches() with no arguments leaves
        // no finger down.
        Input.touches = touches;
        Host.Frame(FrameTime);
    }

    private static Touch Finger(float x, float y, TouchPhase phase, float dx = 0, float dy = 0, int tapCount = 0) => new Touch
    {
        position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), deltaTime = FrameTime, phase = phase, tapCount = tapCount
    };

    // Runs one command; returns the screen after it, or null when it runs no frame.
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        // The words after the command are parsed as invariant-culture numbers; if any fails to
        // parse or is not finite, n is emptied, so every numeric command falls to Usage, as "tap
        // 10 x" does.
        float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
        if (!n.All(float.IsFinite)) n = Array.Empty<float>();
        switch (words[0])
        {
            case "flag" when words.Length == 3:
                // Any value other than the exact word "true" sets the flag to false.
                gameState.SetFlag(words[1], words[2] == "true");
                return null;
            case "gps" when n.Length == 2:
                // The command takes longitude then latitude, but Fix takes latitude first, hence
                // the swap.
                Input.location.Fix(n[1], n[0]);
                Frames(10);
                break;
            case "heading" when n.Length == 1:
                Input.compass.trueHeading = n[0];
                Frames(10);
                break;
            case "tap" when n.Length == 2:
                // A tap is one Began frame, one Ended frame and then one frame with no touch.
                Touches(Finger(n[0], n[1], TouchPhase.Began, tapCount: 1));
                Touches(Finger(n[0], n[1], TouchPhase.Ended, tapCount: 1));
                Touches();
                break;
            case "drag" when n.Length == 4:
                // drag gives start and end points, so each delta is end minus start.
                Drag(new[] { new Vector2(n[0], n[1]) }, new[] { new Vector2(n[2] - n[0], n[3] - n[1]) });
                break;
            case "drag2" when n.Length == 8:
                // drag2 gives the deltas directly, not end points: "drag2 100 100 200 100 -50 0 50
                // 0" spreads two fingers apart by 50 pixels each.
                Drag(new[] { new Vector2(n[0], n[1]), new Vector2(n[2], n[3]) }, new[] { new Vector2(n[4], n[5]), new Vector2(n[6], n[7]) });
                break;
            case "press" when words.Length > 1:
                // Skipping "press " keeps any spaces inside the label, and the Trim calls absorb
                // extra spaces around it.
                string label = line.Trim().Substring(6).Trim();
                // An unknown label returns this message without running any frame.
                if (!buttonCanvas.Press(label)) return "No button \"" + label + "\" on screen.";
                Frames(10);
                break;
            case "wait" when n.Length == 1:
                // Rounded to whole frames: "wait 0.08" gives 2 frames, while "wait 0.02" gives 0
                // frames but still shows the screen.
                Frames((int)Math.Round(n[0] / FrameTime));
                break;
            default:
                return Usage;
        }
        return Show();
    }

    // Fingers put down, moved by their deltas over a few frames, then lifted.
    private void Drag(Vector2[] start, Vector2[] delta)
    {
        // For example, "drag 100 200 150 300" puts a finger down at (100, 200), moves it by (10,
        // 20) per frame through (110, 220) up to (150, 300), lifts it there and then clears the
        // screen, eight frames in all. start and delta must be the same length.
        Touches(start.Select(p => Finger(p.x, p.y, TouchPhase.Began)).ToArray());
        for (int k = 1; k <= GestureFrames; k++)
            Touches(start.Select((p, i) => Finger(p.x + delta[i].x * k / GestureFrames, p.y + delta[i].y * k / GestureFrames,
                TouchPhase.Moved, delta[i].x / GestureFrames, delta[i].y / GestureFrames)).ToArray());
        Touches(start.Select((p, i) => Finger(p.x + delta[i].x, p.y + delta[i].y, TouchPhase.Ended)).ToArray());
        Touches();
    }

    // What the screen shows, and what was logged since the last time.
    public string Show()
    {
        var s = new StringBuilder();
        // statusTexts is indexed by the enum value.
        s.AppendLine("Status: " + buttonCanvas.statusTexts[(int)ButtonCanvasStatusType.PROGRESS].text);
        s.AppendLine("Error: " + buttonCanvas.statusTexts[(int)ButtonCanvasStatusType.ERROR].text);
        s.AppendLine("Buttons: " + Buttons(ButtonCanvasGroup.STATIC));
        if (buttonCanvas.showDynamicGroup)
            s.AppendLine("Scene buttons at " + Flat(buttonCanvas.dynamicGroupOrigin) + ": " + Buttons(ButtonCanvasGroup.DYNAMIC));
        if (buttonCanvas.overlayShowing)
            s.AppendLine("Overlay: " + buttonCanvas.overlayText.text.Replace("\n", "\n  ") + "\n  " +
                         string.Join(" ", buttonCanvas.overlayButtons.Select(b => "[" + b + "]")));
        // The camera is whichever one is main at this moment, so marker positions follow a switch
        // to the player camera.
        Camera camera = Camera.main;
        s.AppendLine("Camera: " + camera.gameObject.name + " at " + camera.transform.position + ", rotation " + camera.transform.rotation);
        s.AppendLine("Player: " + (player.gameObject.activeSelf ? "shown" : "hidden") + " at " + player.transform.position +
                     ", heading " + Math.Round(player.transform.rotation.eulerAngles.y) % 360);
        for (int i = 0; i < scenes.Count; i++)
        {
            SceneObjectBehaviour scene = scenes[i];
            Transform icon = icons[i];
            // A hidden scene gets no position or icon line.
            if (!scene.gameObject.activeSelf)
            {
                s.AppendLine("Marker " + scene.displayName + ": hidden");
                continue;
            }
            Texture texture = icon.GetComponent<MeshRenderer>().material.mainTexture;
            Vector3 onScreen = camera.WorldToScreenPoint(icon.position);
            // On screen means in front of the camera (z > 0) and inside the screen's width and
            // height, measured in pixels from the bottom left.
            bool visible = onScreen.z > 0 && onScreen.x >= 0 && onScreen.x <= UnityEngine.Screen.width && onScreen.y >= 0 && onScreen.y <= UnityEngine.Screen.height;
            s.AppendLine("Marker " + scene.displayName + ": shown " + (visible ? "at " + Flat(onScreen) : "off screen") +
                         ", icon " + (texture == null ? "none" : texture.name) +
                         (icon.localEulerAngles.y != 0 ? ", highlighted" : ""));
        }
        s.AppendLine("Buildings: " + string.Join(", ", buildings.Select(b =>
            b.gameObject.name.Replace(" building", "") + " " + b.transform.localScale.y.ToString("F0", CultureInfo.InvariantCulture))));
        // Only the entries added since the previous Show are printed, and the counters below then
        // move to the end of each list.
        foreach (string entry in Debug.log.Skip(logShown)) s.AppendLine("Log: " + entry);
        foreach (string entry in Analytics.events.Skip(eventsShown)) s.AppendLine("Analytics: " + entry);
        foreach (string entry in SceneManager.requested.Skip(loadsShown)) s.AppendLine("Load scene: " + entry);
        logShown = Debug.log.Count;
        eventsShown = Analytics.events.Count;
        loadsShown = SceneManager.requested.Count;
        return s.ToString();
    }

    /// <summary>
    /// Checks the first three slots of the group and skips any slot whose label is null.
    /// </summary>
    private string Buttons(ButtonCanvasGroup group) => string.Join(" ", Enumerable.Range(0, 3)
        .Select(i => buttonCanvas.GetButtonLabel(group, i)).Where(l => l != null).Select(l => "[" + l + "]"));

    /// <summary>
    /// Screen x and y rounded to whole pixels; z is dropped.
    /// </summary>
    private static string Flat(Vector3 screenPoint) =>
        string.Format(CultureInfo.InvariantCulture, "({0:F0}, {1:F0})", screenPoint.x, screenPoint.y);
}
