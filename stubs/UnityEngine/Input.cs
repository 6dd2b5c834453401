// Stand-in for Unity's input devices: the touch screen, the GPS and the compass, all fed by the host.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        // The fingers on the screen this frame; set by the host.
        public static Touch[] touches = new Touch[0];
        public static LocationService location = new LocationService();
        public static Compass compass = new Compass();

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        // On a phone the mouse follows the first finger.
        public static Vector3 mousePosition => touches.Length > 0 ? (Vector3)touches[0].position : Vector3.zero;
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude;
    }

    public class LocationService
    {
        private bool started, hasFix;

        public LocationInfo lastData { get; private set; }

        public LocationServiceStatus status =>
            !started ? LocationServiceStatus.Stopped : hasFix ? LocationServiceStatus.Running : LocationServiceStatus.Initializing;

        public void Start() => started = true;

        // The device gets a fix; called by the host.
        public void Fix(float latitude, float longitude)
        {
            lastData = new LocationInfo { latitude = latitude, longitude = longitude };
            hasFix = true;
        }
    }

    public class Compass
    {
        public bool enabled;
        // Degrees from true north; set by the host.
        public float trueHeading;
    }
}
