// Stand-in for the engine's runtime services (UnityEngine): time, input, scene loading,
// application calls, logging, WWW and PlayerPrefs.
//
// Settings: WWW_ROOT names the folder that http addresses are read from (http://host/path reads
// WWW_ROOT/host/path); PLAYERPREFS_PATH names the file that PlayerPrefs keeps its values in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;
        internal static bool inFixedStep;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }

        /// <summary>The frame's time, scaled by timeScale; in FixedUpdate, the fixed step.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly Dictionary<string, int> held = new Dictionary<string, int>();

        /// <summary>Host: holds a key from the next frame on ("w", "space", "escape").</summary>
        public static void Hold(string key)
        {
            if (!held.ContainsKey(key))
            {
                held[key] = Engine.frameCount + 1;
            }
        }

        /// <summary>Host: lets go of a key.</summary>
        public static void Release(string key)
        {
            held.Remove(key);
        }

        public static bool GetKey(string name)
        {
            return held.ContainsKey(name);
        }

        /// <summary>True only in the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return held.TryGetValue(key.ToString().ToLowerInvariant(), out frame) && frame == Engine.frameCount;
        }
    }

    public class AsyncOperation
    {
        internal int doneFrame;

        public bool isDone { get { return Engine.frameCount >= doneFrame; } }
    }

    public static class Application
    {
        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene.</summary>
        public static void LoadLevel(string name)
        {
            Engine.LoadScene(name, false);
        }

        /// <summary>Builds the scene beside the others; the operation is done a frame later.</summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            Engine.LoadScene(name, true);
            return new AsyncOperation { doneFrame = Engine.frameCount + 1 };
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("Quit");
            Engine.quitRequested = true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    /// <summary>Reads http addresses from the folder that WWW_ROOT names, and is done at once.</summary>
    public class WWW : IDisposable
    {
        public string text { get; private set; }
        public Texture texture { get; private set; }

        public WWW(string url)
        {
            text = string.Empty;
            Uri uri;
            string root = Environment.GetEnvironmentVariable("WWW_ROOT");
            if (root != null && Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                string path = Path.Combine(root, uri.Host, uri.AbsolutePath.TrimStart('/'));
                if (File.Exists(path))
                {
                    text = File.ReadAllText(path);
                    texture = new Texture { name = Path.GetFileName(path) };
                }
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Keeps its values in the file that PLAYERPREFS_PATH names, or in the user's local
    /// application data folder.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;

        static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "playerprefs.txt");
            }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
