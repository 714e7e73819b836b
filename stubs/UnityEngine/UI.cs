// Stand-in for UnityEngine.UI Graphic, Image, Text, Button, Toggle, ScrollRect and GridLayoutGroup (Unity engine): plain state holders, nothing drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Graphic() { color = Color.white; raycastTarget = true; }

        public Color color { get; set; }
        public bool raycastTarget { get; set; }
    }

    public class Image : Graphic
    {
        public Image() { fillAmount = 1f; }

        public Sprite sprite { get; set; }
        public float fillAmount { get; set; }

        // Nothing is drawn, so the size is left as it is.
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public Text() { text = ""; fontSize = 14; }

        public string text { get; set; }
        public int fontSize { get; set; }
    }

    // A click is made by the console player calling onClick.Invoke().
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public Button() { onClick = new ButtonClickedEvent(); }

        public ButtonClickedEvent onClick { get; set; }
    }

    public class Toggle : Behaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public Toggle() { onValueChanged = new ToggleEvent(); }

        public ToggleEvent onValueChanged { get; set; }

        // Setting a new value calls onValueChanged with it, as Unity does.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (onValueChanged != null) onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
    }

    public class GridLayoutGroup : Behaviour
    {
        public GridLayoutGroup() { cellSize = new Vector2(100f, 100f); spacing = Vector2.zero; }

        public Vector2 cellSize { get; set; }
        public Vector2 spacing { get; set; }
    }
}
