/*
 * Switches a player's action controls around their card selection turn. "ui_select_poker_before"
 * shows the give-up, tip and play controls and sends a timer value of 10. "ui_select_poker_after"
 * hides them and sends 0. Each notification passes the player along unchanged.
 */
using UnityEngine;

namespace zaldelin.evdaza.www
{
    public class ModuleUserControl : MonoBehaviour
    {
        void OnEnable()
        {
            // 选牌
            ServiceMessage.GetInstance().AddListener<InfoPlayer>("ui_select_poker_before", OnUserStart);
            // Both listeners are removed in OnDisable with the same keys, so a disabled component
            // reacts to neither.
            ServiceMessage.GetInstance().AddListener<InfoPlayer>("ui_select_poker_after", OnUserEnd);
        }

        void OnDisable()
        {
            // 选牌
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer>("ui_select_poker_before", OnUserStart);
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer>("ui_select_poker_after", OnUserEnd);
        }

        /// <summary>
        /// 用户操作初始化
        /// </summary>
        void OnUserStart(InfoPlayer player)
        {
            ServiceMessage.GetInstance().Notify<InfoPlayer, bool>("ui_user_give_up", player, true);
            ServiceMessage.GetInstance().Notify<InfoPlayer, bool>("ui_user_tip", player, true);
            ServiceMessage.GetInstance().Notify<InfoPlayer, bool>("ui_user_chu_pai", player, true);
            ServiceMessage.GetInstance().Notify<InfoPlayer, int>("ui_user_timer", player, 10);
        }

        void OnUserEnd(InfoPlayer player)
        {
            ServiceMessage.GetInstance().Notify<InfoPlayer, bool>("ui_user_give_up", player, false);
            ServiceMessage.GetInstance().Notify<InfoPlayer, bool>("ui_user_tip", player, false);
            ServiceMessage.GetInstance().Notify<InfoPlayer, bool>("ui_user_chu_pai", player, false);
            ServiceMessage.GetInstance().Notify<InfoPlayer, int>("ui_user_timer", player, 0);
        }
    }
}
