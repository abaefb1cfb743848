/*
 * Drives the Poker scene through Runner commands and checks the results in GameModel, in UI Text
 * components and in the "screen" dump. It then asks the rule listener directly through
 * ServiceMessage. Every scene test calls Start first, so each begins with three 16-card hands and
 * seat 0 to act. ClickCard works out its pixel from the current hand size, so it only hits the
 * right card once the scene has redrawn after a change to You.Pokers. The rule tests use Last to
 * set a single previous hand and Rule to ask whether a play may follow it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using zaldelin.evdaza.www;

namespace Tests
{
    /// <summary>
    /// The card game through its scene, then ModulePokerRule's rules.
    /// </summary>
    public class PokerTests
    {
        static GameModel Model => GameModel.GetInstance();
        /// <summary>
        /// Seat 0 is the human hand. The scene tests expect it to act first after Start.
        /// </summary>
        static InfoPlayer You => Model.Players[0];

        /// <summary>
        /// Resets the world before loading the scene, so no model state or log lines carry over
        /// between tests. The 0.1 s wait lets the deal finish before anything is asserted.
        /// </summary>
        static void Start()
        {
            World.Reset();
            Runner.Start("Poker");
            Runner.Wait(0.1f);
        }

        /// <summary>
        /// Runs the "screen" command and keeps only the lines that contain the given fragment.
        /// Tests then count or match those lines.
        /// </summary>
        static List<string> Screen(string part) => Runner.Execute("screen").Where(l => l.Contains(part)).ToList();

        /// <summary>Clicks the visible strip of card i of your hand.</summary>
        static void ClickCard(int index)
        {
            // The cards fan out 0.45 apart around the hand's centre, and 0.3 is added to land on a
            // card's visible strip. For 16 cards and index 3: 0.45 × (3 − 7.5) + 0.3 = −1.725, and
            // 400 + 100 × −1.725 = 227.5, sent as "228". For index 1 the same sum gives 137.5,
            // which is why the touch below uses pixel 138.
            float x = 0.45f * (index - 0.5f * (You.Pokers.Count - 1)) + 0.3f;
            Runner.Execute(string.Format(CultureInfo.InvariantCulture, "click {0:F0} 90", 400 + 100 * x));
        }

        /// <summary>
        /// Throws if no object with that name exists, so it is only called for labels the scene is
        /// expected to show.
        /// </summary>
        static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

        [Fact]
        public void StartDealsSixteenCardsEachAndDrawsYours()
        {
            Start();

            Assert.All(Model.Players, p => Assert.Equal(16, p.Pokers.Count));
            // Each seat's count label must agree with the model's 16 cards.
            Assert.Equal(new[] { "16", "16", "16" }, new[] { Text("Count0"), Text("Count1"), Text("Count2") });
            Assert.Equal(16, Screen("sprite poker_").Count);
            // Cuts each screen line from "sprite" up to the space before " alpha". The hand's
            // codes must then appear in hand order. The trailing space stops one code from
            // matching as the prefix of a longer one.
            Assert.Equal(You.Pokers.Select(p => "sprite poker_" + (int)p.Poker + " "), Screen("sprite poker_").Select(l => l.Substring(l.IndexOf("sprite"), l.IndexOf(" alpha") - l.IndexOf("sprite") + 1)));
        }

        [Fact]
        public void YourCardsAreSelectedOnlyOnYourTurn()
        {
            Start();
            ClickCard(3);
            Assert.True(You.Pokers[3].bSelect);
            // The test expects exactly one drawn element at y −1.20 while card 3 is the only one
            // selected.
            Assert.Single(Screen("-1.20)"));
            ClickCard(3);
            Assert.False(You.Pokers[3].bSelect);
            // A touch at the same pixel selects it as the click does.
            Runner.Execute("touch 138 90");
            Assert.True(You.Pokers[1].bSelect);
            // This second touch clears card 1 again, so no selection is left when the turn passes.
            Runner.Execute("touch 138 90");

            // After Pass the turn belongs to seat 1, so the same click must no longer select.
            Runner.Execute("press Pass");
            ClickCard(3);
            Assert.False(You.Pokers[3].bSelect);
        }

        [Fact]
        public void AValidHandIsPlayedAndAnInvalidOneIsRefused()
        {
            Start();
            // Overwrites the first six cards in place. Their positions in the hand stay the same,
            // so ClickCard still hits slots 0 to 5.
            CodePoker[] codes = { CodePoker.POKER_SPADE_6, CodePoker.POKER_HEART_5, CodePoker.POKER_CLUB_7, CodePoker.POKER_BOX_3, CodePoker.POKER_BOX_4, CodePoker.POKER_HEART_9 };
            for (int index = 0; index < codes.Length; ++index)
                You.Pokers[index].Poker = codes[index];
            // Spade 6 and heart 9 are two different ranks, so the play is refused. The hand keeps
            // all 16 cards.
            ClickCard(0);
            ClickCard(5);
            Runner.Execute("button Play");
            Assert.Equal("出牌不符合规则", Text("TipText"));
            Assert.Equal(16, You.Pokers.Count);

            // A straight that lies out of order in the hand: it is played from 3 to 7.
            ClickCard(5);
            for (int index = 1; index < 5; ++index)
                ClickCard(index);
            Runner.Execute("button Play");
            // Five cards leave the hand: 16 − 5 = 11.
            Assert.Equal(11, You.Pokers.Count);
            Assert.Equal("11", Text("Count0"));
            // The test expects sprite code 205 to be drawn at the table centre, x 0.00.
            Assert.Contains("sprite poker_205 ", Screen("(0.00, -0.10)").Single());
            Assert.Same(Model.Players[1], Model.PlayerCurrent);
            // The accepted play is recorded as the only hand so far.
            Assert.Single(Model.Hands);
        }

        [Fact]
        public void PassingMovesTheTurnRoundAndOnlyThatSeatShowsItsButtonsAndTimer()
        {
            Start();
            // The acting seat's timer starts at 10.
            Assert.Equal("10", Text("Timer0"));
            Assert.NotNull(GameObject.Find("Play"));
            Assert.NotNull(GameObject.Find("Tip"));

            Runner.Execute("press Pass");
            Assert.Same(Model.Players[1], Model.PlayerCurrent);
            // The Pass button for seat 1 sits at x 300, and at 350 when seat 0 acts.
            Assert.Equal(300, GameObject.Find("Pass").transform.position.x);
            Assert.Null(GameObject.Find("Play"));
            Assert.Null(GameObject.Find("Tip"));
            Assert.Null(GameObject.Find("Timer0"));
            Assert.Null(GameObject.Find("Timer2"));
            Runner.Execute("wait 3");
            // Three seconds after seat 1's turn began, its timer reads 10 − 3 = 7.
            Assert.Equal("7", Text("Timer1"));

            Runner.Execute("press Pass");
            // With three seats, two more passes return the turn to seat 0.
            Runner.Execute("press Pass");
            Assert.Same(You, Model.PlayerCurrent);
            Assert.Equal(350, GameObject.Find("Pass").transform.position.x);
            Assert.Equal("10", Text("Timer0"));
            // This log text is the one ServiceMessage writes for a name with no listener (see
            // RulesTests). The turn change therefore found a listener for every "ui_user_" message
            // it sent.
            Assert.False(World.Logged("未找到指定的消息:ui_user_"));
        }

        [Fact]
        public void PlayingTheLastCardShowsTheResult()
        {
            Start();
            // Seat 2 keeps 5 cards and seat 0 keeps only its first card. Seat 1 still holds 16.
            Model.Players[2].Pokers.RemoveRange(0, 11);
            You.Pokers.RemoveRange(1, 15);
            // Sends "ui_fa_pai" so the scene redraws the one-card hand. ClickCard(0) then computes
            // 0.45 × 0 + 0.3 and clicks at 430.
            ServiceMessage.GetInstance().Notify<InfoPlayer>("ui_fa_pai", You);
            ClickCard(0);
            Runner.Execute("button Play");

            Assert.True(GameObject.Find("ResultPanel").activeSelf);
            // The expected scores are 100 per card left in each computer's hand (16 and 5). The
            // winner gets their sum, 1600 + 500 = 2100.
            Assert.Equal(new[] { "玩家", "2100", "电脑1", "-1600", "电脑2", "-500" },
                new[] { Text("ResultName0"), Text("ResultScore0"), Text("ResultName1"), Text("ResultScore1"), Text("ResultName2"), Text("ResultScore2") });
            Assert.NotNull(GameObject.Find("ResultWin0"));
            Assert.Null(GameObject.Find("ResultWin1"));
        }

        /// <summary>
        /// Only the code is set on each card, which is all the rule checks here.
        /// </summary>
        static List<InfoPoker> Cards(params CodePoker[] codes) => codes.Select(c => new InfoPoker { Poker = c }).ToList();

        /// <summary>Asks the rule whether that player may play those cards after the last hand.</summary>
        static bool Rule(int player, List<InfoPoker> cards)
        {
            // The listener for "rule_poker" writes its verdict into bOk on the same object that is
            // passed in, and the helper reads it back.
            InfoRule rule = new InfoRule { Hand = new InfoHand { Player = Model.Players[player], Pokers = cards } };
            ServiceMessage.GetInstance().Notify<InfoRule>("rule_poker", rule);
            return rule.bOk;
        }

        /// <summary>
        /// Replaces the whole history with one hand. Whose hand it is decides whether a following
        /// play has to match it.
        /// </summary>
        static void Last(int player, params CodePoker[] codes)
        {
            Model.Hands.Clear();
            Model.Hands.Add(new InfoHand { Player = Model.Players[player], Pokers = Cards(codes) });
        }

        [Fact]
        public void TheRuleKnowsEachTypeOfHand()
        {
            Start();
            // With an empty history, the first play only has to be a valid type.
            Model.Hands.Clear();
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_7)));
            // Two pairs with consecutive ranks, 7 and 8, are accepted.
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_7, CodePoker.POKER_CLUB_7, CodePoker.POKER_HEART_8, CodePoker.POKER_BOX_8)));
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_7, CodePoker.POKER_CLUB_7, CodePoker.POKER_BOX_7, CodePoker.POKER_HEART_3)));
            // Two consecutive triples with one single each are accepted.
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_7, CodePoker.POKER_CLUB_7, CodePoker.POKER_BOX_7, CodePoker.POKER_HEART_8, CodePoker.POKER_CLUB_8, CodePoker.POKER_BOX_8, CodePoker.POKER_HEART_3, CodePoker.POKER_HEART_4)));
            // A six-card straight from 9 to ace is accepted.
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_9, CodePoker.POKER_CLUB_10, CodePoker.POKER_BOX_J, CodePoker.POKER_HEART_Q, CodePoker.POKER_SPADE_K, CodePoker.POKER_HEART_1)));
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_9, CodePoker.POKER_CLUB_9, CodePoker.POKER_BOX_9, CodePoker.POKER_SPADE_9)));
            Assert.True(Rule(0, Cards(CodePoker.POKER_JOKER_SMALL, CodePoker.POKER_JOKER_BIG)));

            // Pairs of 7 and 9 are not consecutive, so this is refused.
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_7, CodePoker.POKER_CLUB_7, CodePoker.POKER_HEART_9, CodePoker.POKER_BOX_9)));
            // A triple without a single is refused.
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_7, CodePoker.POKER_CLUB_7, CodePoker.POKER_BOX_7)));
            // A straight that reaches the 2 is refused.
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_J, CodePoker.POKER_CLUB_Q, CodePoker.POKER_BOX_K, CodePoker.POKER_HEART_1, CodePoker.POKER_SPADE_2)));
            // Four cards are too short for a straight.
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_3, CodePoker.POKER_CLUB_4, CodePoker.POKER_BOX_5, CodePoker.POKER_HEART_6)));
            // An empty play is refused.
            Assert.False(Rule(0, Cards()));
        }

        [Fact]
        public void BombsBeatOtherHandsAndHigherBombs()
        {
            Start();
            Last(1, CodePoker.POKER_HEART_2);
            // Four of a kind beats a single 2.
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_3, CodePoker.POKER_CLUB_3, CodePoker.POKER_BOX_3, CodePoker.POKER_SPADE_3)));
            Last(1, CodePoker.POKER_HEART_9, CodePoker.POKER_CLUB_10, CodePoker.POKER_BOX_J, CodePoker.POKER_HEART_Q, CodePoker.POKER_SPADE_K);
            // The joker pair beats a straight.
            Assert.True(Rule(0, Cards(CodePoker.POKER_JOKER_SMALL, CodePoker.POKER_JOKER_BIG)));

            Last(1, CodePoker.POKER_HEART_5, CodePoker.POKER_CLUB_5, CodePoker.POKER_BOX_5, CodePoker.POKER_SPADE_5);
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_6, CodePoker.POKER_CLUB_6, CodePoker.POKER_BOX_6, CodePoker.POKER_SPADE_6)));
            // A bomb only beats a lower bomb.
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_4, CodePoker.POKER_CLUB_4, CodePoker.POKER_BOX_4, CodePoker.POKER_SPADE_4)));
            // A single card cannot answer a bomb.
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_2)));
        }

        [Fact]
        public void AHandMustMatchTheLastOneUnlessTheSamePlayerFollows()
        {
            Start();
            Last(1, CodePoker.POKER_HEART_7, CodePoker.POKER_CLUB_7);
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_8, CodePoker.POKER_CLUB_8)));
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_6, CodePoker.POKER_CLUB_6)));
            // Same type but a different card count is refused.
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_8)));
            Assert.False(Rule(0, Cards(CodePoker.POKER_HEART_8, CodePoker.POKER_CLUB_8, CodePoker.POKER_HEART_9, CodePoker.POKER_CLUB_9)));

            // When the last hand is the player's own, they may lead any valid hand.
            Last(0, CodePoker.POKER_HEART_7, CodePoker.POKER_CLUB_7);
            Assert.True(Rule(0, Cards(CodePoker.POKER_HEART_3)));
        }
    }
}
