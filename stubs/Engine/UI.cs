// Stand-in for Unity's UI controls: the state the game reads and writes, and button listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) { listeners.Add(call); }

        /// <summary>A listener that throws is reported and the rest still run, as in Unity.</summary>
        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
            {
                try { listener(); }
                catch (Exception ex) { Host.Report(ex); }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(0.196f, 0.196f, 0.196f);
        public int fontSize { get; set; } = 14;
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
        /// <summary>
        /// New buttons start with every colour at zero (clear black) here, whereas Unity's Button
        /// starts from ColorBlock.defaultColorBlock, whose normal colour is white.
        /// </summary>
        public ColorBlock colors { get; set; }
    }

    public class Slider : Behaviour
    {
        public float value { get; set; }
    }

    public class Toggle : Behaviour
    {
        public bool isOn { get; set; }
        public bool interactable { get; set; } = true;
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class ScrollRect : Behaviour { }

    public class Scrollbar : Behaviour
    {
        public float value { get; set; } = 1;
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class VerticalLayoutGroup : Behaviour
    {
        public float spacing { get; set; }
    }
}
