/*
 * Stand-in for the Unity engine (UnityEngine): time, input, saved preferences, random numbers,
 * the console, the application, and Engine, the frame loop through which a host starts the
 * scene, feeds taps and lets time pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled seconds of the last frame and since the start; timeScale 0 pauses both.</summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale = 1f;
    }

    public static class Input
    {
        internal static bool tapPending, tapThisFrame;
        public static bool GetMouseButtonDown(int button) => button == 0 && tapThisFrame;
    }

    /// <summary>Kept in memory for the whole run, across scene loads.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static string identifier = "com.example.bottleshooter";
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    /// <summary>The engine's loop, run by the host one frame at a time.</summary>
    public static class Engine
    {
        /// <summary>Unscaled seconds of one frame.</summary>
        public const float FrameStep = 0.02f;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static Action<int> buildScene;
        internal static int frameCount;

        /// <summary>Starts a new run: clears the time and the saved preferences, then loads scene 0,
        /// which this time destroys every object, kept ones too; LoadScene builds through buildScene.</summary>
        public static void Boot(Action<int> buildScene)
        {
            foreach (GameObject g in GameObject.all)
            {
                g.keptOnLoad = false;
            }
            behaviours.Clear();
            pendingDestroy.Clear();
            PlayerPrefs.values.Clear();
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.tapPending = false;
            Engine.buildScene = buildScene;
            SceneManager.LoadScene(0);
        }

        /// <summary>A tap that GetMouseButtonDown(0) reports during the next frame.</summary>
        public static void Tap() => Input.tapPending = true;

        /// <summary>Runs frames of FrameStep until the given unscaled seconds have passed.</summary>
        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameStep); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>One frame: Start where due, Update, then invokes and coroutines, then destruction.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.tapThisFrame = Input.tapPending;
            Input.tapPending = false;
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] running = behaviours.ToArray();
            foreach (MonoBehaviour b in running.Where(Running))
            {
                if (!b.started)
                {
                    b.started = true;
                    b.Call("Start");
                }
            }
            foreach (MonoBehaviour b in running.Where(b => b.started && Running(b)))
            {
                b.Call("Update");
            }
            foreach (MonoBehaviour b in running.Where(b => !b.destroyed))
            {
                b.RunScheduled();
            }
            Input.tapThisFrame = false;
            foreach (Object o in pendingDestroy.ToArray())
            {
                if (o is GameObject g) g.DestroyNow();
                else if (o is Component c && !c.destroyed) c.gameObject.Remove(c);
            }
            pendingDestroy.Clear();
        }

        static bool Running(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
    }
}
