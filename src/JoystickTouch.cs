/*
 * Turns the drag of a ScrollCircle's content into a direction and sends it as a "touch_direction"
 * message on a fixed timer. OnValueChanged divides the content offset by the circle radius and
 * keeps the result only when an axis leaves the dead zone. CheckTouch, repeated every mSensitivity
 * seconds from Start, sends the stored direction once after each such movement.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoystickTouch : MonoBehaviour {
    public ScrollCircle mScrollCircle = null;

    /// <summary>
    /// Dead zone as a fraction of the radius; with 0.2 and radius 100, an offset of (15, 10)
    /// becomes (0.15, 0.1) and is zeroed.
    /// </summary>
    public float mThreshold = 0.2f;

    public float mRadius = 0;
    public float Radius
    {
        get { return mScrollCircle.Radius; }
        set {
            mScrollCircle.Radius = value;
        }
    }
    public float Scale
    {
        get { return transform.localScale.x; }
        set {
            Vector3 scale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
            scale.x = scale.y = value;
            transform.localScale = scale;
        }
    }

    bool mEditorMode = false;
    public bool EditorMode
    {
        get
        {
            return mEditorMode;
        }
        set
        {
            mEditorMode = value;
        }
    }
    public void OnValueChanged(Vector2 param)
    {
        Vector3 pos = mScrollCircle.content.localPosition;
        float radius = mScrollCircle.Radius;
        pos.x /= radius; pos.y /= radius;
        if ( pos.x < -mThreshold || pos.x > mThreshold || pos.y < -mThreshold || pos.y > mThreshold )
        {
            mDirection.x = pos.x;
            mDirection.y = pos.y;
            // Marks a pending send; the zero branch leaves this flag as it is, so if the stick
            // returns inside the dead zone before the next tick, that tick sends (0, 0).
            mbLastZero = false;
        }
        else
        {
            mDirection.x = mDirection.y = 0;
        }

    }

    public float mSensitivity = 0.3f;
    bool mbLastZero = true;
    void Start () {
        // The interval is read once here, so later changes to mSensitivity don't alter the timer.
        InvokeRepeating("CheckTouch", mSensitivity, mSensitivity);
    }

    Vector2 mDirection = new Vector2();
    void CheckTouch()
    {
        if(!mbLastZero)
        {
            mbLastZero = true;
            ServiceMessage.GetInstance().Notify<Vector2>("touch_direction", mDirection); 
        }
    }
}
