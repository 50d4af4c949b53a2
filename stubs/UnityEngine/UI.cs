// Stand-in for Unity's UI (UnityEngine.UI: Graphic, Text, Image, Selectable, Button, Slider, Dropdown,
// InputField; UnityEngine.Canvas; UnityEngine.Events.UnityEvent/UnityAction): components that keep their
// state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { mListeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in mListeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        // Size the rect to the sprite's pixel size (one canvas unit a pixel).
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        float mValue;

        public float value
        {
            get { return mValue; }
            // Always clamped to 0..1 and raises no event; Unity clamps to minValue..maxValue and
            // invokes onValueChanged.
            set { mValue = System.Math.Clamp(value, 0f, 1f); }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text) { this.text = text; }
            /// <summary>
            /// The image is dropped in this stub; Unity's OptionData keeps it.
            /// </summary>
            public OptionData(string text, Sprite image) { this.text = text; }
        }

        int mValue;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        // Index of the chosen option, kept inside the option list.
        public int value
        {
            get { return mValue; }
            set
            {
                // Setting raises no event here; Unity's Dropdown invokes onValueChanged.
                if (options.Count > 0)
                    mValue = System.Math.Clamp(value, 0, options.Count - 1);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            mValue = 0;
        }

        public void AddOptions(List<OptionData> newOptions) { options.AddRange(newOptions); }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
