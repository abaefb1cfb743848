/*
 * Holds two scene builders. Loading creates the persistent services with the network client, a
 * hot-update module told to continue to Menu, and a progress view with a content label, a step
 * label and a slider. Menu lays out a background, a title, one jump button per game, Back, Exit
 * and a row of AnySDK buttons. Exit depends on the "Messages" object that Services creates, so the
 * Menu scene needs the services to exist first.
 */
using UnityEngine;
using UnityEngine.UI;
using zaldelin.evdaza.www;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Loading: the persistent services, then the hot update with its progress view,
        /// going on to Menu.</summary>
        static void Loading()
        {
            // true also creates the network client with its heartbeat; other start scenes get the
            // services without it.
            Services(true);
            MakeCamera(0, 0);
            ModuleHotUpdate update = new GameObject("HotUpdate").AddComponent<ModuleHotUpdate>();
            // The scene name given to the hot-update module is the one to continue to; the Loading
            // summary says it goes on to Menu.
            update.mSceneName = "Menu";

            Transform canvas = Canvas();
            UiProgress progress = Ui("Progress", canvas, 0, -150, 600, 40).AddComponent<UiProgress>();
            progress.mContent = Label("ProgressContent", progress.transform, 0, 40);
            progress.mStep = Label("ProgressStep", progress.transform, 320, 0);
            // The bar is 600 wide like its parent, and the step label sits at x 320, just past the
            // bar's right half-width of 300.
            progress.mSlider = Ui("ProgressBar", progress.transform, 0, 0, 600, 20).AddComponent<Slider>();
        }

        /// <summary>Menu: a jump button per game, Back to the last game, Exit.</summary>
        static void Menu()
        {
            MakeCamera(0, 0);
            Transform canvas = Canvas();
            Ui("Background", canvas, 0, 0, 800, 480).AddComponent<Image>().gameObject.AddComponent<ModuleAutoFullScreen>();
            Label("Title", canvas, 0, 180, "Menu").gameObject.AddComponent<ModuleSetOrder>();

            ModuleSceneJump jump = canvas.gameObject.AddComponent<ModuleSceneJump>();
            string[] games = { "Tetris", "Tank", "Landmine", "Poker" };
            for (int index = 0; index < games.Length; ++index)
            {
                // A local copy per pass, so each lambda captures its own game name rather than the
                // shared loop variable index.
                string game = games[index];
                // Buttons are 200 apart from x -300: Tetris -300, Tank -100, Landmine 100, Poker
                // 300.
                MakeButton(game, canvas, -300 + 200 * index, 60, () => jump.OnSceneJump(game));
            }

            Button back = MakeButton("Back", canvas, -200, -120, null);
            ModuleJumpScene jumpBack = back.gameObject.AddComponent<ModuleJumpScene>();
            // Set to empty, unlike the "Menu" that MenuButton gives ModuleJumpScene.
            jumpBack.mSceneName = string.Empty;
            back.onClick.AddListener(jumpBack.OnClick);

            // GameObject.Find only sees active objects; without the services' "Messages" object
            // this returns null and the GetComponent call throws.
            UiMessageBoxExit exit = GameObject.Find("Messages").GetComponent<UiMessageBoxExit>();
            MakeButton("Exit", canvas, 200, -120, exit.OnClick);

            // AnySDK: sign-in, pay, ads and share (the card game has its own IAP pair)
            ModuleAnysdk anysdk = new GameObject("Anysdk").AddComponent<ModuleAnysdk>();
            MakeButton("Login", canvas, -300, -200, () => anysdk.Login());
            MakeButton("Logout", canvas, -200, -200, anysdk.Logout);
            MakeButton("Pay", canvas, -100, -200, anysdk.payForProduct);
            MakeButton("ShowAds", canvas, 0, -200, anysdk.ShowAds);
            MakeButton("HideAds", canvas, 100, -200, anysdk.HideAds);

            Button share = MakeButton("Share", canvas, 300, -200, null);
            // The share component lives on the Share button itself, and its OnClick is wired as
            // the click handler.
            share.onClick.AddListener(share.gameObject.AddComponent<UiAnySdkShare>().OnClick);
        }
    }
}
