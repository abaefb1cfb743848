/*
 * Handles a computer tank after each applied hit. It shows a "tip_hurt" popup with the amount and
 * position. When Life reaches 0, it credits the attacker with mScore, broadcasts "score_player"
 * and destroys the tank.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 电脑受伤模块
    /// </summary>
    public class ModuleHurtComputer : ModuleHurt
    {
        // 击败积分
        public int mScore = 100;
        public InfoItem Item {get;set;}

        // 被伤害之后
        protected override void AfterHurt(InfoHurt info)
        {
            ServiceMessage.GetInstance().Notify<int,Vector3>("tip_hurt",info.Hurt, transform.position);

            if(0 >= mPlayer.Life)
            {
                // A kill with no attacker still destroys the tank but awards no points.
                if(null != info.PlayerObject)
                {
                    // 计分
                    var player = info.PlayerObject.GetComponent<ModulePlayer>();
                    player.Player.Score += mScore;
                    ServiceMessage.GetInstance().Notify<InfoPlayer>("score_player",player.Player);
                }
                // GetComponent<IModuleProxyItem> in OnHurt still runs after this, because Destroy
                // takes effect at the end of the frame.
                Destroy(gameObject);
            }
        }
    }
}
