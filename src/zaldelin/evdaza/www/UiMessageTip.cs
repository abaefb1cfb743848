/*
 * Shows a text tip for mTime seconds whenever a "message_tip" message arrives, and hides it when
 * the timer ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace zaldelin.evdaza.www
{
    public class UiMessageTip : MonoBehaviour {
	    public Text	mText;
	    public float mTime = 2f;

	    private void OnEnable() {
		    mText.gameObject.SetActive (false);
		    ServiceMessage.GetInstance ().AddListener<string> ("message_tip", OnMessage);
	    }
	    private void OnDisable() {
		    ServiceMessage.GetInstance ().RemoveListener<string> ("message_tip", OnMessage);
	    }
	    private void OnMessage(string msg){
		    // Cancelling the pending hide first gives each new tip a full mTime on screen, instead
		    // of vanishing when an earlier tip's timer ends; both calls find the method by its
		    // string name.
		    CancelInvoke("SetObjDisable");
		    mText.gameObject.SetActive (true);
		    mText.text = msg;
		    Invoke("SetObjDisable", mTime);
	    }
	    private void SetObjDisable(){
		    mText.gameObject.SetActive (false);
	    }
    }
}
