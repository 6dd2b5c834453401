using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in's state is shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapSceneTests
{
    // A launch after the tutorial, with the given flags set.
    private static MapSceneHost Launch(params string[] flags)
    {
        var host = new MapSceneHost();
        // The tutorial flag is always added because without it the first frames request the
        // tutorial scene, as the first test shows; the short wait runs the frames in which Start
        // sets the scene up.
        foreach (string flag in flags.Append("Global%TutorialEnd")) host.Run("flag " + flag + " true");
        host.Run("wait 0.1");
        return host;
    }

    private static readonly string[] AllModules = { "Global%Module1End", "Global%Module2End", "Global%Module3End" };
    /// <summary>
    /// One message flag per module marks that module's completion message as already seen.
    /// </summary>
    private static readonly string[] AllMessages = AllModules.Select(f => f + "Message").ToArray();

    private static string Status(MapSceneHost h) => h.buttonCanvas.statusTexts[(int)ButtonCanvasStatusType.PROGRESS].text;
    private static string Error(MapSceneHost h) => h.buttonCanvas.statusTexts[(int)ButtonCanvasStatusType.ERROR].text;
    private static string Label(MapSceneHost h, ButtonCanvasGroup g, int i) => h.buttonCanvas.GetButtonLabel(g, i);
    private static string Overlay(MapSceneHost h) => h.buttonCanvas.overlayText.text;
    private static SceneObjectBehaviour Scene(MapSceneHost h, string name) => h.scenes.First(s => s.displayName == name);
    private static float Height(MapSceneHost h, string name) => h.buildings.First(b => b.gameObject.name == name + " building").transform.localScale.y;
    private static string Icon(SceneObjectBehaviour s) => s.GetComponentInChildren<MeshRenderer>().material.mainTexture.name;
    private static Transform IconOf(SceneObjectBehaviour s) => s.GetComponentInChildren<SceneIconBehaviour>().transform;

    private static void Tap(MapSceneHost h, SceneObjectBehaviour s)
    {
        // The tap goes where the icon appears through the current main camera, so it still hits
        // after the camera has moved.
        Vector3 p = Camera.main.WorldToScreenPoint(IconOf(s).position);
        h.Run($"tap {p.x} {p.y}");
    }

    // Where the centre of the screen meets the ground.
    private static Vector3 Focus(Camera c)
    {
        Ray ray = c.ScreenPointToRay(new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0));
        // The distance along the ray is where its height reaches zero: origin y 150 and direction
        // y -0.5 give 300. It needs a ray that points down.
        return ray.GetPoint(-ray.origin.y / ray.direction.y);
    }

    [Fact]
    public void StartShowsProgress_AndFirstLaunchLoadsTutorial()
    {
        var first = new MapSceneHost();
        // Without the tutorial flag, one short wait requests the tutorial scene and sends a single
        // sceneStart event.
        first.Run("wait 0.1");
        Assert.Equal(new[] { "M0%Scene1" }, SceneManager.requested);
        Assert.StartsWith("sceneStart {scene: M0%Scene1", Analytics.events.Single());

        var host = Launch("Global%Module1End");
        host.Run("press Continue");
        host.Run("wait 1.5");
        Assert.Empty(SceneManager.requested);
        Assert.Equal("Options", Label(host, ButtonCanvasGroup.STATIC, 0));
        Assert.Same(host.mainCamera, Camera.main);
        // Icons and heights follow progress: the finished module's scene offers Re-enter, the next
        // one Enter, and a scene not yet reached is hidden with a flat building; the same building
        // that stands 20 high here is still flat for the first host.
        Assert.Equal("Sprites/Re-enter", Icon(Scene(host, "Fort Santiago")));
        Assert.Equal("Sprites/Enter", Icon(Scene(host, "San Agustin Church")));
        Assert.False(Scene(host, "Manila Cathedral").gameObject.activeSelf);
        Assert.Equal(0, Height(host, "Manila Cathedral"));
        Assert.Equal(12, Height(host, "Fort Santiago"));
        Assert.Equal(20, Height(host, "Ayuntamiento"));
        Assert.Equal(40, Height(host, "Palacio del Gobernador"));
        Assert.Equal(0, Height(first, "Ayuntamiento"));
    }

    [Fact]
    public void ModuleCompleteThenPreEndingLoadsTheEnding()
    {
        var host = Launch(AllModules.Concat(AllMessages.Take(2)).ToArray());
        host.Run("gps 120.9750 14.5893"); // no scene left to play
        Assert.True(host.player.gameObject.activeSelf);
        // With every module done and two messages seen, the third module's completion message
        // opens first; each Continue sets its flag and opens the next overlay, and only the last
        // one requests the ending scene and marks it as playing.
        Assert.StartsWith("Congratulations! You have collected a map piece", Overlay(host));
        host.Run("press Continue");
        Assert.True(host.gameState.GetFlag("Global%Module3EndMessage"));
        Assert.StartsWith("You managed to help everyone", Overlay(host));
        host.Run("press Continue");
        Assert.StartsWith("Prepare yourself", Overlay(host));
        Assert.Empty(SceneManager.requested);
        host.Run("press Continue");
        Assert.Equal(new[] { "M0%Scene2" }, SceneManager.requested);
        Assert.True(host.gameState.GetFlag("Global%PlayingEnding"));
    }

    [Fact]
    public void PlayingEnding_AndGameEndWithCreditsOnce()
    {
        var host = Launch(AllModules.Concat(AllMessages).Append("Global%PlayingEnding").ToArray());
        // A save in the middle of the ending shows a reminder whose Continue reloads the ending
        // scene.
        Assert.StartsWith("You are currently in the middle of an important battle", Overlay(host));
        host.Run("press Continue");
        Assert.Equal(new[] { "M0%Scene2" }, SceneManager.requested);

        host = Launch(AllModules.Concat(AllMessages).Append("Global%GameEnd").ToArray());
        // Once the game has ended, the credits open and EndingPlayed is set at once; closing them
        // leads to the final message, whose Continue sets GameEndMessage and leaves the replay
        // hint in the status line. With EndingPlayed already set, the credits are skipped.
        Assert.StartsWith("Credits", Overlay(host));
        Assert.True(host.gameState.GetFlag("Global%EndingPlayed"));
        host.Run("press Close");
        Assert.StartsWith("Congratulations! You have finished the game!", Overlay(host));
        host.Run("press Continue");
        Assert.Null(Overlay(host));
        Assert.True(host.gameState.GetFlag("Global%GameEndMessage"));
        Assert.Equal("Tap on a marker icon in the map to replay that scene.", Status(host));
        Assert.Empty(SceneManager.requested);

        host = Launch(AllModules.Concat(AllMessages).Append("Global%GameEnd").Append("Global%EndingPlayed").ToArray());
        Assert.StartsWith("Congratulations! You have finished the game!", Overlay(host));
    }

    [Fact]
    public void StatusLineFollowsTheGps()
    {
        var host = Launch();
        // Before any fix the status waits and no error shows; after 11 s the no-signal error
        // appears, and it alternates with the destination question every further 10 s.
        Assert.Equal("Waiting for GPS...", Status(host));
        Assert.Null(Error(host));
        host.Run("wait 11");
        Assert.StartsWith("No GPS signal detected.", Error(host));
        host.Run("wait 10");
        Assert.StartsWith("Already at your desired destination?", Error(host));
        host.Run("wait 10");
        Assert.StartsWith("No GPS signal detected.", Error(host));
        // A fix west of the walls clears the error and asks the player to enter the area; a fix
        // inside names the next scene.
        host.Run("gps 120.9600 14.5900");
        Assert.Null(Error(host));
        Assert.Equal("Please enter the Intramuros area to play this game.", Status(host));
        host.Run("gps 120.9707 14.5935");
        Assert.Equal("Next destination: Fort Santiago", Status(host));
    }

    [Fact]
    public void PlayerFollowsFixInsideTheWalls_CameraCentresOnce()
    {
        var host = Launch();
        host.Run("gps 120.9707 14.5935");
        host.Run("heading 90");
        // Three seconds let the player reach the fix and turn to the 90 degree heading, and the
        // camera centres on that first fix.
        host.Run("wait 3");
        Vector3 target = host.map.GetPositionInMap(120.9707, 14.5935);
        Assert.True(host.player.gameObject.activeSelf);
        Assert.True(Vector3.Distance(target, host.player.transform.position) < 1);
        Assert.Equal(90, host.player.transform.rotation.eulerAngles.y, 0);
        Vector3 focus = Focus(host.mainCamera);
        Assert.True(Vector3.Distance(target, focus) < 1);

        host.Run("gps 120.9730 14.5920");
        host.Run("wait 3");
        // A second fix moves the player but not the camera's focus, so the centring happens only
        // once.
        Assert.Equal(focus.x, Focus(host.mainCamera).x, 1);
        Vector3 inside = host.player.transform.position;

        host.Run("gps 120.9600 14.5900");
        host.Run("wait 3");
        // A fix outside the walls hides the player and the Follow player button, and the player
        // keeps its last position inside.
        Assert.False(host.player.gameObject.activeSelf);
        Assert.Null(Label(host, ButtonCanvasGroup.STATIC, 1));
        Assert.Equal(inside, host.player.transform.position);
    }

    [Fact]
    public void FollowPlayerTurnsByDrag_ResetHeading_TopView()
    {
        var host = Launch();
        host.Run("gps 120.9707 14.5935");
        host.Run("press Follow player");
        Assert.Equal("PlayerCamera", Camera.main.gameObject.name);
        Assert.Equal("Top view", Label(host, ButtonCanvasGroup.STATIC, 1));
        // A 200-pixel drag to the right turns the player left, to between 340 and 358 degrees, and
        // offers Reset heading.
        host.Run("drag 300 900 500 900");
        Assert.Equal("Reset heading", Label(host, ButtonCanvasGroup.STATIC, 2));
        Assert.InRange(host.player.transform.rotation.eulerAngles.y, 340, 358);
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(40, 0) } }; // no time since the last
        // Frames are run directly so that the zero-time move lands in a frame of its own; the
        // heading must stay in the same range afterwards.
        Host.Frame(0.05f);
        Input.touches = new Touch[0];
        Host.Frame(0.05f);
        Assert.InRange(host.player.transform.rotation.eulerAngles.y, 340, 358);
        host.Run("press Reset heading");
        host.Run("wait 1");
        Assert.Null(Label(host, ButtonCanvasGroup.STATIC, 2));
        // The modulo folds a heading just under 360 onto zero: 359.7 % 359.5 = 0.2, which rounds
        // to 0.
        Assert.Equal(0, host.player.transform.rotation.eulerAngles.y % 359.5f, 0);
        host.Run("press Top view");
        Assert.Same(host.mainCamera, Camera.main);
        Assert.Equal("Follow player", Label(host, ButtonCanvasGroup.STATIC, 1));

        host.Run("press Follow player");
        // Leaving the walls while following switches back to the top-view camera.
        host.Run("gps 120.9600 14.5900");
        Assert.Same(host.mainCamera, Camera.main);
    }

    [Fact]
    public void CameraGesturesKeepToTheirRanges()
    {
        var host = Launch();
        Transform camera = host.mainCamera.transform;
        var walls = GameObject.Find("IntramurosBoundary").GetComponent<BoundaryBehaviour>().vertices;
        Vector3 start = camera.position;
        // Moving a finger 100 pixels up the screen moves the camera towards -z; a huge drag stops
        // where the screen's centre still falls inside the walls.
        host.Run("drag 540 900 540 1000");
        Assert.True(camera.position.z < start.z);
        host.Run("drag 540 960 540 -30000");
        Vector3 focus = Focus(host.mainCamera);
        Assert.True(GeomUtils.IsPointInsidePolygon(focus.x, focus.z, walls));

        // Two fingers 200 pixels apart moving towards each other raise the camera to 150; moving
        // apart lowers it again.
        host.Run("drag2 440 960 640 960 80 0 -80 0");
        Assert.Equal(150, camera.position.y, 1);
        for (int i = 0; i < 3; i++) host.Run("drag2 440 960 640 960 -80 0 80 0");
        Assert.InRange(camera.position.y, 90, 120);

        // Opposite vertical moves turn the camera's yaw, moves in the same direction change its
        // pitch, and fifteen repeats of each push pitch and height to the ends of their ranges.
        host.Run("drag2 440 960 640 960 0 -100 0 100");
        Assert.InRange(camera.rotation.eulerAngles.y, 10, 90);
        for (int i = 0; i < 15; i++) host.Run("drag2 440 960 640 960 0 -30 0 -30");
        Assert.InRange(camera.rotation.eulerAngles.x, 80, 90);
        for (int i = 0; i < 15; i++) host.Run("drag2 440 960 640 960 0 30 0 30");
        Assert.InRange(camera.rotation.eulerAngles.x, 40, 50);
        for (int i = 0; i < 15; i++) host.Run("drag2 440 960 640 960 -80 0 80 0");
        Assert.InRange(camera.position.y, 50, 60);

        // With the Options overlay open, neither gesture moves the camera.
        host.Run("press Options");
        Vector3 before = camera.position;
        host.Run("drag 540 900 540 1000");
        host.Run("drag2 440 960 640 960 -80 0 80 0");
        Assert.Equal(before, camera.position);
    }

    [Fact]
    public void ChoosingASceneAwayFromItWarnsThenLoads()
    {
        var host = Launch();
        host.Run("gps 120.9750 14.5893");
        host.Run("wait 5");
        SceneObjectBehaviour church = Scene(host, "San Agustin Church");
        // A tap on the church offers Enter in the dynamic group; a one-finger drag or a two-finger
        // gesture closes it again.
        Tap(host, church);
        Assert.Equal("Enter San Agustin Church", Label(host, ButtonCanvasGroup.DYNAMIC, 0));
        host.Run("drag 540 900 540 950");
        Assert.Null(Label(host, ButtonCanvasGroup.DYNAMIC, 0));
        Tap(host, church);
        host.Run("drag2 440 960 640 960 0 -20 0 20");
        Assert.Null(Label(host, ButtonCanvasGroup.DYNAMIC, 0));

        Tap(host, church);
        host.Run("press Enter San Agustin Church");
        // Entering from a distance warns first: Don't Proceed closes the warning without loading,
        // and Proceed loads the scene with GPSValid false, which the analytics event records.
        Assert.StartsWith("Warning!", Overlay(host));
        host.Run("press Don't Proceed");
        Assert.Null(Overlay(host));
        Assert.Empty(SceneManager.requested);
        host.Run("press Enter San Agustin Church");
        host.Run("press Proceed");
        Assert.Equal(new[] { "M2%Scene1" }, SceneManager.requested);
        Assert.False(host.gameState.GetFlag("Global%GPSValid"));
        Assert.StartsWith("sceneEnter {scene: M2%Scene1", Analytics.events.Single());
        Assert.EndsWith("gpsValid: False}", Analytics.events.Single());
    }

    [Fact]
    public void ArrivingAtASceneOffersEnterByThePlayer()
    {
        var host = Launch();
        // This fix is close enough to the church for the Enter button and hint to appear without a
        // tap; moving away removes the button.
        host.Run("gps 120.9752 14.5889");
        host.Run("wait 5");
        Assert.Equal("Enter San Agustin Church", Label(host, ButtonCanvasGroup.DYNAMIC, 0));
        Assert.Equal("Tap \"Enter San Agustin Church\" to play.", Status(host));
        host.Run("gps 120.9707 14.5935");
        host.Run("wait 5");
        Assert.Null(Label(host, ButtonCanvasGroup.DYNAMIC, 0));

        host.Run("gps 120.9752 14.5889");
        host.Run("wait 5");
        host.Run("press Enter San Agustin Church");
        Assert.Equal(new[] { "M2%Scene1" }, SceneManager.requested);
        // Entering from the spot itself sets GPSValid true.
        Assert.True(host.gameState.GetFlag("Global%GPSValid"));
        Assert.EndsWith("gpsValid: True}", Analytics.events.Single());
    }

    [Fact]
    public void NearestSceneToPlaySpins_MarkersFaceTheCamera()
    {
        var host = Launch("Global%Module1End");
        host.Run("press Continue");
        host.Run("gps 120.9747 14.5870");
        host.Run("wait 1");
        // Only the icon of the nearest scene still to play spins; the others keep a zero yaw.
        Assert.NotEqual(0, IconOf(Scene(host, "Puerta Real")).localEulerAngles.y);
        Assert.Equal(0, IconOf(Scene(host, "San Agustin Church")).localEulerAngles.y);
        Assert.Equal(0, IconOf(Scene(host, "Fort Santiago")).localEulerAngles.y);

        host.Run("drag2 440 960 640 960 0 -100 0 100");
        float cameraHeading = Camera.main.transform.rotation.eulerAngles.y;
        Assert.NotEqual(0, cameraHeading);
        // After the camera turns, each active marker's world yaw matches the camera's to within
        // one degree.
        foreach (SceneMarkerBehaviour marker in host.scenes.Where(s => s.gameObject.activeSelf).Select(s => s.GetComponentInChildren<SceneMarkerBehaviour>()))
            Assert.Equal(cameraHeading, marker.transform.rotation.eulerAngles.y, 1);
    }

    // A UI click, as the event system makes it in its update after the map's.
    private class ClickBehaviour : MonoBehaviour
    {
        public string label;

        private void Update()
        {
            // Clearing the label makes this a single click, since a null label matches no button
            // in later frames.
            GameObject.Find("ButtonCanvas").GetComponent<ButtonCanvasBehaviour>().Press(label);
            label = null;
        }
    }

    [Fact]
    public void OptionsCloses_AndReplaysTheEndingOnceTheGameHasEnded()
    {
        var host = Launch();
        // The click goes through a behaviour's Update instead of the press command, and before the
        // game has ended Options offers only Close.
        new GameObject("Click").AddComponent<ClickBehaviour>().label = "Options";
        host.Run("wait 0.1");
        Assert.Equal(new[] { "Close" }, host.buttonCanvas.overlayButtons);
        host.Run("press Close");
        Assert.False(host.buttonCanvas.overlayShowing);

        // With every end flag and message set, no overlay opens at launch, and Options adds Replay
        // ending, which requests the ending scene.
        host = Launch(AllModules.Concat(AllMessages).Concat(new[] { "Global%GameEnd", "Global%EndingPlayed", "Global%GameEndMessage" }).ToArray());
        host.Run("press Options");
        host.Run("press Replay ending");
        Assert.Equal(new[] { "M0%Scene2" }, SceneManager.requested);
    }
}
