/*
 * Runs one pending payment at a time. OnClickPay stores the caller's callback and starts the SDK
 * payment, and the SDK reports the result to CallIap, which it knows only by method name. Only a
 * success code invokes the callback, passing that code, and then clears it. Any other code leaves
 * the callback stored until the next OnClickPay replaces it or OnClickCannel clears it.
 */
using UnityEngine;
using System;
using anysdk;
using System.Collections.Generic;

namespace zaldelin.evdaza.www
{
    public class ModuleAnySdkIap : MonoBehaviour 
    {
        private Action<int> mCallBack = null;

        void Start()
        {
            // Registers CallIap by name as a string, so the method must keep that name to receive
            // results.
            AnySDKIAP.getInstance().setListener(this, "CallIap");
        }

        private void CallIap(string msg)
        {
            Debug.Log("CallIap(" + msg + ")");
            Dictionary<string, string> res= AnySDKUtil.stringToDictionary(msg);
            int code = Convert.ToInt32(res["code"]);
            switch (code)
            {
                case (int)ProtocolIAP.CODE_SUCCEED:
                    {
                        Debug.Log("CallIap(" + AnySDKIAP.getInstance().getOrderId(AnySDKIAP.getInstance().getPluginId()[0]) + ")");
                        // Requires a stored callback: after OnClickCannel, or if no payment was
                        // started here, mCallBack is null and this call throws.
                        mCallBack(code);
                        mCallBack = null;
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

        public void OnClickPay(Dictionary<string, string> param, Action<int> action)
        {
            // A second call before a result arrives overwrites the first callback, so only the
            // latest caller is notified.
            mCallBack = action;
            AnySDKIAP.getInstance().payForProduct(param, string.Empty);
        }

        public void OnClickCannel()
        {
            mCallBack = null;
        }
    }
}
