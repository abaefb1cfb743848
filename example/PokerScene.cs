/*
 * Builds the card-game scene. The card prefab is registered first, then the model, the desktop and
 * one object carrying the rule modules. Three seats are created in a fixed order and added to the
 * desktop's mSeats; a second loop reads mSeats by the same index to attach each seat's pass button
 * and timer. Only seat 0, the player's, gets a hand node, touch input and the Play and Tip
 * buttons. A Buy button with IAP fields and a result panel of three rows, hidden at the end,
 * complete the canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using zaldelin.evdaza.www;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The card game: the model and rules, three seats (yours at the bottom with your
        /// hand), each seat's buttons and timer, Buy, the result panel and the card prefab.</summary>
        static void Poker()
        {
            GameObject card = new GameObject("Poker");
            card.AddComponent<UiPoker>();
            // The object built here, with only UiPoker on it, is registered as the prefab for the
            // "Prefabs/Poker" path.
            PlayerLoop.RegisterPrefab("Prefabs/Poker", card);

            MakeCamera(0, 0);
            new GameObject("GameModel").AddComponent<GameModel>();
            ModuleDesktopPoker desktop = new GameObject("Desktop").AddComponent<ModuleDesktopPoker>();
            // The last type is written out in full so the ModuleUserControl from
            // zaldelin.evdaza.www is the one added.
            new GameObject("Rules", typeof(ModuleXiPai), typeof(ModulePokerRule), typeof(ModuleNextPlayer), typeof(zaldelin.evdaza.www.ModuleUserControl));

            // Seat 0 is at the bottom centre; seats 1 and 2 sit right and left, higher up.
            Vector2[] places = { new Vector2(0, -1.5f), new Vector2(3, 1), new Vector2(-3, 1) };
            for (int index = 0; index < places.Length; ++index)
            {
                GameObject seat = Node("Seat" + index, null, places[index].x, places[index].y);
                UiComputerPoker view = seat.AddComponent<UiComputerPoker>();
                // The played-cards node goes 1.4 above the bottom seat and 1.2 below the two upper
                // seats, so each lies toward the table's middle.
                view.mObjChuPai = Node("ChuPai" + index, seat.transform, 0, 0 == index ? 1.4f : -1.2f);
                view.mObjChuPai.transform.localScale = new Vector3(0.05f, 0.05f, 1);
                view.mPokerCount = Label("Count" + index, seat.transform, 0, 0.8f);
                // Adding in index order is what lets the second loop below use
                // desktop.mSeats[index] for the same seat.
                desktop.mSeats.Add(view);
                if (0 == index)
                {
                    GameObject hand = Node("Hand", seat.transform);
                    // ModuleUserTouch and UiUserPoker get the same hand node.
                    seat.AddComponent<ModuleUserTouch>().mObjPokers = hand;
                    seat.AddComponent<ModuleBehaviorPlayerInit>();
                    seat.AddComponent<UiUserPoker>().mObjPokers = hand;
                }
            }

            Transform canvas = Canvas();
            MenuButton(canvas);
            // Each seat's pass button and timer, yours with play and tip (no hint logic): UiUserControl
            // shows them on that seat's turn. The computers' turns are passed by hand.
            float[] x = { 350, 300, -300 };
            // x and y are indexed by seat: pass at (350, -60) for seat 0, (300, 40) for seat 1 and
            // (-300, 40) for seat 2; each timer sits 50 above its pass button.
            float[] y = { -60, 40, 40 };
            for (int index = 0; index < places.Length; ++index)
            {
                // UiUserControl goes on the seat object itself, beside that seat's
                // UiComputerPoker.
                UiUserControl control = desktop.mSeats[index].gameObject.AddComponent<UiUserControl>();
                UiButton pass = Ui("Pass", canvas, x[index], y[index]).AddComponent<UiButton>();
                pass.gameObject.AddComponent<Image>();
                // The pass button raises "next_player" on button down; it has no Button component,
                // only UiButton with an Image.
                pass.mEventButtonDown.AddListener(() => pass.OnButtonDown("next_player"));
                control.mGiveUp = pass.gameObject;
                control.mTimer = Label("Timer" + index, canvas, x[index], y[index] + 50);
                if (0 == index)
                {
                    // Play calls the desktop's OnChuPai directly.
                    control.mChuPai = MakeButton("Play", canvas, 250, -60, desktop.OnChuPai).gameObject;
                    control.mTip = MakeButton("Tip", canvas, 150, -60, null).gameObject;
                }
            }

            // The card game's IAP pair: Buy through ModuleAnySdkIap, which takes AnySDKIAP's listener.
            Button buy = MakeButton("Buy", canvas, -300, -200, null);
            // Every IAP field is a string, numeric ones included.
            UiAnySdkIap iap = buy.gameObject.AddComponent<UiAnySdkIap>();
            iap.mProductId = "1";
            iap.mProductName = "10元宝";
            iap.mProductPrice = "1";
            iap.mCoinName = "元宝";
            iap.mCoinRate = "10";
            iap.mRoleId = "123456";
            iap.mRoleName = "test";
            iap.mRoleGrade = "1";
            iap.mRoleBalance = "1";
            iap.mVipLevel = "1";
            iap.mPartyName = "test";
            iap.mServerName = "test";
            iap.mEXT = "test";
            // A fresh object carrying ModuleAnySdkIap is created and handed to the button's
            // component.
            iap.mModuleAnySdkIap = new GameObject("AnySdkIap", typeof(ModuleAnySdkIap));
            buy.onClick.AddListener(iap.OnClick);

            ModuleResult result = Ui("Result", canvas).AddComponent<ModuleResult>();
            result.mPanel = Ui("ResultPanel", result.transform, 0, 0, 400, 200);
            result.mResults = new List<InfoObjResult>();
            for (int index = 0; index < 3; ++index)
            {
                // Each row is 40 lower than the last: y 50, 10 and -30, with name at x -120, score
                // at 40 and the "WIN" label at 140.
                result.mResults.Add(new InfoObjResult
                {
                    Name = Label("ResultName" + index, result.mPanel.transform, -120, 50 - 40 * index),
                    Score = Label("ResultScore" + index, result.mPanel.transform, 40, 50 - 40 * index),
                    Win = Label("ResultWin" + index, result.mPanel.transform, 140, 50 - 40 * index, "WIN").gameObject,
                });
            }
            // Only the panel is hidden after its rows are built; the Result object holding
            // ModuleResult stays active.
            result.mPanel.SetActive(false);
        }
    }
}
