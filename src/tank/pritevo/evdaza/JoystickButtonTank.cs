/*
 * Turns presses on a UI button into speed messages. Pointer down and up raise the two inspector
 * UnityEvents. OnClick, OnButtonDown and OnButtonUp send touch_speed, touch_speed_down and
 * touch_speed_up as argument-free messages on ServiceMessage. Scale and EditorMode are plain
 * properties for layout code.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace tank.pritevo.evdaza
{
    public class JoystickButtonTank : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        private bool mEditorMode = false;

        [SerializeField]
        public UnityEvent mEventButtonDown = new UnityEvent();

        [SerializeField]
        public UnityEvent mEventButtonUp = new UnityEvent();

        public float Scale
        {
            get { return transform.localScale.x; }
            // Sets the x and y scale to the same value and keeps the current z.
            set
            {
                Vector3 vector = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
                vector.x = vector.y = value;
                transform.localScale = vector;
            }
        }

        public bool EditorMode
        {
            get { return this.mEditorMode; }
            set { this.mEditorMode = value; }
        }

        public void OnClick()
        {
            ServiceMessage.GetInstance().Notify("touch_speed");
        }

        /// <summary>
        /// Only raises the UnityEvent. Which methods run depends on what is wired to it in the
        /// inspector.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            mEventButtonDown.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            mEventButtonUp.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnButtonDown()
        {
            ServiceMessage.GetInstance().Notify("touch_speed_down");
        }

        public void OnButtonUp()
        {
            ServiceMessage.GetInstance().Notify("touch_speed_up");
        }
    }
}
