using System.Reflection;
using Example;
using UnityEngine;
using Xunit;
using zaldelin.evdaza.www;

namespace Tests
{
    /// <summary>
    /// AnySDK's buttons in Menu and the card game's Buy against the stand-in, then the paths the
    /// stand-in never takes.
    /// </summary>
    public class AnySdkTests
    {
        /// <summary>
        /// The 0.1 s wait lets init's answer arrive, since it is posted a frame after Menu starts.
        /// Every later login or logout depends on it.
        /// </summary>
        static void Menu()
        {
            World.Reset();
            Runner.Start("Menu");
            Runner.Wait(0.1f);
        }

        [Fact]
        public void LoginAndLogoutAreAnsweredAfterInit()
        {
            Menu();
            // Code 0 is CODE_INIT_SUCCEED, given while Menu starts.
            Assert.True(World.Logged("OnUserCall:{\"code\":\"0\""));
            Runner.Execute("button Login");
            Runner.Execute("button Logout");
            Runner.Wait(0.1f);

            Assert.True(World.Logged("anysdk login"));
            // Code 2 is CODE_LOGIN_SUCCEED and code 7 is CODE_LOGOUT_SUCCEED; both reach the same
            // user listener.
            Assert.True(World.Logged("OnUserCall:{\"code\":\"2\""));
            Assert.True(World.Logged("OnUserCall:{\"code\":\"7\""));
        }

        [Fact]
        public void MenusPayIsAnsweredToModuleAnysdkAndTheCardGamesBuyToItsIapBothUnpaid()
        {
            Menu();
            Runner.Execute("button Pay");
            Runner.Wait(0.1f);
            Assert.True(World.Logged("OnIapCall:{\"code\":\"1\",\"msg\":\"unpaid"));
            Assert.False(World.Logged("CallIap("));

            UnityEngine.SceneManagement.SceneManager.LoadScene("Poker");
            Runner.Wait(0.1f);
            Runner.Execute("button Buy");
            Runner.Wait(0.1f);
            Assert.True(World.Logged("CallIap({\"code\":\"1\",\"msg\":\"unpaid"));
            // Still a single OnIapCall: Poker's Buy answer went only to CallIap and not back to
            // Menu's listener.
            Assert.Equal(1, World.Count("OnIapCall:"));
            // The payment return code is logged only for a paid answer (see the last line of the
            // paid test below), so an unpaid answer leaves no such line.
            Assert.False(World.Logged("支付返回代码"));
        }

        [Fact]
        public void TheBannerIsShownAndHidden()
        {
            Menu();
            Runner.Execute("button ShowAds");
            Runner.Execute("button HideAds");
            Runner.Wait(0.1f);

            // Code 2 is ACTION_RESPONSE_START_PLAYSPOT and code 5 is ACTION_RESPONSE_SPOTDISMISS.
            Assert.True(World.Logged("OnAdsCall:{\"code\":\"2\""));
            Assert.True(World.Logged("OnAdsCall:{\"code\":\"5\""));
        }

        [Fact]
        public void ShareIsAnsweredThatThereIsNoShareService()
        {
            Menu();
            Runner.Execute("button Share");
            Runner.Wait(0.1f);

            // The share answer is checked in full, code and message, as CallShare logs it.
            Assert.True(World.Logged("CallShare({\"code\":\"2\",\"msg\":\"no share service here\"})"));
        }

        [Fact]
        public void APaidAnswerReachesTheBuyButtonOnceAndClearsTheCallback()
        {
            World.Reset();
            Runner.Start("Poker");
            Runner.Execute("button Buy");
            ModuleAnySdkIap iap = GameObject.Find("AnySdkIap").GetComponent<ModuleAnySdkIap>();
            MethodInfo callIap = typeof(ModuleAnySdkIap).GetMethod("CallIap", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldInfo callBack = typeof(ModuleAnySdkIap).GetField("mCallBack", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.NotNull(callBack.GetValue(iap));

            callIap.Invoke(iap, new object[] { "{\"code\":\"0\",\"msg\":\"paid by a test\"}" });

            Assert.True(World.Logged("支付返回代码:0"));
            // After one answer the callback is cleared, so a second answer would not reach Buy
            // again.
            Assert.Null(callBack.GetValue(iap));
        }

        [Fact]
        public void LoginAndLogoutBeforeInitAreRefused()
        {
            World.Reset();
            Runner.Start("Menu");
            // No wait follows Start, so init's answer (posted a frame later) has not arrived yet.
            // Both buttons are refused, one log line each.
            Runner.Execute("button Login");
            Runner.Execute("button Logout");

            Assert.Equal(2, World.Count("anysdk user module is not init"));
            Assert.False(World.Logged("anysdk login"));
        }
    }
}
