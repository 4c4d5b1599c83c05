// A stand-in for Unity's UI, events, event system and TextMeshPro, written for this project; it is
// not Unity.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
                call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; private set; } = new UnityEvent();

        // A copy starts with no listeners of its own.
        internal override Component Copy()
        {
            Button b = (Button)base.Copy();
            b.onClick = new UnityEvent();
            return b;
        }
    }

    public class Slider : MonoBehaviour
    {
        float current;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        /// <summary>A change raises onValueChanged, as in Unity.</summary>
        public float value
        {
            get => current;
            // No minimum or maximum is kept, so any value is stored as given, unlike Unity's
            // Slider, which clamps to its range and rounds when set to whole numbers.
            set
            {
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>
        /// Lists the active UI objects under this canvas whose rectangle holds the pointer: the centre
        /// adds up the local positions up to the canvas, the size is the sizeDelta.
        /// </summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            RectTransform canvas = GetComponent<RectTransform>();
            float x = eventData.position.x / Screen.width * canvas.sizeDelta.x - canvas.sizeDelta.x / 2;
            float y = eventData.position.y / Screen.height * canvas.sizeDelta.y - canvas.sizeDelta.y / 2;
            foreach (RectTransform r in GetComponentsInChildren<RectTransform>().Where(r => r != canvas))
            {
                Vector3 centre = Vector3.zero;
                for (Transform t = r; t != canvas; t = t.parent)
                    centre += t.localPosition;
                if (Mathf.Abs(x - centre.x) <= r.sizeDelta.x / 2 && Mathf.Abs(y - centre.y) <= r.sizeDelta.y / 2)
                    resultAppendList.Add(new RaycastResult { gameObject = r.gameObject });
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void Awake()
        {
            current = this;
        }
    }

    public class PointerEventData
    {
        public Vector2 position;

        /// <summary>
        /// The event system argument is ignored, and position starts at zero until a caller sets
        /// it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
