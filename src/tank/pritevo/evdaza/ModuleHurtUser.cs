/*
 * On the user's tank after each applied hit, broadcasts "player_dead" and destroys the tank when
 * Life reaches 0, and always sends "ui_life".
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 玩家受伤模块
    /// </summary>
    public class ModuleHurtUser : ModuleHurt
    {
        // 被伤害之后
        protected override void AfterHurt(InfoHurt info)
        {
            if(0 >= mPlayer.Life)
            {
                // 失败
                ServiceMessage.GetInstance().Notify<InfoPlayer>("player_dead",mPlayer);
                // Destroy is deferred to the frame's end, so the "ui_life" message below is still
                // sent on the fatal hit.
                Destroy(gameObject);
            }

            // 显示生命值
            ServiceMessage.GetInstance().Notify<InfoPlayer>("ui_life", mPlayer);
        }
    }
}
