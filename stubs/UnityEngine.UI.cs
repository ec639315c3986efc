// Stand-in for Unity's UI (UnityEngine.UI and UnityEngine.Events): Text, Image, Button,
// ScrollRect and UnityEvent. Nothing is drawn: a text's preferred size is counted from its
// characters, and CrossFadeAlpha runs on the canvas alpha that CanvasRenderer.GetAlpha reads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasRenderer
    {
        private readonly UI.Graphic m_graphic;

        internal CanvasRenderer(UI.Graphic graphic)
        {
            m_graphic = graphic;
        }

        public float GetAlpha() => m_graphic.CanvasAlpha();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_listeners.Add(call);
        public void RemoveAllListeners() => m_listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in m_listeners.ToList()) listener();
        }

        internal UnityEvent Copy()
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy.m_listeners = new List<UnityAction>(m_listeners);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        private float m_fromAlpha = 1f, m_toAlpha = 1f, m_fadeDuration;
        private double m_fadeStart;

        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        public CanvasRenderer canvasRenderer => new CanvasRenderer(this);

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            m_fromAlpha = CanvasAlpha();
            m_toAlpha = alpha;
            m_fadeStart = Host.time;
            m_fadeDuration = duration;
        }

        internal float CanvasAlpha() => m_fadeDuration <= 0 ? m_toAlpha : Mathf.Lerp(m_fromAlpha, m_toAlpha, (float)((Host.time - m_fadeStart) / m_fadeDuration));
    }

    public class Image : Graphic
    {
    }

    /// <summary>
    /// Each character is half the font size (14) wide and a line is the font size high; a line
    /// wider than the rect's width, when it has one, wraps.
    /// </summary>
    public class Text : Graphic
    {
        private const int FontSize = 14;

        public string text { get; set; } = string.Empty;

        public float preferredWidth => Lines().Max(line => line.Length) * FontSize * 0.5f;

        public float preferredHeight
        {
            get
            {
                float width = rectTransform.sizeDelta.x;
                return Lines().Sum(line => width > 0 ? Math.Max(1, (int)Math.Ceiling(line.Length * FontSize * 0.5f / width)) : 1) * FontSize;
            }
        }

        private string[] Lines() => (text ?? string.Empty).Split('\n');
    }

    [RequireComponent(typeof(RectTransform))]
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public bool interactable { get; set; } = true;
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public bool inertia { get; set; } = true;
        public Vector2 velocity { get; set; }
    }
}
