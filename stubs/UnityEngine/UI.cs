// Plain stand-in for Unity's UI: graphics with a color, text, images, scroll views and buttons.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// ScrollRect.content here is always the scroll view's first child, whereas in Unity it is an
    /// assigned reference.
    /// </summary>
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 normalizedPosition;
        public RectTransform content { get { return transform.childCount > 0 ? (RectTransform)transform.GetChild(0) : null; } }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            public void RemoveAllListeners() { listeners.Clear(); }
            public void Invoke()
            {
                foreach (Action a in listeners.ToArray()) a();
            }
        }

        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
