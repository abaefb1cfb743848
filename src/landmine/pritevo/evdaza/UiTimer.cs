/*
 * Shows a seconds counter that restarts from the value in each ui_timer message and then adds one
 * every second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landmine.pritevo.evdaza
{
    public class UiTimer : MonoBehaviour
    {
        private Text mTimer;
        int mValue;

        void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<int>("ui_timer", OnTimer);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<int>("ui_timer", OnTimer);
        }

        void Start()
        {
            mTimer = GetComponent<Text>();

            if (null != mTimer)
            {
                mTimer.text = "Timer:";
            }
        }

        void OnTimer(int timer)
        {
            if (null != mTimer)
            {
                mValue = timer;
                mTimer.text = string.Format("Timer:  {0}", mValue);
                // Cancels the previous repeating call before starting a new one, so repeated
                // ui_timer messages never stack up extra ticks. A value of 0 shows 0, then 1 after
                // one second, and so on.
                CancelInvoke("StepTimer");
                InvokeRepeating("StepTimer", 1.0F, 1.0F);
            }
        }

        void StepTimer()
        {
            mValue++;
            mTimer.text = string.Format("Timer:  {0}", mValue);
        }
    }
}
