// Stand-in for Unity's Time, Random, Debug, Application, Screen, Camera, the inspector attributes,
// RequireComponent, HideFlags and SystemLanguage.
using System;
using System.IO;

namespace UnityEngine
{
    // Fixed frames of 1/60 s; deltaTime follows timeScale.
    public static class Time
    {
        internal static float sDeltaTime = 1f / 60;

        public static float timeScale { get; set; } = 1;
        public static float deltaTime => sDeltaTime;
    }

    public static class Random
    {
        static System.Random sRandom = new System.Random();

        public static void InitState(int seed) { sRandom = new System.Random(seed); }

        // max exclusive
        public static int Range(int min, int max) => max > min ? sRandom.Next(min, max) : min;

        public static float Range(float min, float max) => min + (float)sRandom.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { LogError(exception); }
    }

    public enum SystemLanguage { Chinese, English, ChineseSimplified, ChineseTraditional }

    public static class Application
    {
        public static bool isMobilePlatform => false;

        // Settable here so a host can try another language.
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        // GAME_DATA_DIR if set, else ~/.local/share/ballgame; created when asked for.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "ballgame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
    }

    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }

    // Orthographic only. Screen (0,0) is bottom-left; a screen or viewport point's z is the distance in front.
    public class Camera : Behaviour
    {
        public float orthographicSize = 6.4f;
        public float nearClipPlane = 0.3f;

        // The first enabled camera on a live active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Host.AllObjects)
                {
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled && g.activeInHierarchy)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        Vector3 HalfView => new Vector3(orthographicSize * Screen.width / Screen.height, orthographicSize, 1);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 h = HalfView;
            return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * h.x, (v.y * 2 - 1) * h.y, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 h = HalfView;
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3((l.x / h.x + 1) / 2 * Screen.width, (l.y / h.y + 1) / 2 * Screen.height, l.z);
        }

        // From the near plane at the point, along the camera's forward.
        public Ray ScreenPointToRay(Vector3 p) =>
            new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    // AddComponent adds the required component first when the object lacks it.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type mType;

        public RequireComponent(Type requiredComponent) { mType = requiredComponent; }
    }

    [Flags]
    public enum HideFlags { None, HideAndDontSave }
}
