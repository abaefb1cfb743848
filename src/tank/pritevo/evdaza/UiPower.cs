/*
 * The value of each "ui_power" message goes straight to UiProgress as the bar's x scale, so 0.5
 * draws it at half width.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class UiPower : UiProgress
    {
        private void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<float>("ui_power", OnEvent);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<float>("ui_power", OnEvent);

        }

        void OnEvent(float rate)
        {
            OnProgress(rate);
        }
    }
}
