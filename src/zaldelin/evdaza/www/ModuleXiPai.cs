/*
 * On "xi_pai", builds a deck and removes six cards: both jokers, spade 1 and the heart, club and
 * box 2s. It then shuffles the deck and deals an equal third to each player in GameModel.Players,
 * sending "ui_fa_pai" for each one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaldelin.evdaza.www
{
    public class ModuleXiPai : MonoBehaviour
    {
        void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener("xi_pai", XiPai);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener("xi_pai", XiPai);
        }

        void XiPai()
        {
            GameModel model = GameModel.GetInstance();

            // 扑克
            List<InfoPoker> pokers = new List<InfoPoker>();
            InfoPoker.AddAllPoker(pokers);

            // 去掉大小王
            for (int index = pokers.Count - 1; index >= 0; --index)
            {
                // The loop runs backwards, so RemoveAt does not skip the card after a removed one.
                if (true == (CodePoker.POKER_JOKER_SMALL == pokers[index].Poker || CodePoker.POKER_JOKER_BIG == pokers[index].Poker
                    || CodePoker.POKER_SPADE_1 == pokers[index].Poker || CodePoker.POKER_HEART_2 == pokers[index].Poker
                    || CodePoker.POKER_CLUB_2 == pokers[index].Poker || CodePoker.POKER_BOX_2 == pokers[index].Poker))
                {
                    pokers.RemoveAt(index);
                }
            }

            // 打乱牌
            InfoPoker.RandomPoker(pokers);

            // 发牌
            int countPoker = pokers.Count / 3;
            // The hand size is a third of the deck; 48 cards give 16 each, and any remainder stays
            // undealt. Players must hold at most three players, because each takes countPoker
            // cards from the front and RemoveRange needs that many left.
            foreach (InfoPlayer iter in model.Players)
            {
                iter.Pokers.Clear();
                for (int index = 0; index < countPoker; ++index)
                {
                    iter.Pokers.Add(pokers[index]);
                }
                pokers.RemoveRange(0, countPoker);
                ServiceMessage.GetInstance().Notify<InfoPlayer>("ui_fa_pai", iter);
            }
        }
    }
}
