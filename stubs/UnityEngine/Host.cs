// Stand-in for the Unity player's frame loop, time, screen and log; Host is what the program that runs the scene calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        // One frame: Start once before a behaviour's first Update, then Update, LateUpdate and the trigger messages.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = GameObject.all.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && Runs(b)) Send(b, "Update");
            foreach (MonoBehaviour b in behaviours)
                if (b.started && Runs(b)) Send(b, "LateUpdate");
            Physics.SendTriggerMessages();
        }

        // Clears the scene, the devices and what was recorded, for a new run.
        public static void Reset()
        {
            GameObject.all.Clear();
            Physics.overlapping.Clear();
            Input.touches = new Touch[0];
            Input.location = new LocationService();
            Input.compass = new Compass();
            Time.time = 0;
            Debug.log.Clear();
            Analytics.Analytics.events.Clear();
            SceneManagement.SceneManager.requested.Clear();
            EventSystems.EventSystem.current = null;
        }

        private static bool Runs(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        // Calls the named message on the behaviour, public or not; an exception is logged and the frame goes on.
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.log.Add("Exception: " + e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        // Every line logged, exceptions too; the host reads it.
        public static readonly List<string> log = new List<string>();

        public static void Log(object message) => log.Add(message?.ToString());
    }
}
