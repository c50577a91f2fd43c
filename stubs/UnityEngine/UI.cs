// Stands in for Unity's UI package API (UnityEngine.UI and UnityEngine.EventSystems): plain holders for images, sliders and pointer events.
namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Slider : Behaviour {
        /// <summary>
        /// The value is a plain field with no clamping here, unlike Unity's Slider, which keeps it
        /// between minValue and maxValue.
        /// </summary>
        public float value;
        public RectTransform handleRect;
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData { }

    public interface IPointerDownHandler {
        void OnPointerDown(PointerEventData eventData);
    }
}
