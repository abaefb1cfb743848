// Stand-in for UnityEngine.UI: Text, Image, Button, Slider, ScrollRect and SpriteState, holding the
// state that the scripts set; ScrollRect moves its content by drags and returns it to zero when the
// drag ends.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3,
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4,
        }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool fillClockwise { get; set; } = true;

        /// <summary>Sizes the RectTransform to the sprite's pixels.</summary>
        public void SetNativeSize()
        {
            // The size is taken from the whole texture. Unity uses the sprite's own rect scaled by
            // pixels per unit, so an atlas sprite gets the atlas size here.
            if (null != sprite && transform is RectTransform rect)
                rect.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        Image mImage;

        public SpriteState spriteState { get; set; }

        /// <summary>The Image on this object, unless another was set.</summary>
        public Image image
        {
            get { return mImage ?? GetComponent<Image>(); }
            set { mImage = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        float mValue;

        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;

        /// <summary>Clamped to [minValue, maxValue].</summary>
        public float value
        {
            get { return mValue; }
            set { mValue = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 mPointerStart;
        Vector2 mContentStart;

        public RectTransform content;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        protected virtual void Start() { }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            mPointerStart = eventData.position;
            mContentStart = content.anchoredPosition;
        }

        /// <summary>The content follows the pointer from where the drag began.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            SetContentAnchoredPosition(mContentStart + eventData.position - mPointerStart);
        }

        /// <summary>The content springs back to zero.</summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // The content jumps at once to zero and onValueChanged fires. Unity's ScrollRect keeps
            // the drag's inertia and eases back within its bounds over later frames.
            SetContentAnchoredPosition(Vector2.zero);
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (content.anchoredPosition == position)
                return;
            content.anchoredPosition = position;
            onValueChanged.Invoke(position);
        }
    }
}
