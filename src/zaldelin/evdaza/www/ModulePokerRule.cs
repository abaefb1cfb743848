/*
 * Decides whether a played hand is allowed, answering "rule_poker" requests in place through
 * InfoRule.bOk. GetTypeHand classifies a list of cards as a bomb, consecutive triples each
 * carrying one card, consecutive pairs, a straight of five or more, a single, or none of these.
 * GetRepeatPoker supplies its groups of equal number. OnRule accepts any recognized hand when no
 * hand has been played yet or the last hand was the same player's. Otherwise it needs a bomb, or a
 * higher hand of the same type and size as the last one in GameModel.Hands.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 牌规则
    /// </summary>
    public class InfoRule
    {
        /// <summary>
        /// 出牌
        /// </summary>
        public InfoHand Hand;
        /// <summary>
        /// 能否出这手牌
        /// </summary>
        public bool bOk;
    }

    public class ModulePokerRule : MonoBehaviour
    {
        /// <summary>
        /// 游戏模型
        /// </summary>
        private GameModel mGameModel;

        void OnEnable()
        {
            mGameModel = GameModel.GetInstance();
            ServiceMessage.GetInstance().AddListener<InfoRule>("rule_poker", OnRule);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<InfoRule>("rule_poker", OnRule);
        }

        /// <summary>
        /// on rule
        /// </summary>
        /// <param name="rule">rule</param>
        void OnRule(InfoRule rule)
        {
            // 先判断是否是同一个玩家出牌
            if (mGameModel.Hands.Count == 0 || rule.Hand.Player == mGameModel.Hands[mGameModel.Hands.Count - 1].Player)
            {
                // Only a recognized type is needed here. For example, a lone pair is accepted
                // whatever the previous cards were.
                InfoHand hand = GetTypeHand(rule.Hand.Pokers);
                if (TypeHand.TYPE_HAND_NONE == hand.Type)
                    rule.bOk = false;
                else
                    rule.bOk = true;
                return;
            }

            // 当前出牌的类型
            InfoHand handRule = null;
            // 上手牌的类型
            InfoHand handLast = null;

            // 判断是否可以出牌
            handRule = GetTypeHand(rule.Hand.Pokers);
            // 判断牌型
            List<InfoPoker> lasts = mGameModel.Hands[mGameModel.Hands.Count - 1].Pokers;
            // The last hand is classified again from its cards. For triples, handLast.Pokers keeps
            // only the triples, so its first card can differ from lasts[0].
            handLast = GetTypeHand(lasts);
            // Against a bomb, only a bomb whose first card has a higher number wins; four 9s beat
            // four 6s. If the check fails, bOk is not written and keeps the caller's value, which
            // is false for a fresh InfoRule.
            if (TypeHand.TYPE_HAND_ZHADAN == handLast.Type)
            {
                // 判断牌大小
                if (TypeHand.TYPE_HAND_ZHADAN == handRule.Type && InfoPoker.GetNumber(lasts[0].Poker) < InfoPoker.GetNumber(handRule.Pokers[0].Poker))
                {
                    rule.bOk = true;
                    return;
                }
            }
            else if (TypeHand.TYPE_HAND_SAN == handLast.Type ||
                TypeHand.TYPE_HAND_SAN == handLast.Type ||
                TypeHand.TYPE_HAND_DUI == handLast.Type ||
                TypeHand.TYPE_HAND_LONG == handLast.Type ||
                TypeHand.TYPE_HAND_DAN == handLast.Type)
            {
                // 判断牌大小
                if (TypeHand.TYPE_HAND_ZHADAN == handRule.Type ||
                    ((handLast.Type == handRule.Type) && (handLast.Pokers.Count == handRule.Pokers.Count) && (InfoPoker.GetNumber(handLast.Pokers[0].Poker) < InfoPoker.GetNumber(handRule.Pokers[0].Poker))))
                {
                    // This is reached by any bomb, or by the same type with the same card count
                    // and a higher first card. A straight from 4 to 8 beats 3 to 7, but a six-card
                    // straight never answers a five-card one.
                    rule.bOk = true;
                    return;
                }
            }
            else
            {
                // A last hand of no recognized type cannot be answered.
                rule.bOk = false;
                return;
            }
        }

        /// <summary>
        /// 判断牌型
        /// </summary>
        /// <param name="pokers">牌</param>
        /// <returns>牌型</returns>
        InfoHand GetTypeHand(List<InfoPoker> pokers)
        {
            InfoHand hand = new InfoHand();

            // 是否炸弹
            if(4 == pokers.Count)
            {
                // Four cards form a bomb when all of them share the first card's number. The first
                // card only sets the reference value.
                bool bSame = true;
                CodePoker poker = CodePoker.POKER_NONE;
                foreach (InfoPoker iter in pokers)
                {
                    if (CodePoker.POKER_NONE == poker)
                    {
                        poker = iter.Poker;
                        continue;
                    }

                    if(!InfoPoker.EqualByNumber(poker, iter.Poker))
                    {
                        bSame = false;
                        break;
                    }
                }

                if(true == bSame)
                {
                    hand.Pokers = pokers;
                    hand.Type = TypeHand.TYPE_HAND_ZHADAN;
                    return hand;
                }
            }

            // The two jokers together, in either order, also count as a bomb.
            if (2 == pokers.Count)
            {
                if ((pokers[0].Poker == CodePoker.POKER_JOKER_BIG && pokers[1].Poker == CodePoker.POKER_JOKER_SMALL)
                    || (pokers[0].Poker == CodePoker.POKER_JOKER_SMALL && pokers[1].Poker == CodePoker.POKER_JOKER_BIG))
                {
                    hand.Pokers = pokers;
                    hand.Type = TypeHand.TYPE_HAND_ZHADAN;
                    return hand;
                }
            }

            // 是否三带
            List<List<InfoPoker>> repeats = GetRepeatPoker(pokers, 3);
            // Only groups of exactly three count. For example, 5-5-5-6-6-6-9-K gives two
            // consecutive triples with 8 cards.
            if (0 < repeats.Count)
            {
                // 是否连号
                bool bLong = true;
                // The groups come sorted by number, so consecutive means each group is exactly one
                // higher than the one before.
                for(int index=1; index<repeats.Count; ++index)
                {
                    if(1 != InfoPoker.GetNumber(repeats[index][0].Poker) - InfoPoker.GetNumber(repeats[index-1][0].Poker))
                    {
                        bLong = false;
                        break;
                    }
                }
                if(true == bLong)
                {
                    // Each triple must carry one extra card, so two triples need 8 cards. Only the
                    // triples are stored, so the extras are left out of hand.Pokers.
                    if (3 * repeats.Count + repeats.Count == pokers.Count)
                    {
                        foreach (List<InfoPoker> iter in repeats)
                        {
                            hand.Pokers.AddRange(iter);
                        }
                        hand.Type = TypeHand.TYPE_HAND_SAN;
                        return hand;
                    }
                }
            }

            // 是否对牌
            repeats = GetRepeatPoker(pokers, 2);
            // Every card must be in a pair, since twice the number of groups must equal the card
            // count. So 5-5-6-6-7-7 passes, while 5-5-6-6-9 and the non-consecutive 5-5-7-7 fall
            // through.
            if (0 < repeats.Count)
            {
                // 是否连牌
                bool bLong = true;
                for (int index = 1; index < repeats.Count; ++index)
                {
                    if (1 != InfoPoker.GetNumber(repeats[index][0].Poker) - InfoPoker.GetNumber(repeats[index - 1][0].Poker))
                    {
                        bLong = false;
                        break;
                    }
                }
                if (true == bLong)
                {
                    if (2 * repeats.Count == pokers.Count)
                    {
                        // The cards are stored in the order given, so the Pokers[0] that OnRule
                        // compares is the first card passed in, not necessarily the lowest pair.
                        hand.Pokers = pokers;
                        hand.Type = TypeHand.TYPE_HAND_DUI;
                        return hand;
                    }
                }
            }

            // 是否单排
            if (5 <= pokers.Count)
            {
                // Each card must be exactly one higher than the card before it in the given order,
                // so the caller must pass the cards sorted. 3-4-5-6-7 passes; 7-6-5-4-3 does not.
                bool bLong = true;
                for (int index = 1; index < pokers.Count; ++index)
                {
                    if (1 != InfoPoker.GetNumber(pokers[index].Poker) - InfoPoker.GetNumber(pokers[index - 1].Poker))
                    {
                        bLong = false;
                        break;
                    }
                }

                // 不能包括2和王
                for (int index = 0; index < pokers.Count; ++index)
                {
                    // Any card with the number of a 2, or of the joker kind, rules out the
                    // straight.
                    if (InfoPoker.GetNumber(CodePoker.POKER_SPADE_2) == InfoPoker.GetNumber(pokers[index].Poker)
                        || InfoPoker.GetKind(CodePoker.POKER_JOKER_SMALL) == InfoPoker.GetKind(pokers[index].Poker))
                    {
                        bLong = false;
                        break;
                    }
                }

                if (true == bLong)
                {
                    hand.Pokers = pokers;
                    hand.Type = TypeHand.TYPE_HAND_LONG;
                    return hand;
                }
            }

            if (1 == pokers.Count)
            {
                hand.Pokers = pokers;
                hand.Type = TypeHand.TYPE_HAND_DAN;
                return hand;
            }

            // Anything else, including an empty list, is TYPE_HAND_NONE, and Pokers is not
            // assigned in this case.
            hand.Type = TypeHand.TYPE_HAND_NONE;
            return hand;
        }

        /// <summary>
        /// 获取一样的牌
        /// </summary>
        /// <param name="pokers">牌</param>
        List<List<InfoPoker>> GetRepeatPoker(List<InfoPoker> pokers, int countPoker)
        {
            // 备份牌
            List<InfoPoker> backPokers = new List<InfoPoker>();
            // The method works on a copy, so the caller's list is not shortened.
            backPokers.AddRange(pokers);
            List<List<InfoPoker>> repeatPokers = new List<List<InfoPoker>>();
            InfoPoker standard = null;
            List<InfoPoker> repeats = null;
            while (0 < backPokers.Count)
            {
                repeats = new List<InfoPoker>();
                // Each pass takes the first remaining card and collects every card with its
                // number, itself included. So each pass removes at least one card, and the loop
                // always ends.
                standard = backPokers[0];
                for (int index = 0; index < backPokers.Count; ++index)
                {
                    if (InfoPoker.GetNumber(standard.Poker) == InfoPoker.GetNumber(backPokers[index].Poker))
                    {
                        repeats.Add(backPokers[index]);
                    }
                }
                foreach(InfoPoker iter in repeats)
                {
                    for(int index=0; index<backPokers.Count; ++index)
                    {
                        // Cards are removed by their code, one match for each collected card.
                        if(iter.Poker == backPokers[index].Poker)
                        {
                            backPokers.RemoveAt(index);
                            break;
                        }
                    }
                }
                // Only groups of exactly countPoker cards are kept. For [7, 3, 7, 3, 3] with 3,
                // the two 7s are dropped and the three 3s are kept.
                if (repeats.Count == countPoker)
                {
                    repeatPokers.Add(repeats);
                }
            }
            // The groups are sorted ascending by number, which the consecutive checks in
            // GetTypeHand rely on.
            repeatPokers.Sort(delegate (List<InfoPoker> a, List<InfoPoker> b)
            {
                return InfoPoker.GetNumber(a[0].Poker) - InfoPoker.GetNumber(b[0].Poker);
            });
            return repeatPokers;
        }
    }
}
