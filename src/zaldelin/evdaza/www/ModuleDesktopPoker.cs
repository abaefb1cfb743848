/*
 * Runs the card table. Start makes one InfoPlayer per entry in mSeats, with seat 0 the user and
 * the rest computers. It stores them in the shared GameModel, gives each one to its seat, sends
 * xi_pai, and opens the user's turn. Later turns move through the change_player message: the
 * stored previous player's turn is closed and GameModel.PlayerCurrent's turn is opened. OnChuPai
 * checks the user's selected cards through the rule_poker listener and, if they are accepted,
 * records and removes them and asks for the next player.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 牌桌: makes you and two computers, hands each seat its player, deals, plays your selected
    /// cards, and tells the seats whose turn ended and whose begins.
    /// </summary>
    public class ModuleDesktopPoker : MonoBehaviour
    {
        /// <summary>
        /// 座位, 0 是玩家
        /// </summary>
        public List<UiComputerPoker> mSeats = new List<UiComputerPoker>();
        /// <summary>
        /// 玩家
        /// </summary>
        private InfoPlayer mUser;
        /// <summary>
        /// 上个出牌的玩家
        /// </summary>
        private InfoPlayer mPlayerLast;

        void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener("change_player", OnChangePlayer);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener("change_player", OnChangePlayer);
        }

        void Start()
        {
            GameModel model = GameModel.GetInstance();
            // Relies on GameModel.Players being empty beforehand, since mUser is read back from
            // index 0 after the loop.
            for (int index = 0; index < mSeats.Count; ++index)
            {
                InfoPlayer player = new InfoPlayer();
                player.Type = 0 == index ? TypePlayer.TYPE_PLAYER_USER : TypePlayer.TYPE_PLAYER_COMPUTER;
                // With three seats the names come out as 玩家, 电脑1 and 电脑2.
                player.Name = 0 == index ? "玩家" : string.Format("电脑{0}", index);
                model.Players.Add(player);
                mSeats[index].SetPlayer(player);
            }
            mUser = model.Players[0];
            model.PlayerCurrent = mUser;
            // Starting mPlayerLast at the user makes the first change_player close the user's
            // turn.
            mPlayerLast = mUser;

            // 洗牌发牌
            ServiceMessage.GetInstance().Notify("xi_pai");
            // 第一轮和以后每轮一样开始
            ServiceMessage.GetInstance().Notify<InfoPlayer>("ui_select_poker_before", mUser);
        }

        /// <summary>
        /// Takes GameModel.PlayerCurrent as the player whose turn begins, so whoever sends
        /// change_player must have set it first. The close goes to the old mPlayerLast before it is
        /// overwritten.
        /// </summary>
        void OnChangePlayer()
        {
            ServiceMessage.GetInstance().Notify<InfoPlayer>("ui_select_poker_after", mPlayerLast);
            mPlayerLast = GameModel.GetInstance().PlayerCurrent;
            ServiceMessage.GetInstance().Notify<InfoPlayer>("ui_select_poker_before", mPlayerLast);
        }

        /// <summary>
        /// 出牌: your selected cards, by ascending number as the rule compares them, on your turn
        /// </summary>
        public void OnChuPai()
        {
            GameModel model = GameModel.GetInstance();
            // Calls made while another player is current do nothing and show no tip.
            if (model.PlayerCurrent != mUser)
            {
                return;
            }
            InfoHand hand = new InfoHand();
            hand.Player = mUser;
            foreach (InfoPoker poker in mUser.Pokers)
            {
                if (poker.bSelect)
                {
                    hand.Pokers.Add(poker);
                }
            }
            // Puts the selection into ascending GetNumber order whatever order it was picked in;
            // selected numbers 9, 3, 5 arrive as 3, 5, 9. List.Sort is unstable, so cards with
            // equal numbers may come in either order.
            hand.Pokers.Sort((a, b) => InfoPoker.GetNumber(a.Poker).CompareTo(InfoPoker.GetNumber(b.Poker)));

            InfoRule rule = new InfoRule();
            rule.Hand = hand;
            // bOk is read from the same object right after Notify returns, so the rule listener
            // must fill it in synchronously.
            ServiceMessage.GetInstance().Notify<InfoRule>("rule_poker", rule);
            if (!rule.bOk)
            {
                ServiceMessage.GetInstance().Notify<string>("message_tip", "出牌不符合规则");
                return;
            }

            // Only an accepted hand is recorded and taken out of the user's cards. bSelect is
            // cleared so that no played card stays marked.
            model.Hands.Add(hand);
            // The loop runs over hand.Pokers, a separate list, so removing from mUser.Pokers does
            // not disturb it.
            foreach (InfoPoker poker in hand.Pokers)
            {
                poker.bSelect = false;
                mUser.Pokers.Remove(poker);
            }
            ServiceMessage.GetInstance().Notify<InfoHand>("ui_chu_pai", hand);
            // With the user as argument, UiUserPoker lays out the remaining cards again and hides
            // the children beyond the new count.
            ServiceMessage.GetInstance().Notify<InfoPlayer>("ui_fa_pai", mUser);
            ServiceMessage.GetInstance().Notify("next_player");
        }
    }
}
