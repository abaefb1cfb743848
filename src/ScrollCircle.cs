/*
 * A ScrollRect whose content is kept inside a circle. After the base drag moves the content, any
 * position farther than mRadius from the origin is pulled back along the same direction onto the
 * circle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// uclo circle scroll
/// </summary>
public class ScrollCircle : ScrollRect
{
    /// <summary>
    /// the radius
    /// </summary>
    public float mRadius;

    public float Radius
    {
        get
        {
            return mRadius;
        }
        set
        {
            mRadius = value;
        }
    }

	// Use this for initialization
    protected override void Start()
    {
        base.Start();
        // Start overwrites any inspector value with half the width; a rect 200 wide gives a radius
        // of 100.
        mRadius = (transform as RectTransform).sizeDelta.x * 0.5f;
	}

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        var contentPosition = this.content.anchoredPosition;
        if (contentPosition.magnitude > mRadius)
        {
            // For example, with radius 100, content at (120,160) has length 200 and is moved to
            // (60,80).
            contentPosition = contentPosition.normalized * mRadius;
            SetContentAnchoredPosition(contentPosition);
        }
    }

}
