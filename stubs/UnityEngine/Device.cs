// Stand-in for the game engine's view of the device: screen, camera, system settings, saved
// preferences, the Android bridge, sign-in and haptics. What a device would do is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 440f;
        public static ScreenOrientation orientation;
        public static int sleepTimeout;
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        LandscapeLeft
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => Engine.Objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // An orthographic camera: the screen's height spans twice the orthographic size.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var unit = 2f * orthographicSize / Screen.height;
            return new Vector3(transform.position.x + (p.x - Screen.width / 2f) * unit, transform.position.y + (p.y - Screen.height / 2f) * unit, transform.position.z + p.z);
        }
    }

    public enum SystemLanguage
    {
        Arabic, Chinese, ChineseSimplified, ChineseTraditional, Danish, English, Finnish, French, German, Greek,
        Indonesian, Italian, Japanese, Korean, Norwegian, Portuguese, Russian, Spanish, Swedish, Thai, Turkish,
        Vietnamese, Unknown
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer,
        OSXPlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Console.WriteLine("open URL: " + url);
    }

    /// <summary>Kept in memory; Save writes them to the file named by UseFile, if any.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string file;

        /// <summary>For the host: reads the preferences back from the file and saves there from now on.</summary>
        public static void UseFile(string path)
        {
            file = path;
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path).Where(l => l.Contains('=')))
                {
                    values[line.Split('=')[0]] = int.Parse(line.Split('=')[1]);
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteAll() => values.Clear();

        public static void Save()
        {
            if (file != null)
            {
                File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("log: " + message);
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("vibrate");
    }

    /// <summary>The Android bridge: prints each call and answers the default value.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string _name;

        public AndroidJavaObject(string name) => _name = name;

        public T GetStatic<T>(string field) => Answer<T>(field);
        public T Call<T>(string method, params object[] args) => Answer<T>(method + "(" + string.Join(", ", args) + ")");
        public T CallStatic<T>(string method, params object[] args) => Call<T>(method, args);

        T Answer<T>(string what)
        {
            Console.WriteLine("android: " + _name + "." + what);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(_name + "." + what) : default;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>Sign-in stand-in: there is no platform to sign in to, so it always answers false.</summary>
    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();
    }

    public class LocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            Console.WriteLine("sign-in: tried, not signed in");
            callback(false);
        }
    }

    /// <summary>Loads text assets from the Resources folder beside the program.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object =>
            (T)(Object)new TextAsset { name = path, text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) };
    }

    public class TextAsset : Object
    {
        public string text;
    }
}
