// Stand-in for Unity's services: the UI event system, UI text, analytics and scene loading; each records what it is asked.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        // The UI element a finger is on; the host's touches are on the map.
        public GameObject currentSelectedGameObject;

        public EventSystem()
        {
            current = this;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text
    {
        public string text;
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Each event sent, as "name {key: value, ...}".
        public static readonly List<string> events = new List<string>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            events.Add(customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}");
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scenes asked for, in order.
        public static readonly List<string> requested = new List<string>();

        public static void LoadScene(string sceneName) => requested.Add(sceneName);
    }
}
