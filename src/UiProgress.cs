/*
 * Updates a percent label and a slider from "ui_progress_step" messages, and a caption from
 * "ui_progress_content" messages.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiProgress : MonoBehaviour {
	public Text	 mContent;
	public Text	 mStep;
	public Slider mSlider;

    private void OnEnable() {
        ServiceMessage.GetInstance().AddListener<int>("ui_progress_step", OnProgressStep);
        ServiceMessage.GetInstance().AddListener<string>("ui_progress_content", OnProgressContent);
    }
    private void OnDisable() {
        ServiceMessage.GetInstance().RemoveListener<int>("ui_progress_step", OnProgressStep);
        ServiceMessage.GetInstance().RemoveListener<string>("ui_progress_content", OnProgressContent);
    }
    private void OnProgressStep(int step) {
		// step is a percentage: 40 shows "40%" and sets the slider to 0.4; the slider then clamps
		// the value to its own min and max.
		mStep.text = string.Format("{0}%", step);
        mSlider.value = step * 0.01f;
    }

    private void OnProgressContent(string text) {
        mContent.text = text;
    }
}
