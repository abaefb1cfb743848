/*
 * Initializes AnySDK when Start runs and registers this component to receive user, in-app purchase
 * and ad callbacks. It also offers login, logout, a payment call and banner ad controls. Each
 * callback arrives as a string, which AnySDKUtil parses into a dictionary with "code" and "msg"
 * entries. The user callback forwards every result to ServiceMessage under "anysdk_user_login" and
 * sets mUserInit only when it gets CODE_INIT_SUCCEED. Login and Logout do nothing but log an error
 * until that flag is set, so the SDK must report a successful init before they can work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using anysdk;
using zaldelin.evdaza.www;

// 参考地址
// http://docs.anysdk.com/%e9%9b%86%e6%88%90%e6%96%87%e6%a1%a3%e8%8b%b1%e6%96%87/Chapter7/%e5%8f%82%e8%80%83%e7%a4%ba%e4%be%8b/#adview
public class ModuleAnysdk:MonoBehaviour
{
    /// <summary>
    /// Becomes true only in OnUserCall on CODE_INIT_SUCCEED and is never reset to false here.
    /// </summary>
    private bool mUserInit = false;
    private string mAppKey = "YOUR_APP_KEY";
    private string mAppSecret = "YOUR_APP_SECRET";
    private string mPrivateKey = "YOUR_PRIVATE_KEY";
    private string mAuthLoginServer = "http://oauth.anysdk.com/api/OauthLoginDemo/Login.php";

    /// <summary>
    /// Assigned in Start, so GetInstance returns null until some instance has started, and the last
    /// one to start replaces any earlier one.
    /// </summary>
    private static ModuleAnysdk sInstance = null;

    public static ModuleAnysdk GetInstance()
    {
        return sInstance;
    }

    void Start()
    {
        sInstance = this;
        // Runs after sInstance is assigned, so the instance is already reachable when the SDK is
        // set up.
        Init();
    }

    void Init()
    {
        AnySDK.getInstance().init(mAppKey, mAppSecret, mPrivateKey, mAuthLoginServer);
        // Each listener is given by method name as a string, so these names must match the private
        // handlers below or their callbacks are not delivered.
        AnySDKUser.getInstance().setListener(this, "OnUserCall");
        AnySDKIAP.getInstance().setListener(this, "OnIapCall");
        AnySDKAds.getInstance().setListener(this, "OnAdsCall");
    }

    // sdk多平台用户登录
    private void OnUserCall(string msg) 
    {
        Debug.Log("OnUserCall:" + msg);
        // Indexing "code" and "msg" throws if the parsed message lacks either key, and
        // Convert.ToInt32 throws if the code is not numeric.
        Dictionary<string, string> dict = AnySDKUtil.stringToDictionary(msg);
        int retCode = Convert.ToInt32(dict["code"]);
        string retMsg = dict["msg"];
        // Sent before the switch, so subscribers receive failures and every other code as well as
        // init success.
        ServiceMessage.GetInstance().Notify("anysdk_user_login", retCode, retMsg);
        switch (retCode) 
        {
            case (int)ProtocolSDKMsg.CODE_INIT_SUCCEED:
                mUserInit = true;
                break;
            default:
                break;
        }
    }

    public void Login()
    {
        if (!mUserInit)
        {
            Debug.LogError("anysdk user module is not init");
            return;
        }
        Debug.Log("anysdk login");
        AnySDKUser.getInstance().login();
    }

    public void Login(Dictionary<string, string> info)
    {
        if (!mUserInit)
        {
            Debug.LogError("anysdk user module is not init");
            return;
        }
        AnySDKUser.getInstance().login(info);
    }

    public void Logout()
    {
        if (!mUserInit)
        {
            Debug.LogError("anysdk user module is not init");
            return;
        }
        // If the plugin does not report logout as supported, nothing is sent and nothing is
        // logged.
        if (AnySDKUser.getInstance().isFunctionSupported("logout"))
        {
            // The cast picks the overload that takes a parameter list, because a bare null would
            // not select one overload.
            AnySDKUser.getInstance().callFuncWithParam("logout", (List<AnySDKParam>)null);
        }
    }

    // sdk多平台充值
    private void OnIapCall(string msg) 
    {
        Debug.Log("OnIapCall:" + msg);
        Dictionary<string, string> dict = AnySDKUtil.stringToDictionary(msg);
        int retCode = Convert.ToInt32(dict["code"]);
        string retMsg = dict["msg"];
        // Only the success case acts, by logging an order id; every other code is ignored after
        // the log line above.
        switch (retCode) 
        {
            case (int)ProtocolIAP.CODE_SUCCEED:
                {
                    // Asks for the order id of the first plugin id, so at least one plugin id must
                    // be returned.
                    Debug.Log("order id:" + AnySDKIAP.getInstance().getOrderId(AnySDKIAP.getInstance().getPluginId()[0]));
                }
                break;
            case (int)ProtocolIAP.CODE_FAIL:
                {

                }
                break;
            case (int)ProtocolIAP.CODE_CANCEL:
                {

                }
                break;
            case (int)ProtocolIAP.CODE_NETWORK_ERROR:
                {

                }
                break;
            case (int)ProtocolIAP.CODE_PRODUCTIONCODE_INFO:
                {

                }
                break;
            case (int)ProtocolIAP.CODE_ORDER:
                {

                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sends a fixed order in which every product, role and server field is a constant string. It
    /// does not check mUserInit and registers no result callback; results only reach OnIapCall.
    /// </summary>
    public void payForProduct() 
    {
        Dictionary<string, string> info = new Dictionary<string, string>();
        info["Product_Id"] = "1";
        info["Product_Name"] = "10元宝";
        info["Product_Price"] = "1";
        info["Product_Count"] = "1";
        info["Product_Desc"] = "gold";
        info["Coin_Name"] = "元宝";
        info["Coin_Rate"] = "10";
        info["Role_Id"] = "123456";
        info["Role_Name"] = "test";
        info["Role_Grade"] = "1";
        info["Role_Balance"] = "1";
        info["Vip_Level"] = "1";
        info["Party_Name"] = "test";
        info["Server_Id"] = "1";
        info["Server_Name"] = "test";
        info["EXT"] = "test";

        AnySDKIAP.getInstance().payForProduct(info, string.Empty);
    }

    // anysdk广告
    private void OnAdsCall(string msg) 
    {
        Debug.Log("OnAdsCall:" + msg);
        Dictionary<string, string> dict = AnySDKUtil.stringToDictionary(msg);
        int retCode = Convert.ToInt32(dict["code"]);
        string retMsg = dict["msg"];
        // Every listed ad code is matched but none acts, so the log line above is the only record
        // of an ad event.
        switch (retCode) 
        {
            case (int)ProtocolAds.ACTION_RESPONSE_PLAYSPORT_VIEW_INFO:
                {

                }
                break;
            case (int)ProtocolAds.ACTION_RESPONSE_ADREADY_INFO:
                {

                }
                break;
            case (int)ProtocolAds.ACTION_RESPONSE_START_PLAYSPOT:
                {

                }
                break;
            case (int)ProtocolAds.ACTION_RESPONSE_START_TAKEOFFSPOT:
                {

                }
                break;
            case (int)ProtocolAds.ACTION_RESPONSE_CLICKED:
                {

                }
                break;
            case (int)ProtocolAds.ACTION_RESPONSE_SPOTDISMISS:
                {

                }
                break;
            case (int)ProtocolAds.AD_RESPONSE_PLAYERGETCURRENCY:
                {

                }
                break;
            case (int)ProtocolAds.AD_RESPONSE_UNKNOW:
                {

                }
                break;
            default:
                break;
        }
    }

    public void ShowAds() 
    {
        // The banner is shown at index 1 only when the type is supported. HideAds checks the same
        // type and hides the same index.
        if (AnySDKAds.getInstance().isAdTypeSupported(AdsType.AD_TYPE_BANNER)) 
        {
            AnySDKAds.getInstance().showAds(AdsType.AD_TYPE_BANNER, 1);
        }
    }

    public void HideAds() 
    {
        if (AnySDKAds.getInstance().isAdTypeSupported(AdsType.AD_TYPE_BANNER)) 
        {
            AnySDKAds.getInstance().hideAds(AdsType.AD_TYPE_BANNER, 1);
        }
    }
}
