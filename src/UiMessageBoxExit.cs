/*
 * Asks the message box to confirm quitting on a click or on the Escape/back key, and quits without
 * asking when the key is pressed twice within one second.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using zaldelin.evdaza.www;

public class UiMessageBoxExit : MonoBehaviour {
    private float mTime;

	private void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) {
            float realtimeSinceStartup = Time.realtimeSinceStartup;
            // mTime starts at 0. Example: a press at 10.0 s shows the box and stores 10.0; a press
            // at 10.6 s (gap 0.6) quits; a press instead at 11.5 s (gap 1.5) shows the box again.
            if (realtimeSinceStartup - mTime > 1f) {
                mTime = realtimeSinceStartup;
                ServiceMessage.GetInstance().Notify<string, Action, Action>("message_box_yesno", "是否退出游戏？", OnYes, OnNo);
            } else {
                Application.Quit();
            }
		}
	}
	public void OnClick (){
		ServiceMessage.GetInstance ().Notify<string, Action, Action> ("message_box_yesno", "是否退出游戏？", OnYes, OnNo);
	}
	private void OnYes(){
        Application.Quit();
	}
	private void OnNo(){
	}
}
