/*
 * Builds the Landmine scene in code: a camera, the board object offset from the origin, then a
 * canvas holding the menu button, a tool button wired to the board, three ranking labels, score
 * and timer labels and a game-over panel, and finally the desktop object.
 */
using System.Collections.Generic;
using landmine.pritevo.evdaza;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Landmine: the board against the game server, the tool button, ranking, score,
        /// timer and the game-over panel.</summary>
        static void Landmine()
        {
            MakeCamera(0, 0);
            UiLandmine board = new GameObject("Board").AddComponent<UiLandmine>();
            // The board is placed by its own transform in world space, not on the canvas.
            board.transform.position = new Vector3(-1.44f, -1.44f, 0);

            // The views start before the desktop, which sends them the first timer and board.
            Transform canvas = Canvas();
            MenuButton(canvas);
            Button tool = MakeButton("Tool", canvas, 300, -150, null);
            // The listener is added after the button exists so the lambda can pass that same
            // button into the board's OnTool.
            tool.onClick.AddListener(() => board.OnTool(tool));

            UiRanking ranking = Ui("Ranking", canvas, -300, 150).AddComponent<UiRanking>();
            // The list is set here, then filled in order, so mRanking[0] is Rank1.
            ranking.mRanking = new List<Text>();
            for (int index = 0; index < 3; ++index)
            {
                // Rows step 30 units down from the ranking node: Rank1 at y 0, Rank2 at -30, Rank3
                // at -60.
                ranking.mRanking.Add(Label("Rank" + (index + 1), ranking.transform, 0, -30 * index));
            }
            Label("Score", canvas, 300, 150).gameObject.AddComponent<UiScore>();
            Label("Timer", canvas, 300, 110).gameObject.AddComponent<UiTimer>();

            UiGameOver over = Ui("GameOver", canvas, 0, 0, 300, 200).AddComponent<UiGameOver>();
            over.mContent = Label("GameOverText", over.transform, 0, 40);
            // OverMenu names its target scene explicitly, while Replay hands over the panel's own
            // OnReplay.
            MakeButton("OverMenu", over.transform, -80, -60, () => over.OnMenu("Menu"));
            MakeButton("Replay", over.transform, 80, -60, over.OnReplay);

            new GameObject("Desktop").AddComponent<ModuleDesktopLandmine>();
        }
    }
}
