// Stand-in for Unity's UI, events and TextMeshPro (UnityEngine.UI, UnityEngine.Events, TMPro): the
// elements hold what the game's scripts write to them; layout and drawing do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class VerticalLayoutGroup : Behaviour
    {
        public void CalculateLayoutInputVertical()
        {
        }
    }

    public class ContentSizeFitter : Behaviour
    {
        public void SetLayoutVertical()
        {
        }
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
                call();
        }
    }
}

// Imported by the game's scripts and nothing in them used: a namespace exists across assemblies only
// with a type in it.
namespace UnityEngine.EventSystems
{
    internal class Placeholder
    {
    }
}

namespace UnityEngine.Playables
{
    internal class Placeholder
    {
    }
}

namespace TMPro
{
    public enum FontStyles
    {
        Normal,
        Strikethrough
    }

    public class TextMeshProUGUI : Behaviour
    {
        public string text;
        public Color color;
        public FontStyles fontStyle;
        public float fontSize;
        public RectTransform rectTransform => transform as RectTransform;
    }
}
