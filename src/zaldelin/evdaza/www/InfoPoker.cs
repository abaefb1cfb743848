/*
 * Provides card helpers over CodePoker values, in which the hundreds part of the integer value is
 * the kind and the remainder after dividing by 100 is the rank number. A card is a code plus a
 * selection flag. The static helpers compare cards by full code, by rank or by kind, fill a list
 * with a full deck, shuffle a list in place and sort it. GetNumber maps rank numbers to comparable
 * values, and the equality helpers build on GetNumber and GetKind.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaldelin.evdaza.www
{
    public class InfoPoker
    {
        public CodePoker Poker;
        public bool bSelect;

        // 获取牌的值 3-13，A为14，2为15，小王16，大王17
        public static int GetNumber(CodePoker code)
        {
            // Any code value below 100 returns 0 at once, before the rank and joker tests.
            int temp = (int)code;
            if (temp < 100)
            {
                return 0;
            }

            // For example, a value of 312 gives 312 % 100 = 12, which is returned unchanged at the
            // end, while a remainder of 1 becomes 14 and a remainder of 2 becomes 15.
            int number = temp % 100;
            if (number == 1)
            {
                return 14;
            }

            if (number == 2)
            {
                return 15;
            }

            // The joker tests run only after the remainder tests for 1 and 2 have failed to match.
            if (code == CodePoker.POKER_JOKER_SMALL)
            {
                return 16;
            }

            if (code == CodePoker.POKER_JOKER_BIG)
            {
                return 17;
            }

            return number;
        }

        public static int GetKind(CodePoker code)
        {
            // Returns the hundreds part of the value: 312 / 100 = 3, and any value below 100 gives
            // 0.
            return (int)Mathf.Floor((int)code / 100); 
        }

        public static bool Equal(CodePoker a, CodePoker b)
        {
            // Compares the whole code, so kind and rank must both match.
            return a == b;
        }

        public static bool EqualByNumber(CodePoker a, CodePoker b)
        {
            // Compares through GetNumber, so any two codes below 100 count as equal because both
            // map to 0.
            return GetNumber(a) == GetNumber(b);
        }

        public static bool EqualByType(CodePoker a, CodePoker b)
        {
            // Compares only the hundreds part, ignoring rank.
            return GetKind(a) == GetKind(b);
        }

        /// <summary>
        /// Appends 54 cards in a fixed order: ranks 1 to K for each of four kinds in turn, then the
        /// small and big jokers. Existing entries are kept, so calling it on a non-empty list adds
        /// duplicates.
        /// </summary>
        public static void AddAllPoker(List<InfoPoker> pokers)
        {
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_1, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_2, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_3, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_4, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_5, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_6, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_7, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_8, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_9, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_10, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_J, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_Q, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_SPADE_K, bSelect = false });

            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_1, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_2, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_3, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_4, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_5, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_6, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_7, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_8, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_9, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_10, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_J, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_Q, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_HEART_K, bSelect = false });

            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_1, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_2, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_3, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_4, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_5, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_6, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_7, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_8, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_9, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_10, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_J, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_Q, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_CLUB_K, bSelect = false });

            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_1, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_2, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_3, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_4, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_5, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_6, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_7, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_8, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_9, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_10, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_J, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_Q, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_BOX_K, bSelect = false });

            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_JOKER_SMALL, bSelect = false });
            pokers.Add(new InfoPoker { Poker = CodePoker.POKER_JOKER_BIG, bSelect = false });
        }

        public static void RandomPoker(List<InfoPoker> pokers)
        {
            int a = 0;
            int b = 0;
            InfoPoker pTemp = null;

            // Runs Count times and swaps two positions chosen independently; the upper bound of
            // Random.Range is exclusive for integers, so both indices fall in 0..Count-1. Equal
            // picks skip the swap, and an empty list is left untouched.
            for (int i = 0; i < pokers.Count; i++)
            {
                a = Random.Range(0, pokers.Count);
                b = Random.Range(0, pokers.Count);
                if (a != b)
                {
                    pTemp = pokers[a];
                    pokers[a] = pokers[b];
                    pokers[b] = pTemp;
                }
            }
        }

        public static void SortPoker(List<InfoPoker> pokers)
        {
            // Sorts ascending by raw code value, which groups cards by kind first and then by
            // remainder. Within a kind this puts rank 1 first, even though GetNumber ranks it 14.
            pokers.Sort((InfoPoker a, InfoPoker b)=>
            {
                return a.Poker - b.Poker;
            });
        }    
    }
}
