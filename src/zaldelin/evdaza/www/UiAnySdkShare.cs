/*
 * On click, registers this component as the share listener and asks the AnySDK share plugin to
 * share a fixed title, text and site entries; the result comes back as a string that CallShare
 * turns into a dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

namespace zaldelin.evdaza.www
{
    public class UiAnySdkShare : MonoBehaviour {
        public void OnClick(){
            //1. 调用AnySDKShare.setListener设置ShareCallback回调监听.
            anysdk.AnySDKShare.getInstance ().setListener (this, "CallShare");

            //2. 调用AnySDKShare.share分享文件.
            Dictionary<string, string> info = new Dictionary<string, string> ();
            info ["title"] = "开心城堡";
            info ["titleUrl"] = "http://www.AnySDK.cn";
            info ["site"] = "开心城堡主站";
            info ["siteUrl"] = "http://www.AnySDK.cn";
            info ["text"] = "欢迎光临";
            info ["comment"] = "无";

            anysdk.AnySDKShare.getInstance ().share (info);
        }

        /// <summary>
        /// Reached by name through setListener, so renaming this method breaks the callback. A
        /// message without a "code" entry throws KeyNotFoundException and a non-numeric code throws
        /// in Convert.ToInt32; every known code currently falls through without action.
        /// </summary>
        private void CallShare(string msg){
            Debug.Log ("CallShare(" + msg + ")");
            Dictionary<string, string> dic = anysdk.AnySDKUtil.stringToDictionary(msg);
            switch (System.Convert.ToInt32(dic["code"]))
            {	
                case 0://分享成功
                    break;
                case 1://取消分享
                    break;
                case 2://分享失败
                    break;
                case 3://分享进行中
                    break;
                default:
                    break;	
            }
        }
    }
}
