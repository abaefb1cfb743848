/*
 * Redraws the life bar on each "ui_life" message with Life divided by MaxLife, e.g. 30 of 40 gives
 * 0.75.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class UiLife : UiProgress
    {
        private void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<InfoPlayer>("ui_life", OnEvent);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer>("ui_life", OnEvent);

        }

        void OnEvent(InfoPlayer player)
        {
            // Multiplying by 1.0f makes the division floating-point even when the fields are
            // integers.
            float rate = 1.0f * player.Life / player.MaxLife;
            OnProgress(rate);
        }
    }

}
