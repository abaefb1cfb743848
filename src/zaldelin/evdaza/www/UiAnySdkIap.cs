/*
 * Collects the purchase details set on this component in the Inspector into a string dictionary
 * and hands it, together with a result callback, to the ModuleAnySdkIap component on another
 * object when clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using anysdk;

namespace zaldelin.evdaza.www
{
    public class UiAnySdkIap : MonoBehaviour {
        public string mProductId;
        public string mProductName;
        public string mProductPrice;
        /// <summary>
        /// Count and server id default to "1"; every other field stays null unless assigned and
        /// goes into the dictionary as is, null included.
        /// </summary>
        public string mProductCount = "1";
        public string mServerId = "1";
        public string mCoinName;
        public string mCoinRate;
        public string mRoleBalance;
        public string mVipLevel;
        public string mPartyName;
        public string mServerName;
        public string mEXT;
        public string mRoleId;
        public string mRoleName;
        public string mRoleGrade;
        public GameObject mModuleAnySdkIap;

        public void OnClick(){
            Dictionary<string, string> info = new Dictionary<string, string> ();
            info["Product_Id"] = mProductId;//道具Id
            info["Product_Name"] = mProductName;//道具名称
            info["Product_Price"] = mProductPrice;//道具价格
            info["Product_Count"] = mProductCount;//道具数量
            info["Coin_Name"] = mCoinName;//对应的游戏币名称
            info["Coin_Rate"] = mCoinRate;//道具和游戏币的比例
            info["Role_Id"] = mRoleId;//玩家的角色Id
            info["Role_Name"] = mRoleName;//玩家的角色名
            info["Role_Grade"] = mRoleGrade;//玩家的角色等级
            info["Role_Balance"] = mRoleBalance;//玩家的角色游戏币余额
            info["Vip_Level"] = mVipLevel;//玩家的角色Vip等级
            info["Party_Name"] = mPartyName;//玩家的角色所属帮派名称
            info["Server_Id"] = mServerId;//玩家的游戏服务器Id
            info["Server_Name"] = mServerName;//玩家的游戏服务器名称
            info["EXT"] = mEXT;//扩展字段
            
            // mModuleAnySdkIap must be assigned, since GetComponent is called on it directly; if
            // that object lacks the component, the click does nothing.
            ModuleAnySdkIap iap = mModuleAnySdkIap.GetComponent<ModuleAnySdkIap>();
            if (null != iap) {
                iap.OnClickPay(info, CallResult);
            }
        }

        /// <summary>
        /// 购买回调函数，返回支付的回调状态
        /// </summary>
        /// <param name="code">回调的code，0支付成功，1支付取消，2支付失败，3支付进行中</param>
        private void CallResult(int code)
        {
            // Only logs the code; nothing here acts on success or failure.
            Debug.Log("支付返回代码:" + code);
        }
    }
}
