/*
 * Turns a ScrollCircle joystick's knob position into a direction message. The knob offset is
 * divided by the circle radius and sent as a Vector2 under the message name held in mTag, but only
 * once it leaves the dead zone set by mThreshold. Radius passes straight through to the
 * ScrollCircle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tank.pritevo.evdaza
{
    public class JoystickTouchTank : MonoBehaviour
    {
        public float mThreshold = 0.2f;
        public float mSensitivity = 0.3f;

        public ScrollCircle mScrollCircle;
        public string mTag;

        public float mRadius;

        public float Radius
        {
            get { return mScrollCircle.Radius; }
            set
            {
                mScrollCircle.Radius = value;
            }
        }

        public float Scale
        {
            get { return transform.localScale.x; }
            set
            {
                Vector3 vector = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
                vector.x = vector.y = value;
                transform.localScale = vector;
            }
        }

        private bool mEditorMode= false;

        public bool EditorMode
        {
            get { return this.mEditorMode; }
            set { this.mEditorMode = value; }
        }

        /// <summary>
        /// The param argument is ignored, and the knob's local position is read instead. For
        /// example, with radius 100 the offset (30, -5) becomes (0.3, -0.05), which passes the 0.2
        /// threshold on x and is sent. The offset (10, 15) becomes (0.1, 0.15), and nothing is
        /// sent.
        /// </summary>
        public void OnValueChanged(Vector2 param)
        {
            Vector3 posi = mScrollCircle.content.localPosition;
            float size = mScrollCircle.Radius;
            posi.x = posi.x / size;
            posi.y = posi.y / size;
            posi.z = 0;

            if (posi.x < -mThreshold || posi.x > mThreshold || posi.y < -mThreshold || posi.y > mThreshold)
            {
                ServiceMessage.GetInstance().Notify<Vector2>(mTag, new Vector2 { x = posi.x, y = posi.y });
            }
        }
    }
}
