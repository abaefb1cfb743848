/*
 * Turns pointer press and release on this UI object into two Inspector-wired UnityEvents.
 * OnButtonDown and OnButtonUp can be attached to them so that a press or release publishes a
 * message named by the given tag, with no arguments.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UiButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
    [SerializeField]
    public UnityEvent mEventButtonDown = new UnityEvent();
    [SerializeField]
    public UnityEvent mEventButtonUp = new UnityEvent();

    public void OnPointerDown(PointerEventData eventData){
        mEventButtonDown.Invoke();
    }
    public void OnPointerUp(PointerEventData eventData){
        mEventButtonUp.Invoke();
    }
    public void OnPointerExit(PointerEventData eventData){
    }

    /// <summary>
    /// The tag must have been registered with the zero-argument AddListener, otherwise Notify only
    /// logs an error.
    /// </summary>
    public void OnButtonDown(string tag) {
        ServiceMessage.GetInstance().Notify(tag);
    }
    public void OnButtonUp(string tag) {
        ServiceMessage.GetInstance().Notify(tag);
    }
}
