/*
 * Base for bars that show a value as the x scale of mProgress. Unless mAlwaysShow is set, the back
 * and the bar hide again mTimeShow seconds after the last update.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class UiProgress : MonoBehaviour
    {
        public GameObject mBack;
        public GameObject mProgress;

        public bool mAlwaysShow = false;
        public float mTimeShow = 2.0f;
        protected void OnProgress(float progress)
        {
            Vector3 progressScale = mProgress.transform.localScale;
            // Not clamped: 1 is full width, 0.25 a quarter, and values past 1 widen the bar.
            progressScale.x = progress;
            mProgress.transform.localScale = progressScale;

            mBack.SetActive(true);
            mProgress.SetActive(true);

            if(!mAlwaysShow)
            {
                // Cancelling first restarts the countdown, so a bar updated every second with
                // mTimeShow 2 stays visible.
                CancelInvoke("RestProgress");
                Invoke("RestProgress", mTimeShow);
            }
        }

        void Start()
        {
            if(!mAlwaysShow)
            {
                mBack.SetActive(false);
                mProgress.SetActive(false);
            }
        }

        void RestProgress()
        {
            mBack.SetActive(false);
            mProgress.SetActive(false);
        }
    }

}
