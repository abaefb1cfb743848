/*
 * A yes/no dialog that waits off screen until a "message_box_yesno" message arrives with the text
 * and two callbacks. Button 1 runs the first callback and button 2 the second, and either click
 * moves the box back off screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace zaldelin.evdaza.www
{
    public class UiMessageBox : MonoBehaviour {
        public Text mContent;
        public Button mButton1;
        public Button mButton2;
        private System.Action mAction1;
        private System.Action mAction2;

        private void OnEnable() {
            // Kept off screen rather than disabled so the listener stays registered; localPosition
            // is used, so the offset is relative to the parent.
            transform.localPosition = new Vector3 (9999f, 9999f, 0f);
            mButton1.onClick.AddListener(OnClick1);
            mButton2.onClick.AddListener(OnClick2);
            ServiceMessage.GetInstance().AddListener<string, System.Action, System.Action>("message_box_yesno", OnMessageYesNo);
        }
        private void OnDisable() {
            mButton1.onClick.RemoveListener(OnClick1);
            mButton2.onClick.RemoveListener(OnClick2);
            ServiceMessage.GetInstance().RemoveListener<string, System.Action, System.Action>("message_box_yesno", OnMessageYesNo);
        }

        private void OnMessageYesNo(string content, System.Action actYes, System.Action actNo) {
            transform.localPosition = Vector3.zero;
            mContent.text = content;
            // A new message while the box is open replaces the pending callbacks, and the earlier
            // ones are then never called.
            mAction1 = actYes;
            mAction2 = actNo;
        }
        private void OnClick1() {
            // The callback runs before the box hides, so if it throws, the box stays on screen.
            mAction1();
            transform.localPosition = new Vector3(9999f, 9999f, 0f);
        }
        private void OnClick2() {
            mAction2();
            transform.localPosition = new Vector3(9999f, 9999f, 0f);
        }
    }
}
