/*
 * On a computer tank's death, credits the attacker with mScore and broadcasts "score_player". If
 * Item is set, it spawns a ModuleBoxItem at the tank's position before destroying the tank. Every
 * hit first shows a "tip_hurt" popup.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 代理 代理受伤
    /// </summary>
    public class ModuleProxyHurtComputer : ModuleProxyHurt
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
                // 计分
                var player = info.PlayerObject.GetComponent<ModulePlayer>();
                // Adds to the attacker's running total, for example 200 becomes 300.
                player.Player.Score += mScore;
                ServiceMessage.GetInstance().Notify<InfoPlayer>("score_player",player.Player);

                // With no Item, the tank dies without a drop.
                if(null != Item)
                {
                    var go = new GameObject();
                    go.transform.position = transform.position;
                    var itemBox = go.AddComponent<ModuleBoxItem>();
                    itemBox.Item = Item;
                    // Records the dying tank as the box's source.
                    itemBox.ObjFrom = gameObject;
                }
                // The box is created first because this tank is being removed.
                Destroy(gameObject);
            }
        }
    }
}
