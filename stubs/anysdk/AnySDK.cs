// Stand-in for the AnySDK plugins (ad, billing, sign-in and share services, not rebuilt here). Each
// answer goes a frame later to the listener's method, called by name, as a JSON text that
// AnySDKUtil.stringToDictionary reads (code, msg). Init succeeds; sign-in answers as a stand-in user;
// a payment always answers unpaid (CODE_FAIL); share answers that there is no share service here.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace anysdk
{
    public enum ProtocolSDKMsg
    {
        CODE_INIT_SUCCEED = 0,
        CODE_INIT_FAIL = 1,
        CODE_LOGIN_SUCCEED = 2,
        CODE_LOGIN_FAIL = 5,
        CODE_LOGOUT_SUCCEED = 7,
    }

    public enum ProtocolIAP
    {
        CODE_SUCCEED = 0,
        CODE_FAIL = 1,
        CODE_CANCEL = 2,
        CODE_NETWORK_ERROR = 3,
        CODE_PRODUCTIONCODE_INFO = 4,
        CODE_ORDER = 5,
    }

    public enum ProtocolAds
    {
        ACTION_RESPONSE_PLAYSPORT_VIEW_INFO = 0,
        ACTION_RESPONSE_ADREADY_INFO = 1,
        ACTION_RESPONSE_START_PLAYSPOT = 2,
        ACTION_RESPONSE_START_TAKEOFFSPOT = 3,
        ACTION_RESPONSE_CLICKED = 4,
        ACTION_RESPONSE_SPOTDISMISS = 5,
        AD_RESPONSE_PLAYERGETCURRENCY = 6,
        AD_RESPONSE_UNKNOW = 7,
    }

    public enum AdsType
    {
        AD_TYPE_BANNER = 0,
        AD_TYPE_FULLSCREEN = 1,
    }

    public class AnySDKParam { }

    public static class AnySDKUtil
    {
        public static Dictionary<string, string> stringToDictionary(string message)
        {
            return JsonSerializer.Deserialize<Dictionary<string, string>>(message) ?? new Dictionary<string, string>();
        }

        internal static string Message(int code, string msg)
        {
            return JsonSerializer.Serialize(new Dictionary<string, string> { { "code", code.ToString() }, { "msg", msg } });
        }
    }

    /// <summary>A plugin's listener: its answers go a frame later to the method of that name.</summary>
    public class AnySDKListener
    {
        MonoBehaviour mListener;
        string mMethod;

        public void setListener(MonoBehaviour listener, string method)
        {
            mListener = listener;
            mMethod = method;
        }

        internal void Answer(int code, string msg)
        {
            string message = AnySDKUtil.Message(code, msg);
            PlayerLoop.Post(1, () =>
            {
                if (!mListener)
                    return;
                MethodInfo method = mListener.GetType().GetMethod(mMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                if (null == method)
                {
                    Debug.LogError("anysdk: no listener method " + mMethod);
                    return;
                }
                try
                {
                    method.Invoke(mListener, new object[] { message });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            });
        }
    }

    public class AnySDK
    {
        static readonly AnySDK sInstance = new AnySDK();
        public static AnySDK getInstance() => sInstance;

        /// <summary>Init succeeds: the user plugin answers CODE_INIT_SUCCEED.</summary>
        public void init(string appKey, string appSecret, string privateKey, string authLoginServer)
        {
            // appKey, appSecret, privateKey and authLoginServer are ignored here, and init
            // succeeds whatever they hold; the real SDK uses them to set up its plugins.
            AnySDKUser.getInstance().Answer((int)ProtocolSDKMsg.CODE_INIT_SUCCEED, "init succeed (stand-in)");
        }
    }

    public class AnySDKUser : AnySDKListener
    {
        static readonly AnySDKUser sInstance = new AnySDKUser();
        public static AnySDKUser getInstance() => sInstance;

        public void login() => Answer((int)ProtocolSDKMsg.CODE_LOGIN_SUCCEED, "stand-in user");
        public void login(Dictionary<string, string> info) => login();
        public bool isFunctionSupported(string functionName) => "logout" == functionName;

        public void callFuncWithParam(string functionName, List<AnySDKParam> param)
        {
            // Here param is ignored and only logout gets an answer, while the real SDK hands the
            // named function and its params on to the sign-in plugin.
            if ("logout" == functionName)
                Answer((int)ProtocolSDKMsg.CODE_LOGOUT_SUCCEED, "stand-in user");
        }
    }

    public class AnySDKIAP : AnySDKListener
    {
        static readonly AnySDKIAP sInstance = new AnySDKIAP();
        public static AnySDKIAP getInstance() => sInstance;

        /// <summary>Always answered unpaid: there is no billing service here.</summary>
        public void payForProduct(Dictionary<string, string> info, string pluginId)
        {
            Answer((int)ProtocolIAP.CODE_FAIL, "unpaid: no billing service here");
        }

        public List<string> getPluginId() => new List<string> { "iap_stand_in" };

        /// <summary>No payment is made here, so there is no order.</summary>
        public string getOrderId(string pluginId) => string.Empty;
    }

    public class AnySDKAds : AnySDKListener
    {
        static readonly AnySDKAds sInstance = new AnySDKAds();
        public static AnySDKAds getInstance() => sInstance;

        public bool isAdTypeSupported(AdsType adType) => AdsType.AD_TYPE_BANNER == adType;
        /// <summary>
        /// Here adType and idx are ignored and every call answers that the spot started, while the
        /// real SDK asks its ads plugin to show the ad of that type.
        /// </summary>
        public void showAds(AdsType adType, int idx) => Answer((int)ProtocolAds.ACTION_RESPONSE_START_PLAYSPOT, "banner shown (stand-in)");
        public void hideAds(AdsType adType, int idx) => Answer((int)ProtocolAds.ACTION_RESPONSE_SPOTDISMISS, "banner hidden (stand-in)");
    }

    public class AnySDKShare : AnySDKListener
    {
        static readonly AnySDKShare sInstance = new AnySDKShare();
        public static AnySDKShare getInstance() => sInstance;

        /// <summary>Answered with code 2 (share failed).</summary>
        public void share(Dictionary<string, string> info) => Answer(2, "no share service here");
    }
}
