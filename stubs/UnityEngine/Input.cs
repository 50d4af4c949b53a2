// Stand-in for Unity's Input (fed by Host's input device: mouse, virtual buttons and keys, no touches)
// and for EventSystem.current, which has no UI ray casting here.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly bool[] sHeld = new bool[3], sDown = new bool[3], sUp = new bool[3];
        static HashSet<string> sHeldButtons = new HashSet<string>(), sUpButtons = new HashSet<string>();

        public static Vector3 mousePosition => Host.mousePosition;
        public static int touchCount => 0;

        public static Touch GetTouch(int index) => default;

        public static bool GetMouseButtonDown(int button) => sDown[button];
        public static bool GetMouseButtonUp(int button) => sUp[button];

        public static bool GetButton(string buttonName) => sHeldButtons.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => sUpButtons.Contains(buttonName);

        // A key is the virtual button of the same name ("Escape").
        public static bool GetKeyUp(KeyCode key) => GetButtonUp(key.ToString());

        // Turns the device state into this frame's held state and press/release edges.
        internal static void BeginFrame()
        {
            for (int i = 0; i < sHeld.Length; ++i)
            {
                sDown[i] = Host.sMouse[i] && !sHeld[i];
                sUp[i] = !Host.sMouse[i] && sHeld[i];
                sHeld[i] = Host.sMouse[i];
            }
            sUpButtons = new HashSet<string>(sHeldButtons);
            sUpButtons.ExceptWith(Host.sButtons);
            sHeldButtons = new HashSet<string>(Host.sButtons);
        }

        internal static void Clear()
        {
            BeginFrame();
            BeginFrame();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
