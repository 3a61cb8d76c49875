// Stand-in for the Unity engine: the UI, events, pointer interfaces and the TextMesh Pro types
// that the scripts use. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            world.z = rect.position.z;
            localPoint = rect.InverseTransformPoint(world);
            // This always reports success, while Unity returns false when the screen point's ray
            // misses the rectangle's plane.
            return true;
        }
    }

    public sealed class Font : Object
    {
    }

    [Serializable]
    public sealed class AnimationCurve
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }

        internal UnityEvent Copy()
        {
            var copy = new UnityEvent();
            copy.calls.AddRange(calls);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public sealed class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial360
        }

        public enum Origin360
        {
            Bottom,
            Right,
            Top,
            Left
        }

        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public int fillOrigin;
        public bool fillClockwise = true;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public sealed class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public sealed class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public sealed class Slider : Selectable
    {
        [SerializeField] float m_Value;

        public float minValue;
        public float maxValue = 1f;

        public float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp(value, minValue, maxValue);
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public sealed class TextMeshProUGUI : TMP_Text
    {
    }

    public sealed class TextMeshPro : TMP_Text
    {
    }

    public sealed class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        /// <summary>
        /// A plain field here, so no change event fires, while assigning TMP_Dropdown.value
        /// refreshes the shown option and raises onValueChanged.
        /// </summary>
        public int value;
    }

    public sealed class TMP_FontAsset : UnityEngine.ScriptableObject
    {
    }

    public abstract class TMP_InputValidator : UnityEngine.ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
