// Stand-in of the Unity engine's UI packages (not the packages themselves): uGUI, its events,
// TextMeshPro and Cinemachine, as far as the game's scripts use them. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        // The canvases here are screen-space overlays, so the screen point is taken from the rect's position.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerMoveHandler : IEventSystemHandler
    {
        void OnPointerMove(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public InputButton button;
        public GameObject pointerDrag;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override string Describe() => $"image {sprite?.name ?? "none"} {color}";
    }

    [RequireComponent(typeof(RectTransform))]
    public class Text : Behaviour
    {
        public string text = "";

        internal override string Describe() => $"text \"{text}\"";
    }

    [RequireComponent(typeof(RectTransform))]
    public class Button : Behaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }

        internal override string Describe() => interactable ? null : "button disabled";
    }
}

namespace TMPro
{
    using UnityEngine;

    [RequireComponent(typeof(RectTransform))]
    public class TMP_Text : Behaviour
    {
        public string text = "";

        internal override string Describe() => $"text \"{text.Replace("\n", "\\n")}\"";
    }

    public class TextMeshProUGUI : TMP_Text { }

    [RequireComponent(typeof(RectTransform))]
    public class TMP_InputField : Behaviour
    {
        public string text = "";

        internal override string Describe() => $"input \"{text}\"";
    }

    [RequireComponent(typeof(RectTransform))]
    public class TMP_Dropdown : Behaviour
    {
        public int value;

        internal override string Describe() => $"value {value}";
    }
}

namespace Unity.Cinemachine
{
    using UnityEngine;

    public class CinemachineCamera : Behaviour
    {
        public Transform Follow;
        public Transform LookAt;

        internal override string Describe() => "follows " + (Follow == null ? "nothing" : Follow.name);
    }
}
